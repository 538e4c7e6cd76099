using System.IO;
using UnityEngine;
using Xunit;

// Steps several tests take, through the host's commands.
static class Flow
{
	// Connects Facebook from the team button; ends on the team page.
	public static void LogIn(Session game)
	{
		game.Run("call MainMenu/PlayTeam OnPress true", "wait 0.5", "call FacebookConnect/Connect OnPress true",
			"call Game/Terms/Popup/Main/Agree OnPress true", "wait 1");
	}

	// Restarts the game as another player (a data file without friends) and connects.
	public static void SignIn(Session game, string id, string first, string last)
	{
		string file = Path.Combine(Path.GetTempPath(), "player-" + id + ".json");
		File.WriteAllText(file, "{\"id\":\"" + id + "\",\"first_name\":\"" + first + "\",\"last_name\":\"" + last + "\",\"name\":\""
			+ first + " " + last + "\",\"gender\":\"\",\"email\":\"\",\"friends\":[]}");
		game.SignInAs(file);
		LogIn(game);
	}

	// From the team page: names a team and invites the friends in three slots of the picker from first.
	public static void CreateTeam(Session game, string name, int first)
	{
		game.Run("call PlayTeamPage/CreateTeam OnPress true", "wait 0.5", "type CreateTeamPage/TeamName " + name,
			"call CreateTeamPage/InviteFriends OnPress true", "wait 0.5");
		for (int i = first; i < first + 3; i++) game.Run("call FriendsList/Panel/Grid/Friend" + i + " OnClick");
		game.Run("wait 0.3", "call Game/Message/OkCancel/Ok OnPress true", "wait 0.5", "call CreateTeamPage/Ok OnPress true", "wait 1");
	}

	// From the team page: opens the first inbox row and presses a button of its invite.
	public static void Answer(Session game, string button)
	{
		game.Run("call PlayTeamPage/Back OnPress true", "wait 0.5", "call MainMenu/Inbox OnPress true", "wait 0.5",
			"call InboxRow(Clone) OnClick", "call InboxRow(Clone)/Messages/invite/Box/" + button + " OnPress true", "wait 1");
	}

	// Marco's team of Ana, Ben and Carla, who all accepted; ends on Marco's team page.
	public static void CompleteTeam(Session game)
	{
		LogIn(game);
		CreateTeam(game, "Blue Herons", 0);
		game.SignInAs("facebook-friend.json");
		LogIn(game);
		Answer(game, "Accept");
		SignIn(game, "100003", "Ben", "Tan");
		Answer(game, "Accept");
		SignIn(game, "100004", "Carla", "Lim");
		Answer(game, "Accept");
		game.SignInAs("facebook-user.json");
		LogIn(game);
	}

	public static string Text(this Session game, string path) { return game.Get<UILabel>(path).text; }

	public static bool Shown(this Session game, string path) { return Commands.Find(path).activeInHierarchy; }

	// The text of the message pop-up while it is open.
	public static string Message(this Session game) { return game.Shown("Game/Message") ? game.Text("Game/Message/Text") : null; }
}

