// Stands in for the game's web server: HTTP on 127.0.0.1, players, teams, challenges, inbox
// messages and bonus seconds kept in memory. Form fields (or query) in, JSON out.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;

public static class GameServer
{
	class Player
	{
		public string id, fname = "", lname = "", gender = "", email = "";
		public bool saved, webClaimed;
		public int best, webBonus, qrBonus;
		public HashSet<string> codes = new HashSet<string>();
		public string Name { get { string n = (fname + " " + lname).Trim(); return n == "" ? id : n; } }
	}

	class TeamRec
	{
		public string id, name, owner, date;
		public List<string> members = new List<string>();
		public HashSet<string> accepted = new HashSet<string>(), declined = new HashSet<string>();
		public Dictionary<string, int> runs = new Dictionary<string, int>();
		public bool Pending { get { return members.Any(m => !accepted.Contains(m)); } }
		public int Score { get { return runs.Values.Sum(); } }
		public bool In(string u) { return u == owner || members.Contains(u); }
	}

	class Challenge
	{
		public string id, type, from, to, date;
		public bool accepted;
		public Dictionary<string, List<int>> rounds = new Dictionary<string, List<int>>();
		public List<int> Of(string u) { if (!rounds.ContainsKey(u)) rounds[u] = new List<int>(); return rounds[u]; }
		public string Other(string u) { return u == from ? to : from; }
	}

	class Message
	{
		public string id, to, from, content, messagetype, gametype, team = "", challenge = "", text;
		public bool read;
	}

	static HttpListener listener;
	static readonly object gate = new object();
	static Dictionary<string, Player> players;
	static List<TeamRec> teams;
	static List<Challenge> challenges;
	static List<Message> messages;
	static int nextId;
	static Random random;
	static readonly JsonSerializerOptions json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

	public static void Main(string[] args)
	{
		Start(int.Parse(args[0]), args.Length > 1 ? args[1] : null);
		Console.WriteLine("server: listening on http://127.0.0.1:" + args[0] + "/");
		Thread.Sleep(Timeout.Infinite);
	}

	public static void Start(int port, string seedFile = null)
	{
		players = new Dictionary<string, Player>();
		teams = new List<TeamRec>();
		challenges = new List<Challenge>();
		messages = new List<Message>();
		nextId = 1;
		random = new Random(1);
		if (seedFile != null)
		{
			foreach (JsonElement e in JsonDocument.Parse(File.ReadAllText(seedFile)).RootElement.EnumerateArray())
			{
				Player p = User(e.GetProperty("fbid").GetString());
				p.fname = e.GetProperty("first_name").GetString();
				p.lname = e.GetProperty("last_name").GetString();
				p.best = e.GetProperty("best_score").GetInt32();
				p.saved = true;
			}
		}
		listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		HttpListener l = listener;
		new Thread(() => Serve(l)) { IsBackground = true }.Start();
	}

	public static void Stop()
	{
		if (listener != null)
			listener.Close();
		listener = null;
	}

