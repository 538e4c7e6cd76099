/*
 * Client of the game's web server. Every request is a form posted by the Request coroutine, and
 * its JSON reply is decoded into a dictionary whose "ok" entry decides the callback's success
 * flag. A transport error or a body that is not a JSON object is replaced by an {ok: false,
 * message} reply, so callbacks always receive a dictionary. The class also holds state: the
 * message list and its unread count, reloaded at login and every 30 s by Update, and the teams
 * list, refilled by GetUserTeams. The bonus calls write their results straight into Game.Manager.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Prime31;

/// <summary>
/// The game's client of its web server, kept across scenes. Each call posts one form for the
/// logged-in user and hands its callback what the reply holds; a failed request takes the
/// caller's failure branch (calls without one get no callback).
/// </summary>
public class WebServices : MonoBehaviour
{
	/// <summary>
	/// Set by Awake; if a second WebServices object wakes, it replaces this one.
	/// </summary>
	public static WebServices Instance;
	
	/// <summary>
	/// Request trims trailing slashes and then adds one, so "host/" and "host" both lead to
	/// "host/path".
	/// </summary>
	public string serverURL = "http://127.0.0.1:8080/";
	
	/// <summary>
	/// Raised only by GetUserTeams: (true, text) when the request starts and (false, "") when its
	/// reply arrives.
	/// </summary>
	public static event Action<bool, string> OnLoading;
	public event Action OnUpdateMessage;
	
	public List<WebServicesMessages> messages = new List<WebServicesMessages>();
	/// <summary>
	/// Counts messages whose "read" entry is false or missing, because GetBool gives false for
	/// both.
	/// </summary>
	public int messageCount;
	public List<WebServicesTeams> teams = new List<WebServicesTeams>();
	public bool loadingTeam;
	
	/// <summary>
	/// Seconds of scaled time since the last message reload; reset to 0 at login and at each
	/// reload.
	/// </summary>
	float messageTimer;
	
	void Awake()
	{
		Instance = this;
		DontDestroyOnLoad(gameObject);
		// This is a static event, so OnDestroy must remove the handler again.
		FacebookSocial.OnLoggedIn += OnLoggedIn;
	}
	
	void OnDestroy()
	{
		FacebookSocial.OnLoggedIn -= OnLoggedIn;
	}
	
	void OnLoggedIn(User user)
	{
		messageTimer = 0;
		GetMessages();
	}
	
	/// <summary>
	/// Reloads the messages every 30 s of scaled time while logged in.
	/// </summary>
	void Update()
	{
		// Me stays empty until the login batch fills currentUser, so there is no reload before
		// then, even with a valid session.
		if(!FacebookSocial.isSessionValid || string.IsNullOrEmpty(Me))
			return;
		
		messageTimer += Time.deltaTime;
		// Time.deltaTime is scaled, so a time scale of 0 stops the count. Any time beyond 30 is
		// dropped: 30.02 resets to 0, not to 0.02.
		if(messageTimer >= 30)
		{
			messageTimer = 0;
			GetMessages();
		}
	}
	
	#region Requests
	/// <summary>
	/// Read anew on each call, so forms follow the user stored by the latest login.
	/// </summary>
	static string Me { get { return FacebookSocial.Manager.currentUser.fbid; } }
	
	static WWWForm Form(params string[] fields)
	{
		return FormFor(Me, fields);
	}
	
	/// <summary>
	/// The fields are name/value pairs, so their count must be even. For example, FormFor("42",
	/// "name", "Reds") posts id_user=42 and name=Reds. A null id or value is posted as "".
	/// </summary>
	static WWWForm FormFor(string user, params string[] fields)
	{
		WWWForm form = new WWWForm();
		form.AddField("id_user", user ?? string.Empty);
		for(int i = 0; i < fields.Length; i += 2)
			form.AddField(fields[i], fields[i + 1] ?? string.Empty);
		return form;
	}
	
	/// <summary>
	/// Sends the names of friends the server may not know yet, so rows can show them.
	/// </summary>
	static WWWForm WithFriends(WWWForm form, params string[] ids)
	{
		// Only ids found in userFriends add fname_<id> and lname_<id> fields. The user's own id or
		// a random player adds nothing.
		foreach(User u in FacebookSocial.Manager.userFriends)
		{
			if(Array.IndexOf(ids, u.fbid) >= 0)
			{
				form.AddField("fname_" + u.fbid, u.fb_firstName ?? string.Empty);
				form.AddField("lname_" + u.fbid, u.fb_lastName ?? string.Empty);
			}
		}
		return form;
	}
	
	void Send(string path, WWWForm form, Action<bool, Dictionary<string, object>> done)
	{
		StartCoroutine(Request(path, form, done));
	}
	
	IEnumerator Request(string path, WWWForm form, Action<bool, Dictionary<string, object>> done)
	{
		WWW www = new WWW(serverURL.TrimEnd('/') + "/" + path, form);
		yield return www;
		
		Dictionary<string, object> reply = null;
		// A null error means the transport succeeded. A body that decodes to something other than
		// an object becomes null through "as" and falls into the fallback below.
		if(www.error == null)
			reply = Json.decode(www.text) as Dictionary<string, object>;
		else
			Debug.Log("server " + path + ": " + www.error);
		
		if(reply == null)
			reply = new Dictionary<string, object> { { "ok", false }, { "message", "Unable to reach the server. Please try again later." } };
		
		// done may be null (ActionOnMessage and InviteAction pass null); the request is still
		// sent.
		if(done != null)
			done(Convert.ToBoolean(reply["ok"]), reply);
	}
	
	/// <summary>
	/// These getters turn a missing or null entry into "", 0 or false, so an omitted field gives a
	/// default value.
	/// </summary>
	static string GetString(Dictionary<string, object> d, string key)
	{
		return d.ContainsKey(key) && d[key] != null ? d[key].ToString() : string.Empty;
	}
	
	static int GetInt(Dictionary<string, object> d, string key)
	{
		return d.ContainsKey(key) && d[key] != null ? Convert.ToInt32(d[key]) : 0;
	}
	
	static bool GetBool(Dictionary<string, object> d, string key)
	{
		return d.ContainsKey(key) && d[key] != null && Convert.ToBoolean(d[key]);
	}
	
	static User ToUser(object o)
	{
		Dictionary<string, object> d = (Dictionary<string, object>)o;
		User u = new User();
		u.fbid = GetString(d, "fbid");
		u.fb_firstName = GetString(d, "fname");
		u.fb_lastName = GetString(d, "lname");
		// Trimmed so that a missing last name gives "Ann" rather than "Ann ".
		u.fb_Name = (u.fb_firstName + " " + u.fb_lastName).Trim();
		u.picUrl = "http://graph.facebook.com/" + u.fbid + "/picture";
		return u;
	}
	#endregion
	
	#region User and score
	public void SaveUserInformation(Dictionary<string, string> data, Action<bool, string> callback)
	{
		// Posts only the pairs in data; no id_user is added here.
		WWWForm form = new WWWForm();
		foreach(KeyValuePair<string, string> pair in data)
			form.AddField(pair.Key, pair.Value ?? string.Empty);
		Send("save_user", form, (ok, r) => callback(ok, GetString(r, "message")));
	}
	
	/// <summary>
	/// (global highest, my best or "", my rank or "").
	/// </summary>
	public void GetScore(Action<string, string, string> callback)
	{
		Send("get_score", Form(), (ok, r) =>
		{
			// Only a successful reply reaches the callback; on failure the caller hears nothing.
			if(ok)
				callback(GetString(r, "highest"), GetString(r, "mine"), GetString(r, "rank"));
		});
	}
	
	/// <summary>
	/// (ok, best or team score, can play again); on failure the text is the server's, e.g. "Score Empty".
	/// </summary>
	public void PostScore(int score, string type, string teamID, Action<bool, string, bool> callback)
	{
		Send("post_score", Form("score", score.ToString(), "type", type, "id_team", teamID), (ok, r) =>
		{
			if(callback != null)
				callback(ok, ok ? GetString(r, "top_score") : GetString(r, "message"), GetBool(r, "can_play"));
		});
	}
	
	public void GetSoloLeaderboard(Action<bool, string, string> callback)
	{
		Send("solo_board", Form(), (ok, r) => callback(ok, GetString(r, "rows"), GetString(r, "rank")));
	}
	
	public void GetTeamLeaderboard(Action<bool, string, string> callback)
	{
		Send("team_board", Form(), (ok, r) => callback(ok, GetString(r, "rows"), GetString(r, "rank")));
	}
	#endregion
	
	#region Messages
	void GetMessages()
	{
		Send("messages", Form(), (ok, r) =>
		{
			if(!ok)
				return;
			
			// The list and count are rebuilt from scratch only on success; a failed reload keeps
			// the old ones.
			messages.Clear();
			messageCount = 0;
			foreach(object o in (List<object>)r["messages"])
			{
				Dictionary<string, object> m = (Dictionary<string, object>)o;
				bool read = GetBool(m, "read");
				messages.Add(new WebServicesMessages(GetString(m, "id_message"), GetString(m, "id_from"), GetString(m, "type"), GetString(m, "fname"), GetString(m, "lname"), GetString(m, "name"),
					GetString(m, "message"), GetString(m, "id_team"), read, GetString(m, "id_challenge"), GetString(m, "gametype"), GetString(m, "messagetype")));
				if(!read)
					messageCount++;
			}
			if(OnUpdateMessage != null)
				OnUpdateMessage();
		});
	}
	
	public void ActionOnMessage(string messageID, MessageAction action)
	{
		// Nothing local changes here; the next message reload shows the result.
		Send("message_action", Form("id_message", messageID, "action", action.ToString()), null);
	}
	#endregion
	
	#region Teams
	/// <summary>
	/// Refills teams; loadingTeam is true until the reply arrives.
	/// </summary>
	public void GetUserTeams(string fbid, Action<bool> callback = null)
	{
		// Set before sending and cleared in the reply handler whether or not the request
		// succeeded.
		loadingTeam = true;
		if(OnLoading != null)
			OnLoading(true, "Loading teams...");
		
		// Posts the given fbid as id_user, which need not be the logged-in user.
		Send("user_teams", FormFor(fbid), (ok, r) =>
		{
			if(ok)
			{
				teams.Clear();
				foreach(object o in (List<object>)r["teams"])
				{
					Dictionary<string, object> t = (Dictionary<string, object>)o;
					WebServicesTeams team = new WebServicesTeams(GetString(t, "id_team"), GetString(t, "name"), GetInt(t, "top_score"), GetString(t, "date_created"),
						(TeamStatus)Enum.Parse(typeof(TeamStatus), GetString(t, "status")));
					team.rank = GetString(t, "rank");
					team.owner = ToUser(t["owner"]);
					foreach(object m in (List<object>)t["members"])
						team.members.Add(ToUser(m));
					teams.Add(team);
				}
			}
			loadingTeam = false;
			if(OnLoading != null)
				OnLoading(false, string.Empty);
			if(callback != null)
				callback(ok);
		});
	}
	
	public void CheckTeamNameAvailable(string name, Action<bool, string> callback)
	{
		Send("check_team_name", Form("name", name), (ok, r) => callback(ok, GetString(r, "message")));
	}
	
	public void CreateTeam(string[] ids, string name, Action<bool, string> callback)
	{
		// The ids are joined with commas, so {"1", "2"} is posted as "1,2", and the names of any
		// friends among them are attached.
		Send("create_team", WithFriends(Form("name", name, "members", string.Join(",", ids)), ids), (ok, r) => callback(ok, GetString(r, "message")));
	}
	
	public void InviteAction(string teamID, InviteAction action)
	{
		// Only updateJoin is sent as "accept"; every other value is sent as "decline".
		Send("invite_action", Form("id_team", teamID, "action", action == global::InviteAction.updateJoin ? "accept" : "decline"), null);
	}
	
	/// <summary>
	/// The server sends the new member an invite; a member who already accepted is refused.
	/// </summary>
	public void ReplaceTeamMember(string teamID, string oldMemberID, string newMemberID, Action<bool, string> callback)
	{
		// Only the new member's name is attached, because the old member is already known to the
		// server.
		Send("replace_member", WithFriends(Form("id_team", teamID, "old_member", oldMemberID, "new_member", newMemberID), newMemberID),
			(ok, r) => callback(ok, GetString(r, "message")));
	}
	
	/// <summary>
	/// (ok, highest team score, this team's score, its rank). Started as a coroutine by the caller.
	/// </summary>
	public IEnumerator _GetTeamScore(string teamID, Action<bool, string, string, string> callback)
	{
		// Returns Request's enumerator without starting it: the form, including Me, is built now,
		// but nothing is sent until the caller runs StartCoroutine.
		return Request("team_score", Form("id_team", teamID), (ok, r) => callback(ok, GetString(r, "highest"), GetString(r, "score"), GetString(r, "rank")));
	}
	
	/// <summary>
	/// (can play, opponent's total, reason when not).
	/// </summary>
	public void CanUserPlay(GameType type, string teamID, string challengeID, Action<bool, int, string> callback)
	{
		Send("can_play", Form("gametype", type.ToString(), "id_team", teamID, "id_challenge", challengeID), (ok, r) =>
			callback(ok && GetBool(r, "can_play"), GetInt(r, "opponent_score"), GetString(r, "message")));
	}
	#endregion
	
	#region Challenges
	public void SaveChallenge(string opponentID, ChallengeType type, Action<bool> callback)
	{
		Send("save_challenge", WithFriends(Form("id_opponent", opponentID, "type", type.ToString()), opponentID), (ok, r) => callback(ok));
	}
	
	public void AcceptChallenge(string challengeID, Action<bool> callback)
	{
		Send("accept_challenge", Form("id_challenge", challengeID), (ok, r) => callback(ok));
	}
	
	public void DeclineChallenge(string challengeID, Action<bool> callback)
	{
		Send("decline_challenge", Form("id_challenge", challengeID), (ok, r) => callback(ok));
	}
	
	/// <summary>
	/// JSON array text of the user's challenges of that type, or the error text.
	/// </summary>
	public void GetUserChallenges(ChallengeType type, Action<string> onReceived, Action<string> onFailed)
	{
		Send("user_challenges", Form("type", type.ToString()), (ok, r) =>
		{
			if(ok)
				onReceived(GetString(r, "challenges"));
			else
				onFailed(GetString(r, "message"));
		});
	}
	
	/// <summary>
	/// (JSON array of my round scores, JSON array of the opponent's).
	/// </summary>
	public void GetChallengeScores(string challengeID, Action<string, string> callback)
	{
		Send("challenge_scores", Form("id_challenge", challengeID), (ok, r) =>
		{
			if(ok)
				callback(GetString(r, "mine"), GetString(r, "theirs"));
		});
	}
	
	public void GetChallengedFriends(Action<bool, string> callback)
	{
		Send("challenged_friends", Form(), (ok, r) => callback(ok, GetString(r, "ids")));
	}
	
	public void GetRandomPlayer(Action<bool, string, string, string> callback)
	{
		Send("random_player", Form(), (ok, r) => callback(ok, GetString(r, "name"), GetString(r, "id_opponent"), GetString(r, "top_score")));
	}
	
	/// <summary>
	/// Saves one round; (ok, text, whether a round is left).
	/// </summary>
	public void SaveChallengeScore(string challengeID, int score, int taps, int ten, int six, int three, int okTaps, int good, int perfect, Action<bool, string, bool> callback)
	{
		// The okTaps count is posted under the form name "ok", which is separate from the reply's
		// "ok".
		Send("save_challenge_score", Form("id_challenge", challengeID, "score", score.ToString(), "taps", taps.ToString(), "ten", ten.ToString(),
			"six", six.ToString(), "three", three.ToString(), "ok", okTaps.ToString(), "good", good.ToString(), "perfect", perfect.ToString()),
			(ok, r) => callback(ok, GetString(r, "message"), GetBool(r, "can_play")));
	}
	#endregion
	
	#region Bonus seconds
	public void GetQRCodeBonusSeconds(Action<bool> callback)
	{
		Send("qr_bonus", Form(), (ok, r) =>
		{
			if(ok)
				Game.Manager.teamBonusSeconds = GetInt(r, "seconds");
			callback(ok);
		});
	}
	
	public void GetUserBonusSeconds(Action<bool> callback)
	{
		Send("user_bonus", Form(), (ok, r) =>
		{
			if(ok)
				Game.Manager.bonusSeconds = GetInt(r, "seconds");
			callback(ok);
		});
	}
	
	public void RemoveTeamBonus(Action<bool> callback)
	{
		// The callback may be null in both remove calls.
		Send("remove_qr_bonus", Form(), (ok, r) => { if(callback != null) callback(ok); });
	}
	
	public void RemoveUserBonus(Action<bool> callback)
	{
		Send("remove_user_bonus", Form(), (ok, r) => { if(callback != null) callback(ok); });
	}
	
	/// <summary>
	/// Claims the website bonus; false when it was already claimed.
	/// </summary>
	public void SaveUserBonus(Action<bool> callback)
	{
		Send("save_user_bonus", Form(), (ok, r) => callback(ok));
	}
	
	/// <summary>
	/// (ok, text to show): the seconds added, or the server's refusal.
	/// </summary>
	public void SaveQRCode(string code, Action<bool, string> callback)
	{
		// The server's message reaches the caller on both success and failure.
		Send("save_qr_code", Form("code", code), (ok, r) => callback(ok, GetString(r, "message")));
	}
	#endregion
}
