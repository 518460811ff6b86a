using UnityEngine;
using Xunit;

public class InfoTests : SceneTest
{
	[Fact]
	public void InfoSurvivesLoadLevelUntilTheInfoCleaner()
	{
		Make("Info", typeof(Info));
		Engine.scenes["Main Menu"] = () => { };
		Engine.scenes["Login"] = () => Make("InfoCleaner", typeof(InfoCleaner));
		Frames(1);
		Application.LoadLevel("Main Menu");
		Frames(1);
		Assert.NotNull(GameObject.Find("Info"));
		Application.LoadLevel("Login");
		Frames(2);
		Assert.Null(GameObject.Find("Info"));
	}

	[Fact]
	public void GlobalInfoDamageLowersHealthAndSetHealthSetsTheNamedPlayers()
	{
		var me = Get<GlobalInfo>(Make("Me", typeof(NetworkView), typeof(GlobalInfo)));
		var other = Get<GlobalInfo>(Make("Other", typeof(GlobalInfo)));
		me.Damage(30);
		Assert.Equal(70, me.health);
		me.SetHealth(40, "Other");
		Assert.Equal((70, 40), (me.health, other.health));
	}

	[Fact]
	public void Md5SumIsTheLowercaseHexDigest()
	{
		Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Md5.Md5Sum("abc"));
	}

	[Fact]
	public void ChatSendsOnlyMessagesThatAreNotEmptyOrCommands()
	{
		Info.username = "Ann";
		Make("Network", typeof(NetworkView), typeof(Chat));
		foreach (var text in new[] { "hello", "", "/kick" })
		{
			Engine.typed[0] = text;
			Engine.click = "Send";
			Frames(2);
		}
		Assert.Equal(new[] { "Label: Me: hello" }, Engine.screen.FindAll(line => line.StartsWith("Label: Me")));
		Engine.typed[0] = "bye";
		Engine.click = "Send";
		Frames(2);
		Assert.Contains("Label: Me: bye", Engine.screen);
		Assert.Contains("TextField: ", Engine.screen);
	}
}