	static void Serve(HttpListener l)
	{
		while (true)
		{
			HttpListenerContext ctx;
			try { ctx = l.GetContext(); }
			catch (Exception) { return; }
			Dictionary<string, string> f = Fields(ctx.Request);
			Dictionary<string, object> reply;
			string path = ctx.Request.Url.AbsolutePath;
			lock (gate)
			{
				try { reply = Handle(path, f); }
				catch (Exception ex) { reply = No("Server error: " + ex.Message); }
			}
			Console.WriteLine("server: " + ctx.Request.HttpMethod + " " + path + " " + ((bool)reply["ok"] ? "ok" : "refused: " + reply["message"]));
			byte[] body = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(reply, json));
			ctx.Response.ContentType = "application/json";
			ctx.Response.ContentLength64 = body.Length;
			ctx.Response.OutputStream.Write(body, 0, body.Length);
			ctx.Response.Close();
		}
	}

	// Query string and urlencoded body as one set of fields.
	static Dictionary<string, string> Fields(HttpListenerRequest r)
	{
		Dictionary<string, string> f = new Dictionary<string, string>();
		string body = new StreamReader(r.InputStream, Encoding.UTF8).ReadToEnd();
		foreach (string pair in (r.Url.Query.TrimStart('?') + "&" + body).Split('&'))
		{
			if (pair == "") continue;
			string[] kv = pair.Split('=', 2);
			f[WebUtility.UrlDecode(kv[0])] = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : "";
		}
		return f;
	}

	static Dictionary<string, object> Ok(params object[] kv)
	{
		Dictionary<string, object> d = new Dictionary<string, object> { { "ok", true } };
		for (int i = 0; i < kv.Length; i += 2)
			d[(string)kv[i]] = kv[i + 1];
		return d;
	}

	static Dictionary<string, object> No(string message)
	{
		return new Dictionary<string, object> { { "ok", false }, { "message", message } };
	}

	static Player User(string id)
	{
		if (!players.ContainsKey(id))
			players[id] = new Player { id = id };
		return players[id];
	}

	static string NewId() { return (nextId++).ToString(); }
	static string Now() { return DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss"); }
	static string Get(Dictionary<string, string> f, string k) { return f.ContainsKey(k) ? f[k].Trim() : ""; }

	static void Send(string to, string from, string content, string messagetype, string gametype, string team, string challenge, string text)
	{
		messages.Add(new Message { id = NewId(), to = to, from = from, content = content, messagetype = messagetype, gametype = gametype, team = team ?? "", challenge = challenge ?? "", text = text });
	}

	static string Rank(int score, IEnumerable<int> all)
	{
		return score > 0 ? (1 + all.Count(s => s > score)).ToString() : "";
	}

	static IEnumerable<Player> Ranked() { return players.Values.Where(p => p.saved && p.best > 0).OrderByDescending(p => p.best); }
	static IEnumerable<TeamRec> RankedTeams() { return teams.Where(t => t.Score > 0).OrderByDescending(t => t.Score); }
	static string TeamRank(TeamRec t) { return Rank(t.Score, teams.Select(x => x.Score)); }

	static string TeamStatus(TeamRec t, string u)
	{
		return t.Pending ? "pending" : t.runs.ContainsKey(u) ? "played" : "play";
	}

	static object UserJson(string id)
	{
		Player p = User(id);
		return new Dictionary<string, object> { { "fbid", p.id }, { "fname", p.fname }, { "lname", p.lname } };
	}

	static string ChallengeStatus(Challenge c, string u)
	{
		return !c.accepted ? "0" : c.Of(u).Count < 3 ? "1" : "2";
	}

	static Dictionary<string, object> Handle(string path, Dictionary<string, string> f)
	{
		string uid = Get(f, "id_user");
		if (uid == "")
			return No("Please log in first.");
		Player me = User(uid);
		foreach (string k in f.Keys)
			if ((k.StartsWith("fname_") || k.StartsWith("lname_")) && !User(k.Substring(6)).saved)
			{
				if (k[0] == 'f') User(k.Substring(6)).fname = f[k];
				else User(k.Substring(6)).lname = f[k];
			}
		TeamRec team = teams.FirstOrDefault(t => t.id == Get(f, "id_team"));
		Challenge ch = challenges.FirstOrDefault(c => c.id == Get(f, "id_challenge") && (c.from == uid || c.to == uid));
		int score;
		int.TryParse(Get(f, "score"), out score);
		switch (path)
		{
		case "/save_user":
			me.fname = Get(f, "fname"); me.lname = Get(f, "lname"); me.gender = Get(f, "gender"); me.email = Get(f, "email");
			me.saved = true;
			return Ok("message", "User information saved.");
		case "/get_score":
			return Ok("highest", players.Values.Select(p => p.best).DefaultIfEmpty(0).Max().ToString(),
				"mine", me.best > 0 ? me.best.ToString() : "", "rank", Rank(me.best, players.Values.Where(p => p.saved).Select(p => p.best)));
		case "/post_score":
			if (score <= 0)
				return No("Score Empty");
			if (Get(f, "type") != "team")
			{
				me.best = Math.Max(me.best, score);
				return Ok("top_score", me.best.ToString(), "can_play", true);
			}
			if (team == null || !team.In(uid))
				return No("You are not a member of this team.");
			if (team.Pending)
				return No("Your team is still waiting for its members to accept.");
			if (team.runs.ContainsKey(uid))
				return No("You have already played for this team.");
			team.runs[uid] = score;
			return Ok("top_score", team.Score.ToString(), "can_play", false);
		case "/team_score":
			if (team == null)
				return No("Team not found.");
			return Ok("highest", teams.Select(t => t.Score).DefaultIfEmpty(0).Max().ToString(), "score", team.Score.ToString(), "rank", TeamRank(team));
		case "/user_teams":
			return Ok("teams", teams.Where(t => t.owner == uid || (t.members.Contains(uid) && !t.Pending)).Select(t => new Dictionary<string, object> {
				{ "id_team", t.id }, { "name", t.name }, { "top_score", t.Score }, { "date_created", t.date }, { "status", TeamStatus(t, uid) },
				{ "rank", TeamRank(t) }, { "owner", UserJson(t.owner) }, { "members", t.members.Select(UserJson).ToList() } }).ToList());
		case "/check_team_name":
			if (Get(f, "name") == "")
				return Ok("message", "Please enter a team name.");
			if (teams.Any(t => string.Equals(t.name, Get(f, "name"), StringComparison.OrdinalIgnoreCase)))
				return Ok("message", "Team name is already taken.");
			return Ok("message", "Team name is available");
		case "/create_team":
		{
			List<string> ids = Get(f, "members").Split(',').Select(s => s.Trim()).Where(s => s != "").Distinct().ToList();
			if (Get(f, "name") == "" || teams.Any(t => string.Equals(t.name, Get(f, "name"), StringComparison.OrdinalIgnoreCase)))
				return No("Please pick a different team name.");
			if (ids.Count != 3 || ids.Contains(uid))
				return No("A team needs exactly three invited friends.");
			TeamRec t = new TeamRec { id = NewId(), name = Get(f, "name"), owner = uid, date = Now(), members = ids };
			teams.Add(t);
			foreach (string m in ids)
				Send(m, uid, "invite", "invite", "team", t.id, null, me.Name + " invited you to join the team " + t.name + ".");
			return Ok("message", "Team " + t.name + " created! Your friends have been invited.");
		}
		case "/invite_action":
			if (team == null || !team.members.Contains(uid) || team.accepted.Contains(uid) || team.declined.Contains(uid))
				return No("There is no pending invite for this team.");
			if (Get(f, "action") != "accept")
			{
				team.declined.Add(uid);
				Send(team.owner, uid, "decline", "notification", "team", team.id, null, me.Name + " declined your invite to " + team.name + ".");
				return Ok("message", "Invite declined.");
			}
			team.accepted.Add(uid);
			Send(team.owner, uid, "accept", "accept", "team", team.id, null, me.Name + " accepted your invite to " + team.name + ".");
			if (!team.Pending)
				foreach (string m in team.members.Append(team.owner))
					Send(m, team.owner, "play", "play", "team", team.id, null, "Your team " + team.name + " is complete. Play now!");
			return Ok("message", "Invite accepted.");
		case "/replace_member":
		{
			string old = Get(f, "old_member"), nu = Get(f, "new_member");
			if (team == null || team.owner != uid || !team.Pending)
				return No("Only the owner of a pending team can replace a member.");
			if (!team.members.Contains(old) || team.accepted.Contains(old))
				return No("This member has already accepted the invite.");
			if (nu == "" || team.In(nu))
				return No("This friend is already in the team.");
			team.members[team.members.IndexOf(old)] = nu;
			messages.RemoveAll(m => m.to == old && m.team == team.id);
			Send(nu, uid, "invite", "invite", "team", team.id, null, me.Name + " invited you to join the team " + team.name + ".");
			return Ok("message", User(nu).Name + " has been invited to " + team.name + ".");
		}
		case "/messages":
			return Ok("messages", messages.Where(m => m.to == uid).Reverse().Select(m => new Dictionary<string, object> {
				{ "id_message", m.id }, { "id_from", m.from }, { "type", m.content }, { "fname", User(m.from).fname }, { "lname", User(m.from).lname },
				{ "name", User(m.from).Name }, { "message", m.text }, { "id_team", m.team }, { "read", m.read }, { "id_challenge", m.challenge },
				{ "gametype", m.gametype }, { "messagetype", m.messagetype } }).ToList());
		case "/message_action":
		{
			Message m = messages.FirstOrDefault(x => x.id == Get(f, "id_message") && x.to == uid);
			if (m == null)
				return No("Message not found.");
			if (Get(f, "action") == "deleteMessage")
				messages.Remove(m);
			else
				m.read = true;
			return Ok();
		}
		case "/save_challenge":
		{
			string to = Get(f, "id_opponent");
			if (to == "" || to == uid || (Get(f, "type") == "random" && !User(to).saved))
				return No("There is no such player to challenge.");
			Challenge c2 = new Challenge { id = NewId(), type = Get(f, "type") == "random" ? "random" : "invite", from = uid, to = to, date = Now() };
			challenges.Add(c2);
			Send(to, uid, "invite", "invite", "challenge", null, c2.id, me.Name + " challenged you!");
			return Ok("id_challenge", c2.id);
		}
		case "/accept_challenge":
			if (ch == null || ch.to != uid || ch.accepted)
				return No("There is no pending challenge to accept.");
			ch.accepted = true;
			return Ok();
		case "/decline_challenge":
			if (ch == null || ch.to != uid || ch.accepted)
				return No("There is no pending challenge to decline.");
			challenges.Remove(ch);
			messages.RemoveAll(m => m.challenge == ch.id);
			return Ok();
		case "/user_challenges":
			return Ok("challenges", Text(challenges.Where(c => (c.from == uid || c.to == uid) && c.type == Get(f, "type")).Select(c => new Dictionary<string, object> {
				{ "name", User(c.Other(uid)).Name }, { "id_challenge", c.id }, { "id_user", c.Other(uid) }, { "date_created", c.date },
				{ "status", ChallengeStatus(c, uid) }, { "id_challengee", c.to }, { "opponent_score", c.Of(c.Other(uid)).Sum() } })));
		case "/challenge_scores":
			if (ch == null)
				return No("This challenge no longer exists.");
			return Ok("mine", Text(ch.Of(uid)), "theirs", Text(ch.Of(ch.Other(uid))));
		case "/challenged_friends":
			return Ok("ids", Text(challenges.Where(c => c.from == uid).Select(c => c.to).Distinct()));
		case "/random_player":
		{
			List<Player> others = players.Values.Where(p => p.saved && p.id != uid).ToList();
			if (others.Count == 0)
				return No("There are no players to challenge at this time.");
			Player p = others[random.Next(others.Count)];
			return Ok("name", p.Name, "id_opponent", p.id, "top_score", p.best.ToString());
		}
		case "/can_play":
			if (Get(f, "gametype") == "team")
			{
				if (team == null || !team.In(uid))
					return Ok("can_play", false, "opponent_score", 0, "message", "You are not a member of this team.");
				if (team.Pending)
					return Ok("can_play", false, "opponent_score", 0, "message", "Your team is still waiting for its members to accept.");
				bool free = !team.runs.ContainsKey(uid);
				return Ok("can_play", free, "opponent_score", 0, "message", free ? "" : "You have already played for this team.");
			}
			if (ch == null)
				return Ok("can_play", false, "opponent_score", 0, "message", "This challenge no longer exists.");
			if (!ch.accepted)
				return Ok("can_play", false, "opponent_score", 0, "message", "The challenge has not been accepted yet.");
			return Ok("can_play", ch.Of(uid).Count < 3, "opponent_score", ch.Of(ch.Other(uid)).Sum(),
				"message", ch.Of(uid).Count < 3 ? "" : "You have played all three rounds of this challenge.");
		case "/save_challenge_score":
			if (ch == null || !ch.accepted)
				return No("This challenge cannot be played.");
			if (ch.Of(uid).Count >= 3)
				return No("You have played all three rounds of this challenge.");
			ch.Of(uid).Add(score);
			return Ok("message", "Round " + ch.Of(uid).Count + " saved.", "can_play", ch.Of(uid).Count < 3);
		case "/save_user_bonus":
			if (me.webClaimed)
				return No("You have already claimed the website bonus.");
			me.webClaimed = true;
			me.webBonus = 5;
			return Ok("seconds", me.webBonus);
		case "/user_bonus":
			return Ok("seconds", me.webBonus);
		case "/remove_user_bonus":
			me.webBonus = 0;
			return Ok("seconds", 0);
		case "/save_qr_code":
		{
			string code = Get(f, "code");
			if (code == "")
				return No("This code is not valid.");
			if (!me.codes.Add(code))
				return No("You have already used this code.");
			me.qrBonus += 5;
			return Ok("seconds", 5, "message", "5 bonus seconds have been added!");
		}
		case "/qr_bonus":
			return Ok("seconds", me.qrBonus);
		case "/remove_qr_bonus":
			me.qrBonus = 0;
			return Ok("seconds", 0);
		case "/solo_board":
			return Ok("rows", Text(Ranked().Select(p => Row(Rank(p.best, Ranked().Select(x => x.best)), p.Name, p.best))),
				"rank", me.saved ? Rank(me.best, Ranked().Select(x => x.best)) : "");
		case "/team_board":
			return Ok("rows", Text(RankedTeams().Select(t => Row(TeamRank(t), t.name, t.Score))),
				"rank", teams.Where(t => t.In(uid) && t.Score > 0).Select(t => int.Parse(TeamRank(t))).OrderBy(r => r).Select(r => r.ToString()).FirstOrDefault() ?? "");
		}
		return No("Unknown request " + path);
	}

	// Lists the client hands on as JSON text travel as a string field.
	static string Text<T>(IEnumerable<T> list)
	{
		return JsonSerializer.Serialize(list.ToList(), json);
	}

	static object Row(string rank, string name, int score)
	{
		return new Dictionary<string, object> { { "rank", rank }, { "name", name }, { "score", score.ToString() } };
	}
}
