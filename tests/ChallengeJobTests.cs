using System.Collections.Generic;
using Prime31;
using UnityEngine;
using Xunit;

public class ChallengeJobTests
{
	/// <summary>
	/// Row is the name every cloned challenge row carries, so Row alone finds the first row and
	/// Row#2 the second, as the decline step below relies on.
	/// </summary>
	const string Grid = "FriendListChallenge/Panel/Grid/", Row = "ChallengeRow(Clone)";

	/// <summary>
	/// Connects Facebook from the main menu's Challenge button through the connect button of the
	/// challenge page's notice, and gives back the script's output.
	/// </summary>
	static string SignIn(Session game)
	{
		return Flow.LogIn(game, "Challenge", "ChallengeAFriend/ConnectNotice/Connect");
	}

	static string Label(Session game, string name)
	{
		return game.Get<UILabel>(name).text;
	}

	[Fact]
	public void ChallengeAFriendSavesThePickAndLeavesThemOutNextTime()
	{
		using (Session game = new Session())
		{
			SignIn(game);
			// A dialog closed without a recipient sends nothing.
			game.Run("call ChallengeAFriend/Content/Friends OnPress true", "wait 0.5", "call " + Grid + "Friend1 OnDialogCompleted fbconnect://success", "wait 0.5");
			Assert.Equal("FriendListChallenge", Transition.manager.active_node);
			// Typing TAN narrows the grid so that Friend1 is the friend with id 100030; the
			// confirm's OK sends the app request and moves the page to BackToChallengeMenu.
			string pick = game.Run("type FriendListChallenge/Search TAN",
				"call " + Grid + "Friend1 OnClick", "call Game/Message/OkCancel/Ok OnPress true", "wait 0.5");
			Assert.Contains("label Game/Message/Text: Are you sure you want to challenge this user?", pick);
			Assert.Contains("facebook: app request 1 to 100030", pick);
			Assert.Equal("BackToChallengeMenu", Transition.manager.active_node);
			// Reopening the picker and searching in lower case leaves only Ben: the friend just
			// challenged is dropped from the list, so the grid's second slot is hidden.
			game.Run("call BackToChallengeMenu/Back OnPress true", "wait 0.5", "call ChallengeAFriend/Content/Friends OnPress true", "wait 0.5",
				"type FriendListChallenge/Search tan");
			Assert.Equal("Ben", Label(game, Grid + "Friend0/Name"));
			Assert.False(Commands.Find(Grid + "Friend1").activeSelf);
			Assert.Equal(0, Host.ErrorCount);
		}
	}

	[Fact]
	public void ChallengePickerSaysWhenNoFriendIsLeft()
	{
		// A data file with no friends at all, so the picker has nobody to list and gives its empty
		// message.
		using (Session game = new Session(Flow.Player("100050 Lone Rower")))
		{
			SignIn(game);
			Assert.Contains("You have no friends to challenge!", game.Run("call ChallengeAFriend/Content/Friends OnPress true", "wait 0.5"));
			game.Run("call Game/Message/Ok OnPress true", "wait 0.5");
			Assert.Equal("ChallengeAFriend", Transition.manager.active_node);

			// Restart as a player whose only friend is Marco; after that one challenge the picker
			// has nobody left and shows a different message than the empty case.
			game.SignInAs(Flow.Player("100051 Sam Paddler", "100001 Marco Santos"));
			SignIn(game);
			game.Run("call ChallengeAFriend/Content/Friends OnPress true", "wait 0.5", "call " + Grid + "Friend0 OnClick",
				"call Game/Message/OkCancel/Ok OnPress true", "wait 0.5", "call BackToChallengeMenu/Back OnPress true", "wait 0.5");
			Assert.Contains("You've challenged all of your friends! Come back again later.", game.Run("call ChallengeAFriend/Content/Friends OnPress true", "wait 0.5"));
			game.Run("call Game/Message/Ok OnPress true", "wait 0.5");
			Assert.Equal("ChallengeAFriend", Transition.manager.active_node);
			Assert.Equal(0, Host.ErrorCount);
		}
	}

