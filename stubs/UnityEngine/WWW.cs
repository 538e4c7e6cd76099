// Stand-in for the Unity engine's WWW and WWWForm: a real HTTP request through HttpClient. The frame
// loop waits for the requests in flight, so a request started in one frame is done in the next.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty)); }
		public void AddField(string fieldName, int value) { AddField(fieldName, value.ToString()); }
	}

	public sealed class WWW
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
		// Hosts whose name did not resolve fail again at once, as a resolver's negative cache does.
		static readonly Dictionary<string, string> unresolved = new Dictionary<string, string>();
		readonly Task task;
		string contentType;

		public string url { get; private set; }
		public string error { get; private set; }
		byte[] bytes;

		public WWW(string url) : this(url, null) { }

		public WWW(string url, WWWForm form)
		{
			this.url = url;
			// Fails at once with a fixed error when reachability is set to NotReachable; Unity's
			// WWW does not check internetReachability.
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				error = "No network connection";
				task = Task.CompletedTask;
				return;
			}
			lock (unresolved)
				if (unresolved.TryGetValue(new Uri(url).Host, out string failure))
				{
					error = failure;
					task = Task.CompletedTask;
					return;
				}
			task = Send(form);
			Host.requests.Add(this);
		}

		async Task Send(WWWForm form)
		{
			try
			{
				using (HttpResponseMessage response = form == null
					? await client.GetAsync(url)
					: await client.PostAsync(url, new FormUrlEncodedContent(form.fields)))
				{
					bytes = await response.Content.ReadAsByteArrayAsync();
					contentType = response.Content.Headers.ContentType?.MediaType;
					if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				error = e.InnerException?.Message ?? e.Message;
				if (e.InnerException is SocketException s && s.SocketErrorCode == SocketError.HostNotFound)
					lock (unresolved)
						unresolved[new Uri(url).Host] = error;
			}
		}

		internal void Wait() { task.Wait(TimeSpan.FromSeconds(20)); }

		public bool isDone { get { return task.IsCompleted; } }
		public string text { get { return bytes == null ? string.Empty : Encoding.UTF8.GetString(bytes); } }

		public Texture2D texture
		{
			// Any image response gives a blank 2-by-2 texture, where Unity decodes the downloaded
			// bytes.
			get { return error == null && contentType != null && contentType.StartsWith("image/") ? new Texture2D(2, 2) : null; }
		}

		public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
		public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s.Replace('+', ' ')); }
	}
}
