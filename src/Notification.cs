using System;
using UnityEngine;

[Serializable]
public class NotificationDate
{
		public string alertBody;
		public string date;
}
public class Notification : MonoBehaviour
{
		void Start ()
		{
				
		}
	
		void SetNotifications ()
		{
				
		}
	/// <summary>
	/// Runs SetNotifications only when the app goes into pause, not when it resumes.
	/// </summary>
	void OnApplicationPause (bool pausestatus)
	{
			if (pausestatus)
					SetNotifications();
	}
		void Update ()
		{
		
		}
}
