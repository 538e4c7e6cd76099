/*
 * Checks the game's rules one at a time. It covers score bonuses and the score cap, how the best
 * score is kept offline, and that page transitions and scene loads ignore a second request while
 * one is running. It also covers which action a message pop-up runs, how server values map to
 * message types, and the team-name and friend-picker checks on the create-team pages. Most tests
 * open a Session, drive it with text commands or direct calls on the game's singletons, and assert
 * on component state, printed output or the lists in WebServices.Instance.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RuleTests
{
	[Fact]
	public void PerfectStreakBonusesAndTheScoreCap()
	{
		using (Session game = new Session())
		{
			// An offline solo run; the 1.5 s wait lets the run scene load so that HUD can be
			// found.
			game.Run("net off", "call MainMenu/Solo OnPress true", "wait 1.5");
			HUD hud = game.Get<HUD>("HUD");
			// 3rd perfect +50, 6th +100, 10th +300 and the streak restarts; a good tap (14) ends it.
			int[] taps = { 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 16, 14, 16, 16, 16 };
			// Traced: 16+16+(16+50)=98, then 114, 130 and 146+100=246, three more to 294, then
			// 310+300=610. The new streak gives 658+50=708 at its third perfect, 740+14=754 breaks
			// it, and 802+50=852 is the third perfect after the break.
			int[] totals = { 16, 32, 98, 114, 130, 246, 262, 278, 294, 610, 626, 642, 708, 724, 740, 754, 770, 786, 852 };
			for (int i = 0; i < taps.Length; i++)
			{
				hud.AddScore(taps[i], Vector3.zero);
				Assert.Equal(totals[i], hud.score);
			}
			// The last tap shows as a single figure, 16 plus its bonus of 50.
			Assert.Equal("+66", game.Text("HUD/MainPanel/Added"));
			// Set directly near the cap; the plain sum of the next two adds would be 5008, and the
			// test expects 4992 in both the field and the label.
			hud.score = 4980;
			hud.AddScore(16, Vector3.zero);
			hud.AddScore(12, Vector3.zero);
			Assert.Equal(4992, hud.score);
			Assert.Equal("4992", game.Text("HUD/MainPanel/Score"));
		}
	}

	[Fact]
	public void OfflineEndOfRunKeepsAHigherStoredBestOrStoresTheNewOne()
	{
		using (Session game = new Session())
		{
			// One tap of 16 in the run; the stored best of 500 is set before the run ends, so the
			// end-of-run check has to compare against it.
			game.Run("net off", "call MainMenu/Solo OnPress true", "wait 5", "call HUD AddScore 16");
			PlayerPrefs.SetInt("HighestScore", 500);
			game.Run("wait 32");
			Assert.Equal("500", game.Text("HUD/SoloPanel/HighestScore"));
			Assert.Equal(500, PlayerPrefs.GetInt("HighestScore"));
			game.Run("call HUD/SoloPanel/PlayAgain OnPress true", "wait 6");
			Assert.Equal("500", game.Text("HUD/MainPanel/Solo/BestBlock/Best"));
			// Ten perfect taps give 160 plus bonuses of 50, 100 and 300, which is 610; that is
			// above 500, so the new best replaces the stored one.
			for (int i = 0; i < 10; i++) game.Run("call HUD AddScore 16");
			game.Run("wait 32");
			Assert.Equal("610", game.Text("HUD/SoloPanel/HighestScore"));
			Assert.Equal(610, PlayerPrefs.GetInt("HighestScore"));
		}
	}

	[Fact]
	public void TransitionsAndSceneLoadsIgnoreASecondRequestWhileBusy()
	{
		using (Session game = new Session())
		{
			// The second request arrives while the first transition is still running and is
			// dropped: Inbox becomes active and Map never moves to the origin.
			Transition.manager.TransitionPage("MainMenu", "Inbox");
			Transition.manager.TransitionPage("MainMenu", "Map");
			game.Run("wait 0.5");
			Assert.Equal("Inbox", Transition.manager.active_node);
			Assert.NotEqual(Vector3.zero, Commands.Find("Map").transform.localPosition);
			// Once the first transition has finished, a new one goes through.
			Transition.manager.TransitionPage("Inbox", "Map");
			game.Run("wait 0.5");
			Assert.Equal("Map", Transition.manager.active_node);

			// Scenes follow the same rule: the second LoadScene is ignored, so scene 2 is the one
			// loaded and the loading screen is gone after 3 s.
			Game.Manager.LoadScene(2, 0.8f, 0);
			Game.Manager.LoadScene(1, 0.8f, 0);
			Assert.Equal(2, Game.Manager.NextScene);
			game.Run("wait 3");
			Assert.Equal(2, Application.loadedLevel);
			Assert.False(Game.Manager.isShowingLoadingScreen);
			Assert.Equal(0, Host.ErrorCount);
		}
	}

	// A pop-up's Ok runs only its confirm action and Cancel only its cancel action; neither is left for a later one.
	[Fact]
	public void MessagePopUpRunsOnlyTheActionOfThePressedButton()
	{
		using (Session game = new Session())
		{
			string ran = "";
			Game.Manager.OnMessage("", "Sure?", TypeofMessage.OkCancel, () => ran += "ok ", () => ran += "cancel ");
			game.Run("call Game/Message/OkCancel/Ok OnPress true", "wait 0.5");
			// This pop-up has no cancel action, so pressing Cancel must not run the cancel action
			// left over from the first pop-up.
			Game.Manager.OnMessage("", "Sure?", TypeofMessage.OkCancel, () => ran += "ok ");
			game.Run("call Game/Message/OkCancel/Cancel OnPress true", "wait 0.5");
			// A message of another kind; pressing the OkCancel Ok after it must not run the
			// earlier ok action again, so ran still holds a single "ok ".
			Game.Manager.OnMessage(true, "Saved.");
			game.Run("call Game/Message/OkCancel/Ok OnPress true");
			Assert.Equal("ok ", ran);
		}
	}

	[Fact]
	public void MessageTypesMapFromTheServerValues()
	{
		// Builds a message with fixed fields, varying only the two server strings under test.
		System.Func<string, string, WebServicesMessages> message = (gametype, messagetype) =>
			new WebServicesMessages("1", "2", "x", "Ana", "Reyes", "Ana Reyes", "text", "3", false, "4", gametype, messagetype);
		// Only "team" gives a team game; "challenge" and null both give a challenge.
		Assert.Equal(GameType.team, message("team", "invite").gameType);
		Assert.Equal(GameType.challenge, message("challenge", "invite").gameType);
		Assert.Equal(GameType.challenge, message(null, "invite").gameType);
		Assert.Equal(InboxMessageType.invite, message("team", "invite").messageType);
		Assert.Equal(InboxMessageType.accept, message("team", "accept").messageType);
		// "invite", "accept", "notification" and "play" map to their own types, while an unknown
		// value or null falls back to play.
		Assert.Equal(InboxMessageType.notification, message("team", "notification").messageType);
		Assert.Equal(InboxMessageType.play, message("team", "play").messageType);
		Assert.Equal(InboxMessageType.play, message("team", "unknown").messageType);
		Assert.Equal(InboxMessageType.play, message("team", null).messageType);
	}

	[Fact]
	public void TeamNameCheckAndTheThreeFriendRule()
	{
		using (Session game = new Session())
		{
			Flow.LogIn(game);
			// An existing team named Blue Herons, so that the later lowercase name can collide
			// with it.
			Flow.CreateTeam(game, "Blue Herons", 0);
			game.Run("call Game/Message/Close OnPress true", "call TeamPage/Back OnClick", "wait 0.5", "call PlayTeamPage/CreateTeam OnPress true",
				"wait 0.5", "type CreateTeamPage/TeamName Red Kites", "call CreateTeamPage/Ok OnPress true");
			UILabel notice = game.Get<UILabel>("CreateTeamPage/Notice");
			Assert.Equal("Team name is available", notice.text);
			Assert.Equal(game.Get<Menu>("Menu").noticeColor, notice.color);
			Assert.Equal("Please invite some friends to play!", game.Message());

			// Two friends: the OK button is greyed and cannot be pressed.
			game.Run("wait 0.3", "call Game/Message/Close OnPress true", "call CreateTeamPage/InviteFriends OnPress true", "wait 0.5",
				"call FriendsList/Panel/Grid/Friend3 OnClick", "call FriendsList/Panel/Grid/Friend4 OnClick", "call FriendsList/Done OnPress true", "wait 0.5");
			Assert.Equal(Color.gray, game.Get<UISprite>("CreateTeamPage/Ok").color);
			Assert.Contains("not pressable: CreateTeamPage/Ok", game.Run("call CreateTeamPage/Ok OnPress true"));

			// Three friends pass the friend rule, so the name check decides: "blue herons" is
			// reported taken despite its lower case, and the notice turns red.
			game.Run("type CreateTeamPage/TeamName blue herons", "call CreateTeamPage/InviteFriends OnPress true", "wait 0.5",
				"call FriendsList/Panel/Grid/Friend3 OnClick", "call FriendsList/Panel/Grid/Friend4 OnClick", "call FriendsList/Panel/Grid/Friend5 OnClick",
				"wait 0.3", "call Game/Message/OkCancel/Ok OnPress true", "wait 0.5", "call CreateTeamPage/Ok OnPress true");
			Assert.Equal("Team name is already taken.", notice.text);
			Assert.Equal(Color.red, notice.color);
			Assert.Equal("Please pick a different team name.", game.Message());
			// Typing nothing leaves the name empty, and that is refused as well.
			game.Run("wait 0.3", "call Game/Message/Close OnPress true", "type CreateTeamPage/TeamName", "call CreateTeamPage/Ok OnPress true");
			Assert.Equal(Color.red, notice.color);
			Assert.Equal("Team name is empty.", game.Message());
			// None of the refused attempts sent an invite request or created a second team.
			Assert.DoesNotContain("app request 2", game.Output);
			Assert.Single(WebServices.Instance.teams);
			Assert.Equal(0, Host.ErrorCount);
		}
	}

	[Fact]
	public void TeamPickerPagesOfTwentyClampsAndSearchesIgnoringCase()
	{
		using (Session game = new Session())
		{
			Flow.LogIn(game);
			game.Run("call PlayTeamPage/CreateTeam OnPress true", "wait 0.5", "call CreateTeamPage/InviteFriends OnPress true", "wait 0.5");
			Menu menu = game.Get<Menu>("Menu");
			// Pages hold twenty friends: slot 19 is the last on the first page, and Next brings
			// the twenty-first friend into slot 0.
			Assert.Equal("Tomas", game.Text("FriendsList/Panel/Grid/Friend19/Name"));
			game.Run("call FriendsList/Next OnPress true", "wait 0.3");
			Assert.Equal("Uma", game.Text("FriendsList/Panel/Grid/Friend0/Name"));
			// Two more Next presses stop at page 2, the last page, which fills only slots 0 to 4.
			game.Run("call FriendsList/Next OnPress true", "wait 0.3", "call FriendsList/Next OnPress true", "wait 0.3");
			Assert.Equal(2, menu.currentPage);
			Assert.Equal("Opal", game.Text("FriendsList/Panel/Grid/Friend0/Name"));
			Assert.True(game.Shown("FriendsList/Panel/Grid/Friend4"));
			Assert.False(game.Shown("FriendsList/Panel/Grid/Friend5"));
			game.Run("call FriendsList/Previous OnPress true", "wait 0.3");
			Assert.Equal("Uma", game.Text("FriendsList/Panel/Grid/Friend0/Name"));

			// Search matches anywhere in the name regardless of case: "ANA" finds two friends in
			// list order, shown in slots 0 and 1, with slot 2 hidden.
			game.Run("type FriendsList/Search ANA");
			Assert.Equal(new[] { "Ana Reyes", "Opal Manalo" }, menu.searchResult.Select(u => u.fb_Name));
			Assert.Equal("Opal", game.Text("FriendsList/Panel/Grid/Friend1/Name"));
			Assert.False(game.Shown("FriendsList/Panel/Grid/Friend2"));
			game.Run("type FriendsList/Search zzz");
			Assert.Equal("No friends found.", game.Message());
			Assert.Equal(0, Host.ErrorCount);
		}
	}
}