	[Fact]
	public void ChallengePickerPagesByTwentyAndSearches()
	{
		using (Session game = new Session())
		{
			SignIn(game);
			FriendListChallenge picker = game.Get<FriendListChallenge>("FriendListChallenge");
			// Three Next presses with waits between them end on page 2, where only Friend0 to
			// Friend4 are shown: 2 full pages of 20 plus 5 makes 45 friends, so pages run 0 to 2
			// and the third press stays on the last page.
			game.Run("call ChallengeAFriend/Content/Friends OnPress true", "wait 0.5", "call FriendListChallenge/Next OnPress true", "wait 0.3",
				"call FriendListChallenge/Next OnPress true", "wait 0.3", "call FriendListChallenge/Next OnPress true");
			Assert.Equal(2, picker.currentPage);
			Assert.Equal("Opal", Label(game, Grid + "Friend0/Name"));
			Assert.True(Commands.Find(Grid + "Friend4").activeSelf);
			Assert.False(Commands.Find(Grid + "Friend5").activeSelf);
			// Four Previous presses from page 2 stop at page 0 rather than going below it.
			for (int i = 0; i < 4; i++) game.Run("wait 0.3", "call FriendListChallenge/Previous OnPress true");
			Assert.Equal(0, picker.currentPage);
			Assert.Equal("Ana", Label(game, Grid + "Friend0/Name"));

			// Searching ana leaves two matches, Ana first and Opal second, which fit on one page,
			// so Next stays on page 0 and Friend2 is hidden.
			game.Run("type FriendListChallenge/Search ana", "call FriendListChallenge/Next OnPress true");
			Assert.Equal(0, picker.currentPage);
			Assert.Equal("Opal", Label(game, Grid + "Friend1/Name"));
			Assert.False(Commands.Find(Grid + "Friend2").activeSelf);

			// A search with no match opens the message and the grid shows a full page of twenty
			// again, its last slot Friend19 included, instead of the two earlier matches.
			Assert.Contains("label Game/Message/Text: No friends found.", game.Run("type FriendListChallenge/Search zzz"));
			Assert.True(Commands.Find(Grid + "Friend19").activeSelf);
			Assert.Equal(0, Host.ErrorCount);
		}
	}

	[Fact]
	public void RandomChallengeShowsTheOpponentAndSendsIt()
	{
		using (Session game = new Session())
		{
			SignIn(game);
			// Before any other player is saved with a score, the random pick finds nobody and says
			// so.
			Assert.Contains("There are no players to challenge at this time!", game.Run("call ChallengeAFriend/Content/Random OnPress true", "wait 0.5"));
			game.Run("call Game/Message/Ok OnPress true", "wait 0.5");
			Assert.Equal("ChallengeAFriend", Transition.manager.active_node);

			// Seeding Ana with a solo score of 640 gives the random search an opponent, whose name
			// and score then fill the labels.
			Flow.Post("save_user", "id_user", "100002", "fname", "Ana", "lname", "Reyes");
			Flow.Post("post_score", "id_user", "100002", "score", "640", "type", "solo");
			game.Run("call ChallengeAFriend/Content/Random OnPress true", "wait 0.5");
			Assert.Equal("Ana Reyes", Label(game, "ChallengeRandom/Opponent/userNameLabel"));
			Assert.Equal("HIGHEST SCORE - 640", Label(game, "ChallengeRandom/Opponent/totalScoreLabel"));
			game.Run("call ChallengeRandom/Challenge OnPress true", "wait 0.5");
			Assert.Equal("BackToChallengeMenu", Transition.manager.active_node);
			// The sent challenge is on the server among Ana's random challenges, naming Marco as
			// the challenger.
			Assert.Contains("Marco Santos", Flow.Post("user_challenges", "id_user", "100002", "type", "random"));
			Assert.Equal(0, Host.ErrorCount);
		}
	}

	// Friend players who challenge Marco (100001) through the server.
	static string[] ChallengedBy(string type, params string[] players)
	{
		string[] ids = new string[players.Length];
		for (int i = 0; i < players.Length; i++)
		{
			// Each entry is split on spaces into exactly an id, a first name and a last name.
			string[] p = players[i].Split(' ');
			Flow.Post("save_user", "id_user", p[0], "fname", p[1], "lname", p[2]);
			// save_challenge answers with JSON holding id_challenge; the ids come back in the
			// order of the players, so a test can accept or score a given challenge.
			ids[i] = ((Dictionary<string, object>)Json.decode(Flow.Post("save_challenge", "id_user", p[0], "id_opponent", "100001", "type", type)))["id_challenge"].ToString();
		}
		return ids;
	}

