/*
 * Runs the team pages end to end: creating a team with three invited friends, listing a player's
 * teams with their status and opening each one, and replacing a member of a team that is still
 * pending. Some tests then sign in again as another player on the same server, so the invite that
 * player received can be read from the shared server state.
 */
using UnityEngine;
using Xunit;

public class TeamJobTests
{
	[Fact]
	public void CreateTeamChecksTheNamePicksThreeFriendsAndInvitesThem()
	{
		using (Session game = new Session())
		{
			Flow.LogIn(game);
			// Typing the name checks it at once, and an unused name is reported available.
			game.Run("call PlayTeamPage/CreateTeam OnPress true", "wait 0.5", "type CreateTeamPage/TeamName Blue Herons");
			Assert.Equal("Team name is available", game.Text("CreateTeamPage/Notice"));
			game.Run("call CreateTeamPage/InviteFriends OnPress true", "wait 0.5", "call FriendsList/Next OnPress true", "wait 0.3");
			Assert.Equal("Uma", game.Text("FriendsList/Panel/Grid/Friend0/Name"));
			// Searching narrows the list, so the picks come from slots 0 and 1; after the picks
			// the pop-up asks for confirmation.
			game.Run("type FriendsList/Search carla", "call FriendsList/Panel/Grid/Friend0 OnClick",
				"call FriendsList/Panel/Grid/Friend0 OnClick", "call FriendsList/Panel/Grid/Friend1 OnClick");
			Assert.Equal("Tap Ok to continue.", game.Message());
			game.Run("call Game/Message/OkCancel/Ok OnPress true", "wait 0.5");
			Assert.Equal("CreateTeamPage", Transition.manager.active_node);
			// The confirmed friends' pictures fill the page, the third slot included.
			Assert.True(game.Get<UITexture>("CreateTeamPage/Pic2").enabled);
			game.Run("call CreateTeamPage/Ok OnPress true", "wait 1");
			// Ok sends one app request to all three chosen ids, creates the team as pending and
			// moves to TeamPage.
			Assert.Contains("facebook: app request 1 to 100004,100002,100003:", game.Output);
			Assert.Equal("Team Blue Herons created! Your friends have been invited.", game.Message());
			Assert.Equal("TeamPage", Transition.manager.active_node);
			Assert.Equal("pending", game.Text("TeamPage/Contents/MyTeams/Panel/Grid/Blue Herons/Status"));
			Assert.Equal(TeamStatus.pending, Assert.Single(WebServices.Instance.teams).status);
			Assert.Equal(0, Host.ErrorCount);

			// The invited friend, signed in on the same server, has exactly one message, and it is
			// the invite.
			game.SignInAs("facebook-friend.json");
			Flow.LogIn(game);
			WebServicesMessages invite = Assert.Single(WebServices.Instance.messages);
			Assert.Equal(InboxMessageType.invite, invite.messageType);
			Assert.Equal("Marco Santos invited you to join the team Blue Herons.", invite.message);
		}
	}

	[Fact]
	public void MyTeamsShowsRowsWithStatusAndEachProfile()
	{
		using (Session game = new Session())
		{
			// One complete team with status play, then a pending one from CreateTeam.
			Flow.CompleteTeam(game);
			Flow.CreateTeam(game, "Red Kites", 3);
			game.Run("call TeamPage/Back OnClick", "wait 0.5", "call PlayTeamPage/MyTeams OnPress true", "wait 1");
			Assert.Equal("play", game.Text("Grid/Blue Herons/Status"));
			Assert.Equal("pending", game.Text("Grid/Red Kites/Status"));
			// A playable team opens its profile and a pending team opens its pending view; the
			// header reads TEAM inside a team and MY TEAMS on the list.
			game.Run("call \"Blue Herons\" OnClick", "wait 0.5");
			Assert.True(game.Shown("TeamPage/Contents/Profile"));
			Assert.False(game.Shown("TeamPage/Contents/Pending"));
			Assert.Equal("Blue Herons", game.Text("Profile/Name"));
			Assert.Equal("Carla Lim", game.Text("Profile/Member2/Name"));
			Assert.Equal("TEAM", game.Text("TeamPage/Header"));
			game.Run("call TeamPage/Back OnClick", "wait 0.5", "call \"Red Kites\" OnClick", "wait 0.5");
			Assert.True(game.Shown("TeamPage/Contents/Pending"));
			Assert.False(game.Shown("TeamPage/Contents/Profile"));
			Assert.Equal("Felix Wong", game.Text("Pending/Member2/Name"));
			game.Run("call TeamPage/Back OnClick", "wait 0.5");
			Assert.Equal("MY TEAMS", game.Text("TeamPage/Header"));
			// The second Back leaves the list for PlayTeamPage.
			game.Run("call TeamPage/Back OnClick", "wait 0.5");
			Assert.Equal("PlayTeamPage", Transition.manager.active_node);
			Assert.Equal(0, Host.ErrorCount);
		}
	}

	[Fact]
	public void ReplacesAMemberOfAPendingTeam()
	{
		using (Session game = new Session())
		{
			Flow.LogIn(game);
			Flow.CreateTeam(game, "Blue Herons", 0);
			// Member 100004 declines the invite, and the owner then replaces that member from the
			// pending view.
			Flow.SignIn(game, "100004", "Carla", "Lim");
			Flow.Answer(game, "Decline");
			game.SignInAs("facebook-user.json");
			Flow.LogIn(game);
			game.Run("call PlayTeamPage/MyTeams OnPress true", "wait 1", "call \"Blue Herons\" OnClick", "wait 0.5",
				"call Pending/Member2 OnPress true", "wait 1", "call FriendsList/Panel/Grid/Friend3 OnClick", "wait 0.5");
			Assert.Equal("TeamPage", Transition.manager.active_node);
			Assert.Equal("Daniel Cruz", game.Text("Pending/Member2/Name"));
			// Confirming invites the new friend, and the server's team then holds 100005 at member
			// index 2.
			game.Run("call Pending/Confirm OnPress true", "wait 1");
			Assert.Equal("Daniel Cruz has been invited to Blue Herons.", game.Message());
			Assert.Equal("100005", WebServices.Instance.teams[0].members[2].fbid);
			Assert.Equal(0, Host.ErrorCount);

			// The replacement friend sees one invite.
			Flow.SignIn(game, "100005", "Daniel", "Cruz");
			Assert.Equal(InboxMessageType.invite, Assert.Single(WebServices.Instance.messages).messageType);
		}
	}
}
