/*
 * Checks the glue around the scenes: an Info object surviving level loads until the InfoCleaner's
 * scene, GlobalInfo damage and health setting, the MD5 helper, and the chat's send filter.
 */
using UnityEngine;
using Xunit;

public class InfoTests : SceneTest
{
	[Fact]
	public void InfoSurvivesLoadLevelUntilTheInfoCleaner()
	{
		Add<Info>("Info");
		Engine.scenes["Login"] = () => Add<InfoCleaner>("InfoCleaner");
		Frames(1);
		Application.LoadLevel("");
		Frames(1);
		Assert.NotNull(GameObject.Find("Info"));
		Application.LoadLevel("Login");
		Frames(2);
		Assert.Null(GameObject.Find("Info"));
	}

	[Fact]
	public void GlobalInfoDamageLowersHealthAndSetHealthSetsTheNamedPlayers()
	{
		var me = Add<GlobalInfo>("Me", typeof(NetworkView));
		var other = Add<GlobalInfo>("Other");
		me.Damage(30);
		me.SetHealth(40, "Other");
		Assert.Equal((70, 40), (me.health, other.health));
	}

	[Fact]
	public void Md5SumIsTheLowercaseHexDigest() => Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Md5.Md5Sum("abc"));

	[Fact]
	public void ChatSendsOnlyMessagesThatAreNotEmptyOrCommands()
	{
		Add<Chat>("Network", typeof(NetworkView));
		// Each text is typed into field 0 with Send clicked; "hello" is sent and cleared, an empty
		// field sends nothing, and "/kick" is filtered, so it stays in the field and only one "Me:
		// hello" label appears.
		foreach (var (text, left) in new[] { ("hello", ""), ("", ""), ("/kick", "/kick") })
		{
			(Engine.typed[0], Engine.click) = (text, "Send");
			Frames(2);
			Assert.Contains("TextField: " + left, Engine.screen);
		}
		Assert.Equal(new[] { "Label: Me: hello" }, Engine.screen.FindAll(line => line.StartsWith("Label: Me")));
	}
}