	[Fact]
	public void MyChallengesAcceptDeclinePlayAndViewScores()
	{
		using (Session game = new Session())
		{
			SignIn(game);
			string[] ids = ChallengedBy("invite", "100002 Ana Reyes", "100004 Carla Lim");
			ChallengedBy("random", "100003 Ben Tan");
			Assert.Contains("Table/" + Row + "/Name: Carla Lim", game.Run("call ChallengeAFriend/Content/MyChallenges OnPress true", "wait 0.5"));
			// Declines the second row and accepts the first: the accepted row gets its Play button
			// and the declined row is removed.
			game.Run("call " + Row + "/Playable/Pending/Decline#2 OnPress true", "call " + Row + "/Playable/Pending/Accept OnPress true");
			Assert.True(Commands.Find(Row + "/Playable/Play").activeSelf);
			Assert.Null(Commands.Find(Row + "#2"));
			// The random challenge from Ben is listed under the Random tab.
			Assert.Contains("RandomTab/Panel/Table/" + Row + "/Name: Ben Tan", game.Run("call ChallengeManager/Random OnPress true"));
			game.Run("call ChallengeManager/Friends OnPress true", "wait 0.3");

			// Plays the accepted challenge: waits for the game to load, adds three scores of 16,
			// then waits out the round.
			game.Run("call " + Row + "/Playable/Play OnPress true", "wait 6", "call HUD AddScore 16", "call HUD AddScore 16", "call HUD AddScore 16", "wait 31");
			Assert.Equal("Play again to better your score or share your score with friends!", Label(game, "HUD/SoloPanel/Message"));
			// The opponent's score of 120 is posted after Marco's round, so the scores page shows
			// both totals.
			Flow.Post("save_challenge_score", "id_user", "100002", "id_challenge", ids[0], "score", "120");
			game.Run("call HUD/SoloPanel/Menu OnPress true", "wait 4");
			Assert.Equal("ChallengeManager", Transition.manager.active_node);
			game.Run("call " + Row + "/Playable/Scores OnPress true", "wait 0.5");
			Assert.Equal("98 PTS", Label(game, "ViewScore/YourRounds/Table/Round0/scoreLabel"));
			Assert.Equal("98 PTS", Label(game, "ViewScore/YourTotal/scoreLabel"));
			Assert.Equal("120 PTS", Label(game, "ViewScore/OpponentTotal/scoreLabel"));
			Assert.Equal(0, Host.ErrorCount);
		}
	}

	// An empty tab closes the loading pop-up; a tab switch stops the other tab's avatar downloads.
	[Fact]
	public void ChallengeTabsCloseTheLoadingWhenEmptyAndSwitchWhileAvatarsLoad()
	{
		using (Session game = new Session())
		{
			SignIn(game);
			game.Run("call ChallengeAFriend/Content/MyChallenges OnPress true", "wait 0.5");
			Assert.False(game.Shown("Game/Loading"));
			ChallengedBy("invite", "100002 Ana Reyes", "100003 Ben Tan", "100004 Carla Lim", "100005 Dan Cruz", "100006 Eva Sy", "100007 Fe Ong");
			game.Run("call ChallengeManager/Random OnPress true", "wait 0.5");
			Assert.False(game.Shown("Game/Loading"));
			// Switches tabs twice in one frame while six rows' avatars are still loading; no error
			// may be logged.
			game.Run("call ChallengeManager/Friends OnPress true", "call ChallengeManager/Random OnPress true", "wait 0.5");
			Assert.Equal(0, Host.ErrorCount);
		}
	}

	// Rows by the server's status: "0" accept or decline, "1" play, anything else only the scores.
	[Fact]
	public void ChallengeRowsShowTheButtonsOfTheirStatus()
	{
		using (Session game = new Session())
		{
			SignIn(game);
			string[] ids = ChallengedBy("invite", "100002 Ana Reyes", "100003 Ben Tan", "100004 Carla Lim");
			// Accepts the second and third challenges, so only the first stays at status 0.
			for (int i = 1; i < 3; i++) Flow.Post("accept_challenge", "id_user", "100001", "id_challenge", ids[i]);
			// Three scores on the third challenge move it past status 1, so its row shows only the
			// scores, while the second, accepted but unplayed, shows Play.
			for (int i = 0; i < 3; i++) Flow.Post("save_challenge_score", "id_user", "100001", "id_challenge", ids[2], "score", "50");
			game.Run("call ChallengeAFriend/Content/MyChallenges OnPress true", "wait 0.5");
			string[] buttons = { "Pending", "Play", "ViewScore" };
			// Row n shows only buttons[n-1]: row 1 Pending, row 2 Play, row 3 ViewScore; each path
			// ends in #n to pick that row.
			for (int row = 1; row <= 3; row++)
				foreach (string b in buttons)
					Assert.Equal(b == buttons[row - 1], Commands.Find(Row + "/Playable/" + b + "#" + row).activeInHierarchy);
			// Scores on the accepted but unplayed row warns that nothing was played yet, and
			// closing the message goes back to ChallengeManager.
			Assert.Contains("You haven't played any games yet!", game.Run("call " + Row + "/Playable/Scores#2 OnPress true", "wait 0.5"));
			game.Run("call Game/Message/Ok OnPress true", "wait 0.5");
			Assert.Equal("ChallengeManager", Transition.manager.active_node);
			Assert.Equal(0, Host.ErrorCount);
		}
	}
}
