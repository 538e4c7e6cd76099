using UnityEngine;
using Xunit;

public class MenuJobTests
{
	[Fact]
	public void FacebookConnectSavesTheUserSyncsTheBestAndLoadsTeams()
	{
		using (Session game = new Session())
		{
			// With the network off, Team Play stops at a message before any page opens.
			game.Run("net off", "call MainMenu/PlayTeam OnPress true");
			Assert.Equal("Internet Connection is needed for Team Play mode", game.Message());
			// Without Facebook, Scanner gives a message and shows the challenge page's connect
			// notice, and Leaderboards shows its warning.
			game.Run("net on", "call Game/Message/Close OnPress true", "call MainMenu/Scanner OnPress true");
			Assert.Equal("You need to connect your Facebook to access this feature.", game.Message());
			Assert.True(game.Shown("ChallengeAFriend/ConnectNotice"));
			game.Run("call MainMenu/Leaderboards OnPress true", "wait 0.5");
			Assert.True(game.Shown("Leaderboards/Warning"));
			game.Run("call Leaderboards/Back OnPress true", "wait 0.5", "call MainMenu/PlayTeam OnPress true", "wait 0.5");
			Assert.Equal("FacebookConnect", Transition.manager.active_node);

			// A menu and a page disabled and enabled again still hear the login.
			foreach (string name in new[] { "Menu", "ChallengeAFriend" })
			{
				Commands.Find(name).SetActive(false);
				Commands.Find(name).SetActive(true);
			}
			// Sets the local best to 900 before connecting; the check after the relaunch expects
			// that same value.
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
			// Exactly one team is loaded, and loadingTeam being false means its load has finished.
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
			// After signing in as the friend, Marco's invite shows as one unread message on the
			// inbox counter.
			Assert.Equal("1", game.Text("MainMenu/InboxCounter/Count"));
			// Opening the row marks the message read and hides the counter; an invite row offers
			// no delete button.
			game.Run("call PlayTeamPage/Back OnPress true", "wait 0.5", "call MainMenu/Inbox OnPress true", "wait 0.5", "call InboxRow(Clone) OnClick");
			Assert.Equal("Marco Santos invited you to join the team Blue Herons.", game.Text("InboxRow(Clone)/Messages/invite/Box/Text"));
			Assert.True(WebServices.Instance.messages[0].wasRead);
			Assert.False(game.Shown("MainMenu/InboxCounter"));
			Assert.False(game.Shown("InboxRow(Clone)/Delete"));
			// Accepting the invite removes it from the list.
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
			// Opening the second row reads one of the four messages, so the unread count drops
			// from 4 to 3.
			game.Run("call PlayTeamPage/Back OnPress true", "wait 0.5", "call MainMenu/Inbox OnPress true", "wait 0.5", "call InboxRow(Clone)#2 OnClick");
			Assert.Equal(3, WebServices.Instance.messageCount);
			// Deleting the second message leaves 3 in both the message list and the inbox rows.
			game.Run("call Delete#2 OnPress true", "wait 0.5");
			Assert.Equal(3, WebServices.Instance.messages.Count);
			Assert.Equal(3, Inbox.manager.inbox_objects.Count);
			game.Run("call InboxRow(Clone)#3 OnClick");
			Assert.True(WebServices.Instance.messages[2].wasRead);
			// The first row, the newest, is the call to play; its Play loads level 2 in team mode
			// for Blue Herons.
			game.Run("call InboxRow(Clone) OnClick", "call InboxRow(Clone)/Messages/play/Box/Play OnPress true", "wait 6");
			Assert.Equal(2, Application.loadedLevel);
			Assert.Equal(Mode.Team, Game.Manager.mode);
			Assert.Equal("Blue Herons", Game.Manager.currentTeam.name);
			Assert.Equal(0, Host.ErrorCount);

			// The deleted message is gone from the server too.
			game.SignInAs("facebook-user.json");
			Flow.LogIn(game);
			Assert.Equal(3, WebServices.Instance.messages.Count);

			// A challenge accepted elsewhere first: the inbox's accept fails, says so and closes the loading.
			string id = Flow.Post("save_challenge", "id_user", "100002", "id_opponent", "100001", "type", "invite").Split('"')[5];
			// Marco accepts it straight on the server, so the inbox's accept below meets a
			// challenge that is already accepted.
			Flow.Post("accept_challenge", "id_user", "100001", "id_challenge", id);
			game.SignInAs("facebook-user.json");
			Flow.LogIn(game);
			Flow.Answer(game, "Accept");
			Assert.Equal("Unexpected error occured. Please try again.", game.Message());
			Assert.False(game.Shown("Game/Loading"));
			// CreateTeam run on the row opens the team creation page, and the inbox must have
			// moved away from its origin.
			game.Run("call Game/Message/Ok OnPress true", "call InboxRow(Clone) CreateTeam", "wait 0.5");
			Assert.Equal("CreateTeamPage", Transition.manager.active_node);
			Assert.NotEqual(Vector3.zero, Commands.Find("Inbox").transform.localPosition);
		}
	}
}
