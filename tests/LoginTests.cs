using System;
using System.Net;
using UnityEngine;
using Xunit;

public class LoginTests : SceneTest, IDisposable
{
	readonly string url = "http://127.0.0.1:" + FreePort() + "/";
	readonly HttpListener service;

	public LoginTests()
	{
		service = LoginServer.Start(new Uri(url).Port);
		Engine.scenes["Main Menu"] = () => { };
		Engine.scenes["Login"] = () => Login(url);
		Application.LoadLevel("Login");
		Frames(1);
	}

	public void Dispose() => service.Close();

	static LoginController Login(string url)
	{
		var login = Get<LoginController>(Make("Login", typeof(LoginController)));
		(login.addLoginUrl, login.getLoginsUrl, login.mask) = (url + "addscore.php?", url + "display.php?", "*");
		return login;
	}

	// Types into the login screen and clicks its button, then runs frames until the service's answer is acted on.
	static LoginController Submit(string username, string password, string button, Func<LoginController, bool> until)
	{
		var login = Get<LoginController>(GameObject.Find("Login"));
		(login.addNew, Application.loadedLevelName) = (button == "Register", "");
		(Engine.typed[0], Engine.typed[1], Engine.click) = (username, password, button);
		Until(() => until(login));
		return login;
	}

	[Fact]
	public void LoggingInTakesBothFieldsAndTheRightPassword()
	{
		LoginServer.accounts["ann"] = "secret";
		var login = Submit("ann", "", "Login", l => l.pass != "");
		Assert.Equal("", login.pass);
		Submit("ann", "wrong", "Login", l => l.pass != "");
		Assert.Equal(("", "\uFEFFWrong Password"), (Application.loadedLevelName, login.pass));
		Assert.Contains("PasswordField: *****", Engine.screen);
		Submit("ann", "secret", "Login", l => Application.loadedLevelName != "");
		Assert.Equal(("Main Menu", "ann"), (Application.loadedLevelName, Info.username));
	}

	[Fact]
	public void RegisteringCreatesOnlyNewAccounts()
	{
		LoginServer.accounts["bob"] = "old";
		Submit("bob", "new", "Register", l => l.pass != "");
		Assert.Equal(("", "old"), (Application.loadedLevelName, LoginServer.accounts["bob"]));
		Submit("cat", "meow", "Register", l => Application.loadedLevelName != "");
		Assert.Equal("Login", Application.loadedLevelName);
		Submit("cat", "meow", "Login", l => Application.loadedLevelName != "");
		Assert.Equal(("Main Menu", "cat"), (Application.loadedLevelName, Info.username));
	}

	[Fact]
	public void WithNoServiceNothingLoads()
	{
		service.Close();
		var login = Submit("dan", "pw", "Register", l => l.error);
		Assert.Equal((true, ""), (login.error, Application.loadedLevelName));
	}
}
