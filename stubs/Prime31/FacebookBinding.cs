// Stands in for the Facebook plug-in, a sign-in service: login, session state, Graph requests and the
// app-request dialog, answered one frame later from a data file of the signed-in user and their friends.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Prime31
{
	/// <summary>
	/// Unlike Prime31's plug-in, nothing here reaches Facebook. Login opens no dialog and cannot be
	/// cancelled. Graph calls answer only GET me, GET me/friends and POST me/feed, and anything
	/// else fails as unsupported. showDialog supports only apprequests and completes without
	/// showing anything.
	/// </summary>
	public static class FacebookBinding
	{
		// The account data (the user's fields plus "friends"); the host may point it elsewhere.
		public static string dataFile = Path.Combine(AppContext.BaseDirectory, "facebook", "facebook-user.json");

		public static bool isSessionValid()
		{
			FacebookManager manager = FacebookManager.Find(false);
			return manager != null && manager.sessionValid;
		}

		public static void login()
		{
			FacebookManager manager = FacebookManager.Find(true);
			manager.Later(delegate
			{
				if (Application.internetReachability == NetworkReachability.NotReachable)
				{
					FacebookManager.LoginFailed(new P31Error("The Internet connection appears to be offline."));
					return;
				}
				Dictionary<string, object> me = Data();
				manager.sessionValid = true;
				Host.Print("facebook: signed in as " + me["name"] + " (" + me["id"] + ")");
				FacebookManager.SessionOpened();
			});
		}

		// completionHandler gets (error, result); result is the decoded Graph answer.
		public static void graphRequest(string path, HTTPMethod method, Dictionary<string, string> parameters, Action<string, object> completionHandler)
		{
			Request(manager => Answer(manager, method, path, parameters), completionHandler);
		}

		// The result is the list of the requests' answers, in order.
		public static void graphRequestBatch(IEnumerable<BatchRequestObject> requests, Action<string, object> completionHandler)
		{
			Request(delegate (FacebookManager manager)
			{
				List<object> answers = requests.Select(r => Answer(manager, r.method, r.relative_url, null)).ToList();
				return answers.Contains(null) ? null : answers;
			}, completionHandler);
		}

		// "apprequests" with options title, message, data and to (comma-separated ids).
		public static void showDialog(string dialogType, Dictionary<string, string> options)
		{
			FacebookManager manager = FacebookManager.Find(true);
			manager.Later(delegate
			{
				string to;
				options.TryGetValue("to", out to);
				string[] ids = (to ?? string.Empty).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
				string error = Failure(manager) ?? (dialogType != "apprequests" ? "Unsupported dialog " + dialogType : ids.Length == 0 ? "The request has no recipients." : null);
				if (error != null)
				{
					FacebookManager.DialogFailed(new P31Error(error));
					return;
				}
				int request = ++manager.requestCount;
				string url = "fbconnect://success?request=" + request;
				for (int i = 0; i < ids.Length; i++)
					url += "&to%5B" + i + "%5D=" + Uri.EscapeDataString(ids[i]);
				Host.Print("facebook: app request " + request + " to " + string.Join(",", ids) + ": " + options["message"]);
				FacebookManager.DialogCompleted(url);
			});
		}

		static void Request(Func<FacebookManager, object> answer, Action<string, object> completionHandler)
		{
			FacebookManager manager = FacebookManager.Find(true);
			manager.Later(delegate
			{
				string error = Failure(manager);
				object result = error == null ? answer(manager) : null;
				completionHandler(error ?? (result == null ? "Unsupported Graph request" : null), result);
			});
		}

		static string Failure(FacebookManager manager)
		{
			if (Application.internetReachability == NetworkReachability.NotReachable)
				return "The Internet connection appears to be offline.";
			return manager.sessionValid ? null : "The session is not open.";
		}

		static Dictionary<string, object> Data()
		{
			return (Dictionary<string, object>)Json.decode(File.ReadAllText(dataFile));
		}

		static object Answer(FacebookManager manager, HTTPMethod method, string path, Dictionary<string, string> parameters)
		{
			Dictionary<string, object> data = Data();
			if (method == HTTPMethod.GET && path == "me")
				return data.Where(f => f.Key != "friends").ToDictionary(f => f.Key, f => f.Value);
			if (method == HTTPMethod.GET && path == "me/friends")
				return new Dictionary<string, object> { { "data", data["friends"] } };
			if (method == HTTPMethod.POST && path == "me/feed")
			{
				Host.Print("facebook: feed post by " + data["id"] + ": " + string.Join("; ", parameters.Select(p => p.Key + "=" + p.Value)));
				// The real Graph API publishes the post and returns its id; here the post is only
				// printed, and the id is the user's id plus a counter.
				return new Dictionary<string, object> { { "id", data["id"] + "_" + ++manager.requestCount } };
			}
			return null;
		}
	}
}
