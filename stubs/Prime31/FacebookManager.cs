// Stands in for the Facebook plug-in's manager: the kept object that delivers the sign-in service's
// answers one frame later and raises them as events. It also holds the session.
using System;
using System.Collections;
using UnityEngine;

namespace Prime31
{
	public class FacebookManager : MonoBehaviour
	{
		public static event Action sessionOpenedEvent;
		public static event Action<P31Error> loginFailedEvent;
		public static event Action<string> dialogCompletedWithUrlEvent;
		public static event Action<P31Error> dialogFailedEvent;

		internal bool sessionValid;
		internal int requestCount;

		internal static FacebookManager Find(bool create)
		{
			FacebookManager manager = FindObjectOfType<FacebookManager>();
			if (manager == null && create)
			{
				GameObject go = new GameObject("FacebookManager");
				DontDestroyOnLoad(go);
				manager = go.AddComponent<FacebookManager>();
			}
			return manager;
		}

		internal void Later(Action answer)
		{
			StartCoroutine(NextFrame(answer));
		}

		IEnumerator NextFrame(Action answer)
		{
			yield return null;
			answer();
		}

		internal static void SessionOpened() { sessionOpenedEvent?.Invoke(); }
		internal static void LoginFailed(P31Error error) { loginFailedEvent?.Invoke(error); }
		internal static void DialogCompleted(string url) { dialogCompletedWithUrlEvent?.Invoke(url); }
		internal static void DialogFailed(P31Error error) { dialogFailedEvent?.Invoke(error); }
	}
}
