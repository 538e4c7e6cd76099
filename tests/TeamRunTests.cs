/*
 * Plays a team run from the inbox and checks the bonus seconds, the posted score and the one-run
 * limit, and that the run still loads when the bonus request fails.
 */
using UnityEngine;
using Xunit;

public class TeamRunTests
{
	[Fact]
	public void TeamRunUsesTheBonusPostsTheScoreAndAllowsOneRun()
	{
		using (Session game = new Session())
		{
			Flow.CompleteTeam(game);
			// Scans a code for 5 bonus seconds, then starts the team run from the inbox.
			game.Run("call PlayTeamPage/Back OnPress true", "wait 0.5", "call MainMenu/Scanner OnPress true", "scan CODE-7",
				"call Game/Message/Close OnPress true", "call Scanner/Close OnPress true", "call MainMenu/Inbox OnPress true", "wait 0.5",
				"call InboxRow(Clone) OnClick", "call InboxRow(Clone)/Messages/play/Box/Play OnPress true", "wait 2");
			Assert.Equal(2, Application.loadedLevel);
			// The run lasts 35 s, and the bonus is used up both locally and on the server.
			Assert.Equal(35f, game.Get<HUD>("HUD").tweentracker.duration);
			Assert.Equal(0, Game.Manager.teamBonusSeconds);
			Assert.Contains("\"seconds\":0", Flow.Post("qr_bonus", "id_user", "100001"));
			string run = game.Run("wait 4", "call HUD AddScore 16", "call HUD AddScore 16", "call HUD AddScore 16", "wait 36");
			// Three perfects give 98 as both the team total and the top score, ranked 1; the team
			// is then marked played, and Play again cannot be pressed.
			Assert.Contains("label HUD/TeamPanel/TotalScore: 98", run);
			Assert.Contains("label HUD/TeamPanel/TopScore: 98", run);
			Assert.Contains("label HUD/TeamPanel/Rank: 1", run);
			Assert.Equal(TeamStatus.played, Game.Manager.currentTeam.status);
			Assert.Contains("not pressable", game.Run("call HUD/TeamPanel/PlayAgain OnPress true"));
			Assert.Equal(0, Host.ErrorCount);
		}
	}

	[Fact]
	public void TeamRunStillLoadsWhenTheBonusRequestFails()
	{
		using (Session game = new Session())
		{
			Flow.CompleteTeam(game);
			game.Run("call PlayTeamPage/Back OnPress true", "wait 0.5", "call MainMenu/Inbox OnPress true", "wait 0.5", "call InboxRow(Clone) OnClick",
				"call InboxRow(Clone)/Messages/play/Box/Play OnPress true", "wait 0.3", "net off", "wait 2");
			Assert.Equal(2, Application.loadedLevel);
		}
	}
}
