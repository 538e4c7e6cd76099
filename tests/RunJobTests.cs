/*
 * Plays whole runs in the run scene (level 2). It checks the countdown, scoring and end of a solo
 * run, the best score kept offline and online, pausing and resuming, and going back to the menu
 * (level 1) and playing again. It also checks the one-time website bonus on a challenge run and
 * sharing a result. Runs are timed by waiting through them, so the wait values depend on a run
 * length of 30 s plus the countdown.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class RunJobTests
{
	[Fact]
	public void SoloRunCountsDownScoresEndsAndKeepsTheBest()
	{
		using (Session game = new Session())
		{
			game.Run("net off", "call MainMenu/Solo OnPress true", "wait 1");
			Assert.Contains("label Game/LoadingScreen/Percent: 100%", game.Output);
			Assert.Equal(2, Application.loadedLevel);
			HUD hud = game.Get<HUD>("HUD");
			List<string> countdown = new List<string>();
			// Polls every 0.1 s, for up to 6 s, until the run starts; it records only sprite names
			// that differ from the last one kept, so each countdown frame appears once.
			for (int i = 0; i < 60 && !hud.isStart; i++)
			{
				game.Run("wait 0.1");
				string sprite = hud.countdownsprite.spriteName;
				if (!string.IsNullOrEmpty(sprite) && (countdown.Count == 0 || countdown[countdown.Count - 1] != sprite)) countdown.Add(sprite);
			}
			Assert.Equal(new[] { "3", "2", "1", "go" }, countdown);
			// 12 + 14 + 16 = 42, since a single perfect earns no bonus; after 29 s the run is not
			// yet over, and 1.5 s more ends it.
			game.Run("call HUD AddScore 12", "call HUD AddScore 14", "call HUD AddScore 16", "wait 29");
			Assert.Equal("42", game.Text("HUD/MainPanel/Score"));
			Assert.False(game.Shown("HUD/SoloPanel"));
			game.Run("wait 1.5");
			Assert.True(game.Shown("HUD/SoloPanel"));
			Assert.Equal("42", game.Text("HUD/SoloPanel/HighestScore"));
			Assert.Equal(42, PlayerPrefs.GetInt("HighestScore"));

			// Online: the server's best is shown during the run, the new score is posted and read back.
			game.Run("call HUD/SoloPanel/Menu OnPress true", "wait 3", "net on");
			Flow.LogIn(game);
			// An online run, during which 42 is shown as the best.
			game.Run("call PlayTeamPage/Back OnPress true", "wait 0.5", "call MainMenu/Solo OnPress true", "wait 5");
			Assert.Equal("42", game.Text("HUD/MainPanel/SoloOnline/BestBlock/Best"));
			// Three perfects give 48 + 50 = 98, which becomes both the shown best and the stored
			// best.
			game.Run("call HUD AddScore 16", "call HUD AddScore 16", "call HUD AddScore 16", "wait 31");
			Assert.Equal("98", game.Text("HUD/SoloPanel/HighestScore"));
			Assert.Equal(98, PlayerPrefs.GetInt("HighestScore"));
			Assert.Equal(0, Host.ErrorCount);
		}
	}

	[Fact]
	public void RunPausesResumesGoesBackToTheMenuAndPlaysAgain()
	{
		using (Session game = new Session())
		{
			// Paused about 6 s in, after the countdown; the tracker's height is sampled to show
			// that it does not move while paused.
			game.Run("call MainMenu/Solo OnPress true", "wait 6", "call HUD/MainPanel/Pause OnPress true");
			Transform tracker = game.Get<HUD>("HUD").tweentracker.transform;
			float y = tracker.localPosition.y;
			game.Run("wait 2");
			Assert.True(game.Shown("HUD/PausePanel"));
			Assert.Equal(0f, Time.timeScale);
			Assert.Equal(y, tracker.localPosition.y);
			game.Run("call HUD/PausePanel/Resume OnPress true", "wait 1");
			Assert.False(game.Shown("HUD/PausePanel"));
			Assert.True(tracker.localPosition.y > y);

			// Menu from the pause panel loads level 1 and must set the time scale back to 1.
			game.Run("call HUD/MainPanel/Pause OnPress true", "wait 0.5", "call HUD/PausePanel/Menu OnPress true", "wait 3");
			Assert.Equal(1, Application.loadedLevel);
			Assert.Equal(1f, Time.timeScale);
			Assert.Equal("MainMenu", Transition.manager.active_node);

			// 40 s is enough to end a run; Play again reloads level 2 with the result panel hidden
			// until the new run ends about 31 s later.
			game.Run("call MainMenu/Solo OnPress true", "wait 40", "call HUD/SoloPanel/PlayAgain OnPress true", "wait 6");
			Assert.Equal(2, Application.loadedLevel);
			Assert.False(game.Shown("HUD/SoloPanel"));
			game.Run("wait 31");
			Assert.True(game.Shown("HUD/SoloPanel"));
			Assert.Equal(0, Host.ErrorCount);
		}
	}

	[Fact]
	public void WebsiteBonusOnceMakesTheNextChallengeRunLonger()
	{
		// Ana challenges Marco, who accepts and plays.
		using (Session game = new Session("facebook-friend.json"))
		{
			Flow.LogIn(game);
			game.Run("call PlayTeamPage/Back OnPress true", "wait 0.5", "call MainMenu/Challenge OnPress true", "wait 0.5",
				"call ChallengeAFriend/Content/Friends OnPress true", "wait 1", "call FriendListChallenge/Panel/Grid/Friend0 OnClick",
				"call Game/Message/OkCancel/Ok OnPress true", "wait 1");
			game.SignInAs("facebook-user.json");
			Flow.LogIn(game);
			Flow.Answer(game, "Accept");
			game.Run("call ChallengeRow(Clone)/Playable/Play OnPress true", "wait 40");
			// A run normally lasts 30 s.
			Assert.Equal(30f, game.Get<HUD>("HUD").tweentracker.duration);
			game.Run("call HUD/SoloPanel/VisitWebsite OnPress true", "wait 0.5");
			Assert.Equal("5 extra bonus seconds has been added to your account! Enjoy your extended playtime!", game.Message());
			// The claimed 5 s make the next run last 35 s and are used up: bonusSeconds drops to 0
			// and stays 0 even after the server is asked again.
			game.Run("call Game/Message/Ok OnPress true", "wait 0.5", "call HUD/SoloPanel/PlayAgain OnPress true", "wait 6");
			HUD hud = game.Get<HUD>("HUD");
			Assert.Equal(35f, hud.tweentracker.duration);
			Assert.True(hud.extendedSource.gameObject.activeSelf);
			Assert.Equal(0, Game.Manager.bonusSeconds);
			WebServices.Instance.GetUserBonusSeconds(ok => { });
			// 32 s into a 35 s run, so the result panel is still hidden.
			game.Run("wait 32");
			Assert.Equal(0, Game.Manager.bonusSeconds);
			Assert.False(game.Shown("HUD/SoloPanel"));
			// The bonus can be claimed only once per challenge.
			game.Run("wait 5", "call HUD/SoloPanel/VisitWebsite OnPress true", "wait 0.5");
			Assert.Equal("You've already claimed the bonus time for this challenge.", game.Message());
			Assert.Equal(0, Host.ErrorCount);
		}
	}

	[Fact]
	public void ShareAsksForTermsPostsToTheFeedAndNeedsTheNetwork()
	{
		using (Session game = new Session())
		{
			// Sharing first shows the terms and posts nothing until they are agreed to.
			game.Run("call MainMenu/Solo OnPress true", "wait 5", "call HUD AddScore 16", "wait 35", "call HUD/SoloPanel/Share OnPress true");
			Assert.True(game.Shown("Game/Terms"));
			Assert.DoesNotContain("facebook: feed post", game.Output);
			game.Run("call Game/Terms/Popup/Main/Agree OnPress true", "wait 1", "call HUD/SoloPanel/Share OnPress true", "wait 0.5");
			Assert.Contains("facebook: feed post by 100001:", game.Output);
			Assert.Contains("caption= I scored 16 in Solo Game Play", game.Output);
			// With the network off, sharing is refused with a message.
			game.Run("net off", "call HUD/SoloPanel/Share OnPress true");
			Assert.Equal("Internet Connection is needed.", game.Message());
			Assert.Equal(0, Host.ErrorCount);
		}
	}
}
