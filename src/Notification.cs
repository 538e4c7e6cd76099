/*
 * Holds alert texts with date strings. Each time the app pauses, it schedules one local
 * notification per entry, parsing dates with the invariant culture.
 */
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
		public NotificationDate[] notifications;

		void Start ()
		{
				
		}
	
		void SetNotifications ()
		{
				
				foreach (NotificationDate n in notifications)
						LocalNotifications.Schedule(n.alertBody, DateTime.Parse(n.date, System.Globalization.CultureInfo.InvariantCulture));
		}
	void OnApplicationPause (bool pausestatus)
	{
			if (pausestatus)
					SetNotifications();
	}
		void Update ()
		{
		
		}
}
