/*
 * Drives the menu pages through text commands and checks three things: the printed output that
 * Session.Run returns, the state of scene objects and components, and the test server reached with
 * Flow.Post. Each test opens its own Session in a using block, so the game and server are torn
 * down after it, and each ends by asserting that Host.ErrorCount is zero. Boards seeds the server
 * before the leaderboard tests. Shown turns the active state of several objects into one string,
 * so a whole set can be checked in a single assertion.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Records what a button sends to it.
public class PressLog : MonoBehaviour
{
	/// <summary>
	/// Every value passed to Hit, in order of arrival; the button test reads its Count and its
	/// contents.
	/// </summary>
	public List<int> got = new List<int>();
	/// <summary>
	/// Private and never called here directly; the button test reaches it only through the name
	/// "Hit" set as a target's functionName.
	/// </summary>
	void Hit(int value) { got.Add(value); }
}

public class MenuPageTests
{
	/// <summary>
	/// One character per name, "1" for an active object and "0" otherwise, in argument order; with
	/// only the first of three objects active the result is "100".
	/// </summary>
	static string Shown(params string[] names)
	{
		return string.Concat(names.Select(n => Commands.Find(n).activeSelf ? "1" : "0"));
	}

	// Ana (640) on the solo board; Ana's team, without Marco, on the team board.
	static void Boards()
	{
		// User 100002 gets a name and the top solo score of 640.
		Flow.Post("save_user", "id_user", "100002", "fname", "Ana", "lname", "Reyes");
		Flow.Post("post_score", "id_user", "100002", "score", "640", "type", "solo");
		// 300 goes to 100001, the id the default session plays as in the scanner and share tests,
		// which puts that player second behind 640.
		Flow.Post("post_score", "id_user", "100001", "score", "300", "type", "solo");
		// The team is created by 100002 with three other members, so 100001 is in no team; the
		// invites are then accepted against team id 1.
		Flow.Post("create_team", "id_user", "100002", "name", "Kingfishers", "members", "100003,100004,100005");
		string[] members = { "100003", "100004", "100005" };
		foreach (string m in members) Flow.Post("invite_action", "id_user", m, "id_team", "1", "action", "accept");
		// Three team scores of 100 give the team total of 300 that the team board is expected to
		// show.
		foreach (string m in members) Flow.Post("post_score", "id_user", m, "score", "100", "type", "team", "id_team", "1");
	}

	[Fact]
	public void LeaderboardsShowBothBoardsAndPromptForATeam()
	{
		using (Session game = new Session())
		{
			Flow.LogIn(game);
			Boards();
			// Leaves the page the login ends on for the main menu, then opens the leaderboards;
			// the returned text holds the rows printed while the solo board is built.
			string solo = game.Run("call PlayTeamPage/Back OnPress true", "wait 0.5", "call MainMenu/Leaderboards OnPress true", "wait 0.5");
			Assert.Equal("Leaderboards", Transition.manager.active_node);
			Assert.Contains("SoloBoardRow(Clone)/player: Ana Reyes", solo);
			Assert.Contains("SoloBoardRow(Clone)/player: Marco Santos", solo);
			// Second place, because 300 ranks below the 640 posted for 100002.
			Assert.Equal("2", game.Get<UILabel>("Leaderboards/SoloBoard/Rank").text);
			string team = game.Run("call Leaderboards/TeamTab OnPress true");
			Assert.Contains("TeamBoardRow(Clone)/player: Kingfishers", team);
			Assert.Contains("TeamBoardRow(Clone)/score: 300", team);
			// "10" means the create-team notice is shown and the player's own rank row is hidden,
			// since the player belongs to no team.
			Assert.Equal("10", Shown("Leaderboards/TeamBoard/CreateTeamNotice", "Leaderboards/TeamBoard/YourRank"));
			game.Run("call Leaderboards/TeamBoard/CreateTeamNotice/CreateTeam OnPress true", "wait 0.5");
			Assert.Equal("CreateTeamPage", Transition.manager.active_node);
			Assert.Equal(0, Host.ErrorCount);
		}
	}

	// Each board asks the server at most once per 30 s, on its own clock; loading the run scene resets both.
	[Fact]
	public void BoardsAreFetchedAtMostOncePer30Seconds()
	{
		using (Session game = new Session())
		{
			Flow.LogIn(game);
			Boards();
			// The solo board is requested when the page opens; the 10 s wait puts the team tab's
			// first request about 10 s later, so the two boards' 30 s windows are offset.
			game.Run("call PlayTeamPage/Back OnPress true", "wait 0.5", "call MainMenu/Leaderboards OnPress true", "wait 10");
			Assert.Contains("TeamBoardRow(Clone)/player", game.Run("call Leaderboards/TeamTab OnPress true"));
			// A better solo score, posted after the solo board was fetched, that appears only once
			// the board asks again.
			Flow.Post("save_user", "id_user", "100003", "fname", "Ben", "lname", "Tan");
			Flow.Post("post_score", "id_user", "100003", "score", "900", "type", "solo");
			// About 29 s after the solo fetch, still inside its window, so no rows are printed at
			// all.
			Assert.DoesNotContain("BoardRow", game.Run("wait 19", "call Leaderboards/SoloTab OnPress true"));
			// About 30 s after the solo fetch but only about 20 s after the team fetch, so the
			// solo tab refetches and shows the new score while the team tab prints nothing.
			string late = game.Run("wait 1.2", "call Leaderboards/TeamTab OnPress true", "wait 0.3", "call Leaderboards/SoloTab OnPress true");
			Assert.Contains("SoloBoardRow(Clone)/player: Ben Tan", late);
			Assert.DoesNotContain("TeamBoardRow", late);
			// A solo run and a return to the menu through the pause panel, taking under 10 s in
			// all.
			game.Run("call Leaderboards/Back OnPress true", "wait 0.5", "call MainMenu/Solo OnPress true", "wait 6",
				"call HUD/MainPanel/Pause OnPress true", "call HUD/PausePanel/Menu OnPress true", "wait 3");
			// Well under 30 s have passed since the last solo fetch, yet the board is fetched
			// again, because loading the run scene reset its clock.
			Assert.Contains("SoloBoardRow(Clone)/player: Ben Tan", game.Run("call MainMenu/Leaderboards OnPress true"));
			Assert.Equal(0, Host.ErrorCount);
		}
	}

	[Fact]
	public void HowToWinTurnsItsPagesAndCloses()
	{
		using (Session game = new Session())
		{
			Flow.LogIn(game);
			HowToWin how = game.Get<HowToWin>("Instructions");
			// Opening the page sets ctr to 1.
			game.Run("call PlayTeamPage/HowToWin OnPress true", "wait 0.5");
			Assert.Equal("Instructions", Transition.manager.active_node);
			Assert.Equal(1, how.ctr);
			// Two LearnMore presses bring ctr from 1 back to 0.
			game.Run("call Instructions/LearnMore OnPress true", "wait 0.3", "call Instructions/LearnMore OnPress true");
			Assert.Equal(0, how.ctr);
			game.Run("call Instructions/Next OnPress true");
			// One Next press highlights the second of the three page icons in white and greys the
			// other two.
			Assert.Equal(new[] { Color.gray, Color.white, Color.gray }, how.pages_icon.Select(i => i.color));
			Assert.Contains("open url: http://www.", game.Run("call Instructions/Website OnPress true"));
			// Closing returns to PlayTeamPage and puts the paged panel back at the origin.
			game.Run("call Instructions/Close OnPress true", "wait 0.5");
			Assert.Equal("PlayTeamPage", Transition.manager.active_node);
			Assert.Equal(Vector3.zero, how.ui_paged_panel.transform.localPosition);
			Assert.Equal(0, Host.ErrorCount);
		}
	}

	[Fact]
	public void TutorialLoopsTheFingerWhileShown()
	{
		using (Session game = new Session())
		{
			Tutorial tutorial = game.Get<Tutorial>("Guide");
			string[] steps = { "Tutorial/Step0", "Tutorial/Step1", "Tutorial/Step2" };
			game.Run("call MainMenu/Tutorial OnPress true", "wait 0.5");
			// Only the first step is shown right after opening, and the finger tween heads to
			// (-150, -100, 0).
			Assert.Equal("100", Shown(steps));
			Assert.Equal(new Vector3(-150f, -100f, 0f), tutorial.finger.to);
			// Steps advance about every 1.1 s: at 1.1 s ctr is 1, and 2.2 s later, having passed
			// step 2, it has wrapped back to 0.
			game.Run("wait 1.1");
			Assert.Equal(1, tutorial.ctr);
			Assert.Equal("010", Shown(steps));
			game.Run("wait 2.2");
			Assert.Equal(0, tutorial.ctr);
			Assert.Equal("100", Shown(steps));
			// After Back, ctr is sampled and must not move over another 3 s, with no step shown,
			// so the loop stops once the tutorial is hidden.
			game.Run("call Tutorial/Back OnPress true", "wait 1.5");
			int stopped = tutorial.ctr;
			game.Run("wait 3");
			Assert.Equal(stopped, tutorial.ctr);
			Assert.Equal("000", Shown(steps));
			Assert.Equal(0, Host.ErrorCount);
		}
	}

	/// <summary>
	/// Read as position then delta, both pinches start from touches at (100,100) and (200,200);
	/// Spread moves them 10 apart on each axis, and Squeeze moves them 10 closer.
	/// </summary>
	const string Spread = "touch 90,90,-10,-10,Moved,1 210,210,10,10,Moved,1", Squeeze = "touch 110,110,10,10,Moved,1 190,190,-10,-10,Moved,1";

	[Fact]
	public void MapZoomsByPinchWithinItsBoundsAndResets()
	{
		using (Session game = new Session())
		{
			Camera camera = game.Get<Camera>("Map/MapCamera");
			Transform scaler = Commands.Find("Map/Panel/Scaler").transform;
			// Opening the map enables its camera; one Spread takes the scale from its base of 0.55
			// to 0.6, and centres the scaler at x = 150, midway between 90 and 210.
			game.Run("call MainMenu/Map OnPress true", "wait 0.5", Spread);
			Assert.True(camera.enabled);
			Assert.Equal(0.6f, scaler.localScale.x, 3);
			Assert.Equal(150f, scaler.position.x, 3);
			// Ten more steps of 0.05 would reach 1.1, but the scale stops at its upper bound of 1.
			for (int i = 0; i < 10; i++) game.Run(Spread);
			Assert.Equal(1f, scaler.localScale.x, 3);
			game.Run(Squeeze);
			Assert.Equal(0.95f, scaler.localScale.x, 3);
			// A new two-finger touch beginning resets the scale to 0.55, and a Squeeze then cannot
			// take it lower.
			game.Run("touch 100,100,0,0,Began,2");
			Assert.Equal(0.55f, scaler.localScale.x, 3);
			game.Run(Squeeze);
			Assert.Equal(0.55f, scaler.localScale.x, 3);
			game.Run("call Map/Home OnPress true", "wait 0.5");
			Assert.False(camera.enabled);
			Assert.Equal("MainMenu", Transition.manager.active_node);
			Assert.Equal(0, Host.ErrorCount);
		}
	}

	[Fact]
	public void ScannerNeedsFacebookAndTakesEachCodeOnce()
	{
		using (Session game = new Session())
		{
			// Before login the scanner refuses with a message and stays closed.
			Assert.Contains("You need to connect your Facebook to access this feature.", game.Run("call MainMenu/Scanner OnPress true"));
			Assert.False(QRScanner.IsOpen);
			game.Run("call Game/Message/Ok OnPress true");
			Flow.LogIn(game);
			// The same code is scanned twice: the first scan grants 5 bonus seconds, the second is
			// refused, and the server holds 5 seconds for 100001, not 10.
			string scans = game.Run("call PlayTeamPage/Back OnPress true", "wait 0.5", "call MainMenu/Scanner OnPress true", "scan CODE-7",
				"call Game/Message/Close OnPress true", "scan CODE-7");
			Assert.Contains("label Game/Message/Text: 5 bonus seconds have been added!", scans);
			Assert.Contains("label Game/Message/Text: You have already used this code.", scans);
			Assert.Contains("\"seconds\":5", Flow.Post("qr_bonus", "id_user", "100001"));
			Assert.Contains("scanner closed", game.Run("call Game/Message/Close OnPress true", "call Scanner/Close OnPress true"));
			Assert.Equal(0, Host.ErrorCount);
		}
	}

	[Fact]
	public void ButtonSendsItsIntToTargetsAndChildrenOncePerCooldown()
	{
		using (Session game = new Session())
		{
			// Crew has child Bow and Stern has child Rudder; only the crew target includes
			// children, so Rudder should never be called.
			GameObject crew = Scenes.Go("Crew"), bow = Scenes.Go("Bow", crew), stern = Scenes.Go("Stern"), rudder = Scenes.Go("Rudder", stern);
			PressLog[] logs = new[] { crew, bow, stern, rudder }.Select(go => go.AddComponent<PressLog>()).ToArray();
			Scenes.Go("Pad").AddComponent<ButtonEventTimer>().targets = new[]
			{
				new ButtonEventTimer.TargetObject { target = crew, includeChildren = true, functionName = "Hit", param = 7 },
				new ButtonEventTimer.TargetObject { target = stern, functionName = "Hit", param = 7 },
			};
			// A repeated press in the same instant and a release add nothing, so crew, bow and
			// stern get one call each and rudder none, giving "1110".
			game.Run("call Pad OnPress true", "call Pad OnPress true", "call Pad OnPress false");
			Assert.Equal("1110", string.Concat(logs.Select(l => l.got.Count)));
			// 0.2 s later the cooldown has passed, and a second press reaches Bow again with the
			// same 7.
			game.Run("wait 0.2", "call Pad OnPress true");
			Assert.Equal(new[] { 7, 7 }, logs[1].got);
			Assert.Equal(0, Host.ErrorCount);
		}
	}

	[Fact]
	public void PauseSchedulesTheReminders()
	{
		using (Session game = new Session())
		{
			// Pausing prints two scheduled reminders with fixed times and texts; resuming prints
			// no notification.
			string paused = game.Run("pause on");
			Assert.Contains("notification scheduled 2015-06-06 09:00:00: Your crew is waiting: come back and paddle!", paused);
			Assert.Contains("notification scheduled 2015-06-13 09:00:00: Last days to play as a team!", paused);
			Assert.DoesNotContain("notification", game.Run("pause off"));
			Assert.Equal(0, Host.ErrorCount);
		}
	}
}
