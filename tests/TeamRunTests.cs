using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using UnityEngine;
using Xunit;

// Steps several tests share: signing in, a player of one's own, a team whose members accepted, a server request.
public static class Crew
{
	// Signs in through a page's connect button: the terms pop-up, agree.
	public static string SignIn(Session game, string page = "PlayTeam", string connect = "FacebookConnect/Connect")
	{
		return game.Run("call MainMenu/" + page + " OnPress true", "wait 0.5", "call " + connect + " OnPress true",
			"call Game/Terms/Popup/Main/Agree OnPress true", "wait 1");
	}

	// A Facebook data file of its own: "id First Last" for the user, then their friends.
	public static string Player(string me, params string[] friends)
	{
		string file = Path.Combine(Path.GetTempPath(), "fb-" + me.Split(' ')[0] + ".json");
		File.WriteAllText(file, "{" + Fields(me) + ",\"friends\":[" + string.Join(",", friends.Select(f => "{" + Fields(f) + "}")) + "]}");
		return file;
	}

	static string Fields(string who)
	{
		string[] p = who.Split(' ');
		return "\"id\":\"" + p[0] + "\",\"first_name\":\"" + p[1] + "\",\"last_name\":\"" + p[2] + "\",\"name\":\"" + p[1] + " " + p[2]
			+ "\",\"gender\":\"\",\"email\":\"\"";
	}

	// One request to the server stand-in (fields as name, value pairs); its JSON answer.
	public static string Post(string path, params string[] fields)
	{
		Dictionary<string, string> form = new Dictionary<string, string>();
		for (int i = 0; i < fields.Length; i += 2) form[fields[i]] = fields[i + 1];
		using (HttpClient http = new HttpClient())
			return http.PostAsync(WebServices.Instance.serverURL + path, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
	}

	// Marco (100001) creates the team with Ana, Ben and Carla, each accepts it in their inbox; Marco signs in again.
	public static void Team(Session game, string name)
	{
		SignIn(game);
		game.Run("call PlayTeamPage/CreateTeam OnPress true", "wait 0.5", "type CreateTeamPage/TeamName " + name,
			"call CreateTeamPage/InviteFriends OnPress true", "wait 0.5", "call Friend0 OnClick", "call Friend1 OnClick", "call Friend2 OnClick",
			"call Game/Message/OkCancel/Ok OnPress true", "wait 0.5", "call CreateTeamPage/Ok OnPress true", "wait 1");
		string back = "100001 Marco Santos";
		foreach (string member in new[] { "facebook-friend.json", Player("100003 Ben Tan", back), Player("100004 Carla Lim", back) })
		{
			game.SignInAs(member);
			SignIn(game);
			game.Run("call PlayTeamPage/Back OnPress true", "wait 0.5", "call MainMenu/Inbox OnPress true", "wait 0.5",
				"call InboxRow(Clone) OnClick", "call InboxRow(Clone)/Messages/invite/Box/Accept OnPress true", "wait 0.5");
		}
		game.SignInAs("facebook-user.json");
		SignIn(game);
	}
}

public class TeamRunTests
{
	[Fact]
	public void TeamRunUsesTheBonusPostsTheScoreAndAllowsOneRun()
	{
		using (Session game = new Session())
		{
			Crew.Team(game, "Herons");
			game.Run("call PlayTeamPage/Back OnPress true", "wait 0.5", "call MainMenu/Scanner OnPress true", "scan CODE-7",
				"call Game/Message/Close OnPress true", "call Scanner/Close OnPress true", "call MainMenu/Inbox OnPress true", "wait 0.5",
				"call InboxRow(Clone) OnClick", "call InboxRow(Clone)/Messages/play/Box/Play OnPress true", "wait 2");
			Assert.Equal(2, Application.loadedLevel);
			Assert.Equal(35f, game.Get<HUD>("HUD").tweentracker.duration);
			Assert.Equal(0, Game.Manager.teamBonusSeconds);
			Assert.Contains("\"seconds\":0", Crew.Post("qr_bonus", "id_user", "100001"));
			string run = game.Run("wait 4", "call HUD AddScore 16", "call HUD AddScore 16", "call HUD AddScore 16", "wait 36");
			Assert.Contains("label HUD/TeamPanel/TotalScore: 98", run);
			Assert.Contains("label HUD/TeamPanel/TopScore: 98", run);
			Assert.Contains("label HUD/TeamPanel/Rank: 1", run);
			Assert.Equal(TeamStatus.played, Game.Manager.currentTeam.status);
			Assert.Contains("not pressable", game.Run("call HUD/TeamPanel/PlayAgain OnPress true"));
			Assert.Equal(0, Host.ErrorCount);
		}
	}
}
