// Stands in for the phone's local-notification service: scheduling an alert prints it.
using System;
using System.Globalization;
using UnityEngine;

public static class LocalNotifications
{
	public static void Schedule(string alertBody, DateTime date)
	{
		Host.Print("notification scheduled " + date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + ": " + alertBody);
	}
}
