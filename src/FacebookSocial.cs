/*
 * Signs the user in through the Facebook plug-in, then reads their profile and friend list in a
 * single graph batch. FBLogin subscribes both login handlers. Whichever handler fires removes
 * both, so only one outcome is ever handled per login. A good batch replaces currentUser and
 * userFriends, clears IsLoadingFriends and raises OnLoggedIn. Any failure clears the flag and
 * calls Game.Manager.OnLoadingData. SingleRequest and PostStatus are separate one-shot calls to
 * the plug-in.
 */
using System;
using System.Collections.Generic;
using Prime31;
using UnityEngine;

/// <summary>
/// The game's side of Facebook, kept across scenes: logs in through the plug-in, reads the user and
/// their friends in one batch, and sends app requests and feed posts.
/// </summary>
public class FacebookSocial : MonoBehaviour
{
	public static event Action<User> OnLoggedIn;

	private static FacebookSocial instance;

	/// <summary>
	/// Falls back to searching the scene when Awake has not yet stored the instance, and gives null
	/// if no FacebookSocial exists.
	/// </summary>
	public static FacebookSocial Manager
	{
		get
		{
			if (instance == null)
				instance = (FacebookSocial) FindObjectOfType(typeof(FacebookSocial));
			return instance;
		}
	}

	public static bool isSessionValid
	{
		get { return FacebookBinding.isSessionValid(); }
	}

	public User currentUser = new User();
	public List<User> userFriends = new List<User>();
	/// <summary>
	/// True from FBLogin until the friend batch is read or a failure is handled.
	/// </summary>
	public bool IsLoadingFriends = false;
	public Texture2D defaultProfilePic;

	void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public void FBLogin()
	{
		IsLoadingFriends = true;
		// Removing before adding keeps exactly one subscription per event, even when FBLogin is
		// called again before an answer arrives.
		FacebookManager.sessionOpenedEvent -= OnSessionOpened;
		FacebookManager.loginFailedEvent -= OnLoginFailed;
		FacebookManager.sessionOpenedEvent += OnSessionOpened;
		FacebookManager.loginFailedEvent += OnLoginFailed;
		FacebookBinding.login();
	}

	void OnSessionOpened()
	{
		FacebookManager.sessionOpenedEvent -= OnSessionOpened;
		FacebookManager.loginFailedEvent -= OnLoginFailed;

		// The batch answers come back in request order, which OnUserAndFriends relies on:
		// answers[0] is "me" and answers[1] is the friends page.
		BatchRequestObject[] batch = new BatchRequestObject[] { new BatchRequestObject(HTTPMethod.GET, "me"), new BatchRequestObject(HTTPMethod.GET, "me/friends") };
		FacebookBinding.graphRequestBatch(batch, OnUserAndFriends);
	}

	void OnLoginFailed(P31Error error)
	{
		FacebookManager.sessionOpenedEvent -= OnSessionOpened;
		FacebookManager.loginFailedEvent -= OnLoginFailed;
		Failed(error.ToString());
	}

	void OnUserAndFriends(string error, object result)
	{
		if (error != null)
		{
			Failed(error);
			return;
		}

		List<object> answers = (List<object>) result;
		currentUser = ToUser(answers[0]);
		userFriends.Clear();
		// Only the "data" array of the returned friends page is read, and the previous list is
		// cleared before refilling.
		foreach (object friend in (List<object>) ((Dictionary<string, object>) answers[1])["data"])
			userFriends.Add(ToUser(friend));
		IsLoadingFriends = false;

		if (OnLoggedIn != null)
			OnLoggedIn(currentUser);
	}

	// The overlay shown by Game.AgreeToTerms is closed, as the login will not reach the menu.
	void Failed(string error)
	{
		IsLoadingFriends = false;
		Debug.Log(error);
		Game.Manager.OnLoadingData(false, string.Empty);
	}

	User ToUser(object answer)
	{
		Dictionary<string, object> fields = (Dictionary<string, object>) answer;
		User user = new User();
		// The id is converted with ToString, while the other fields are cast as strings. The
		// picture URL is built from the id rather than read from the answer.
		user.fbid = fields["id"].ToString();
		user.fb_firstName = (string) fields["first_name"];
		user.fb_lastName = (string) fields["last_name"];
		user.fb_Name = (string) fields["name"];
		user.fb_gender = (string) fields["gender"];
		user.fb_email = (string) fields["email"];
		user.picUrl = "http://graph.facebook.com/" + user.fbid + "/picture";
		return user;
	}

	/// <summary>
	/// The app-request dialog to the comma-separated ids in to; its answer arrives through
	/// FacebookManager.dialogCompletedWithUrlEvent or dialogFailedEvent.
	/// </summary>
	public void SingleRequest(string title, string message, string data, string to)
	{
		Dictionary<string, string> options = new Dictionary<string, string>();
		options.Add("title", title);
		options.Add("message", message);
		options.Add("data", data);
		options.Add("to", to);
		FacebookBinding.showDialog("apprequests", options);
	}

	public void PostStatus(string link, string picture, string name, string caption, string description, string actionLink)
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters.Add("link", link);
		parameters.Add("picture", picture);
		parameters.Add("name", name);
		parameters.Add("caption", caption);
		parameters.Add("description", description);
		// The actions field is JSON text holding one "Play" action whose link is actionLink.
		parameters.Add("actions", "[{\"name\":\"Play\",\"link\":\"" + actionLink + "\"}]");
		// The caller gets no result back; an error is only logged.
		FacebookBinding.graphRequest("me/feed", HTTPMethod.POST, parameters, delegate (string error, object result)
		{
			if (error != null)
				Debug.Log(error);
		});
	}
}