public class MenuJobTests
{
	[Fact]
	public void FacebookConnectSavesTheUserSyncsTheBestAndLoadsTeams()
	{
		using (Session game = new Session())
		{
			game.Run("net off", "call MainMenu/PlayTeam OnPress true");
			Assert.Equal("Internet Connection is needed for Team Play mode", game.Message());
			game.Run("net on", "call Game/Message/Close OnPress true", "call MainMenu/Scanner OnPress true");
			Assert.Equal("You need to connect your Facebook to access this feature.", game.Message());
			Assert.True(game.Shown("ChallengeAFriend/ConnectNotice"));
			game.Run("call MainMenu/Leaderboards OnPress true", "wait 0.5");
			Assert.True(game.Shown("Leaderboards/Warning"));
			game.Run("call Leaderboards/Back OnPress true", "wait 0.5", "call MainMenu/PlayTeam OnPress true", "wait 0.5");
			Assert.Equal("FacebookConnect", Transition.manager.active_node);

			PlayerPrefs.SetInt("HighestScore", 900);
			game.Run("call FacebookConnect/Connect OnPress true");
			Assert.True(game.Shown("Game/Terms"));
			game.Run("call Game/Terms/Popup/Main/Agree OnPress true", "wait 1");
			Assert.Contains("facebook: signed in as Marco Santos (100001)", game.Output);
			Assert.Equal("PlayTeamPage", Transition.manager.active_node);
			Assert.False(game.Shown("ChallengeAFriend/ConnectNotice"));
			Flow.CreateTeam(game, "Blue Herons", 0);

			// Next launch: the best comes back from the server, and so does the team.
			game.SignInAs("facebook-user.json");
			Flow.LogIn(game);
			Assert.Equal(900, PlayerPrefs.GetInt("HighestScore"));
			Assert.Equal("Blue Herons", Assert.Single(WebServices.Instance.teams).name);
			Assert.False(WebServices.Instance.loadingTeam);
			Assert.Equal(0, Host.ErrorCount);
		}
	}

	[Fact]
	public void InboxCountsOpensDeletesAcceptsAndPlays()
	{
		using (Session game = new Session())
		{
			Flow.LogIn(game);
			Flow.CreateTeam(game, "Blue Herons", 0);
			game.SignInAs("facebook-friend.json");
			Flow.LogIn(game);
			Assert.Equal("1", game.Text("MainMenu/InboxCounter/Count"));
			game.Run("call PlayTeamPage/Back OnPress true", "wait 0.5", "call MainMenu/Inbox OnPress true", "wait 0.5", "call InboxRow(Clone) OnClick");
			Assert.Equal("Marco Santos invited you to join the team Blue Herons.", game.Text("InboxRow(Clone)/Messages/invite/Box/Text"));
			Assert.True(WebServices.Instance.messages[0].wasRead);
			Assert.False(game.Shown("MainMenu/InboxCounter"));
			Assert.False(game.Shown("InboxRow(Clone)/Delete"));
			game.Run("call InboxRow(Clone)/Messages/invite/Box/Accept OnPress true", "wait 1");
			Assert.Empty(WebServices.Instance.messages);
			Flow.SignIn(game, "100003", "Ben", "Tan");
			Flow.Answer(game, "Accept");
			Flow.SignIn(game, "100004", "Carla", "Lim");
			Flow.Answer(game, "Accept");

			// Marco: three acceptances and the call to play, newest first.
			game.SignInAs("facebook-user.json");
			Flow.LogIn(game);
			Assert.Equal(4, WebServices.Instance.messageCount);
			game.Run("call PlayTeamPage/Back OnPress true", "wait 0.5", "call MainMenu/Inbox OnPress true", "wait 0.5", "call InboxRow(Clone)#2 OnClick");
			Assert.Equal(3, WebServices.Instance.messageCount);
			game.Run("call Delete#2 OnPress true", "wait 0.5");
			Assert.Equal(3, WebServices.Instance.messages.Count);
			Assert.Equal(3, Inbox.manager.inbox_objects.Count);
			game.Run("call InboxRow(Clone)#3 OnClick");
			Assert.True(WebServices.Instance.messages[2].wasRead);
			game.Run("call InboxRow(Clone) OnClick", "call InboxRow(Clone)/Messages/play/Box/Play OnPress true", "wait 6");
			Assert.Equal(2, Application.loadedLevel);
			Assert.Equal(Mode.Team, Game.Manager.mode);
			Assert.Equal("Blue Herons", Game.Manager.currentTeam.name);
			Assert.Equal(0, Host.ErrorCount);

			// The deleted message is gone from the server too.
			game.SignInAs("facebook-user.json");
			Flow.LogIn(game);
			Assert.Equal(3, WebServices.Instance.messages.Count);
		}
	}
}
