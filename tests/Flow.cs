using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using UnityEngine;

// Steps several tests take: signing in, players of their own, a team, a request to the server stand-in.
static class Flow
{
	// Connects Facebook through a page's connect button and the terms pop-up; by default from the team
	// button, ending on the team page.
	public static string LogIn(Session game, string page = "PlayTeam", string connect = "FacebookConnect/Connect")
	{
		return game.Run("call MainMenu/" + page + " OnPress true", "wait 0.5", "call " + connect + " OnPress true",
			"call Game/Terms/Popup/Main/Agree OnPress true", "wait 1");
	}

	// Restarts the game as another player (a data file without friends) and connects.
	public static void SignIn(Session game, string id, string first, string last)
	{
		game.SignInAs(Player(id + " " + first + " " + last));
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
}
