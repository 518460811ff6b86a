/*
 * Tests run the login controller against a local HTTP login service started on a free port. The
 * constructor registers the "Main Menu" and "Login" scenes, points the controller's add and
 * display URLs at the service, sets the mask to "*" and loads "Login". Submit fills both fields,
 * clicks Login or Register, and runs frames until a condition on the controller or the loaded
 * level holds. Dispose closes the service.
 */
using System;
using System.Net;
using UnityEngine;
using Xunit;

public class LoginTests : SceneTest, IDisposable
{
	readonly HttpListener service;

	public LoginTests()
	{
		int port = FreePort();
		var url = "http://127.0.0.1:" + port + "/";
		service = LoginServer.Start(port);
		Engine.scenes["Main Menu"] = () => { };
		Engine.scenes["Login"] = () =>
		{
			var login = Add<LoginController>("Login");
			(login.addLoginUrl, login.getLoginsUrl, login.mask) = (url + "addscore.php?", url + "display.php?", "*");
		};
		Application.LoadLevel("Login");
		Frames(1);
	}

	public void Dispose() => service.Close();

	// Types, clicks and runs frames until the service's answer is acted on.
	static LoginController Submit(string username, string password, string button, Func<LoginController, bool> until)
	{
		// Clearing the loaded level name lets a wait detect a new load by the name changing from
		// "".
		var login = (LoginController)GameObject.Find("Login").GetComponent(typeof(LoginController));
		(login.addNew, Application.loadedLevelName) = (button == "Register", "");
		(Engine.typed[0], Engine.typed[1], Engine.click) = (username, password, button);
		Until(() => until(login));
		return login;
	}

	[Fact]
	public void LoggingInTakesBothFieldsAndTheRightPassword()
	{
		LoginServer.accounts["ann"] = "secret";
		// An empty password gets no answer, so the wait runs all 200 frames and pass stays "".
		Assert.Equal("", Submit("ann", "", "Login", l => l.pass != "").pass);
		Assert.Equal("\uFEFFWrong Password", Submit("ann", "wrong", "Login", l => l.pass != "").pass);
		// The five-letter password "wrong" shows as five mask characters.
		Assert.Contains("PasswordField: *****", Engine.screen);
		Submit("ghost", "pw", "Login", l => l.pass.EndsWith("database"));
		Assert.Equal("", Application.loadedLevelName);
		Submit("ann", "secret", "Login", l => Application.loadedLevelName != "");
		Assert.Equal(("Main Menu", "ann"), (Application.loadedLevelName, Info.username));
	}

	[Fact]
	public void RegisteringCreatesOnlyNewAccounts()
	{
		LoginServer.accounts["bob"] = "old";
		// Registering a name that exists keeps its old password and loads nothing. A new name
		// loads "Login", and logging in with it reaches "Main Menu".
		Submit("bob", "new", "Register", l => l.pass != "");
		Assert.Equal(("", "old"), (Application.loadedLevelName, LoginServer.accounts["bob"]));
		Submit("cat", "meow", "Register", l => Application.loadedLevelName != "");
		Assert.Equal("Login", Application.loadedLevelName);
		Submit("cat", "meow", "Login", l => Application.loadedLevelName != "");
		Assert.Equal("Main Menu", Application.loadedLevelName);
	}

	[Fact]
	public void WithNoServiceNothingLoads()
	{
		// With the service closed, the request sets the error flag and no level loads.
		service.Close();
		Assert.True(Submit("dan", "pw", "Register", l => l.error).error);
		Assert.Equal("", Application.loadedLevelName);
	}
}
