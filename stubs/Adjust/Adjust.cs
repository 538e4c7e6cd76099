// Stand-in for the Adjust tracking SDK: the component and the static calls the scripts make. It
// prints what it tracks and sends nothing.
using UnityEngine;

namespace com.adjust.sdk
{
	public static class AdjustUtil
	{
		public enum AdjustEnvironment { Sandbox, Production }
		public enum LogLevel { Verbose, Debug, Info, Warn, Error, Assert }
	}

	public class Adjust : MonoBehaviour
	{
		public string appToken = "{Your App Token}";
		public bool startManually;
		public bool eventBuffering;
		public AdjustUtil.AdjustEnvironment environment = AdjustUtil.AdjustEnvironment.Sandbox;
		public AdjustUtil.LogLevel logLevel = AdjustUtil.LogLevel.Info;

		static bool launched;

		void Awake()
		{
			if (!startManually)
				appDidLaunch(appToken, environment, logLevel, eventBuffering);
		}

		public static void appDidLaunch(string appToken, AdjustUtil.AdjustEnvironment environment, AdjustUtil.LogLevel logLevel, bool eventBuffering)
		{
			launched = true;
			Host.Print("adjust: launched " + appToken + " (" + environment + ", " + logLevel + ")");
		}

		public static void trackEvent(string eventToken)
		{
			if (launched)
				Host.Print("adjust: event " + eventToken);
		}
	}
}
