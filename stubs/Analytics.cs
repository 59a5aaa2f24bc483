// Stand-in for the GoogleAnalyticsV4 plug-in (analytics): prints each event and screen it is given.
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
	public static GoogleAnalyticsV4 instance;

	public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
	{
		Debug.Log("[analytics] event " + eventCategory + " / " + eventAction + " / " + eventLabel + " / " + value);
	}

	public void LogScreen(string title)
	{
		Debug.Log("[analytics] screen " + title);
	}
}
