// Stand-in for the phone's local notifications (Assets.SimpleAndroidNotifications): keeps each
// scheduled notification with its delay and prints it; CancelAll clears them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
	public enum NotificationIcon { Bell, Star }

	public class NotificationParams
	{
		public int Id;
		public TimeSpan Delay;
		public string Title, Message, Ticker, LargeIcon;
		public bool Sound, Vibrate, Light;
		public NotificationIcon SmallIcon;
		public Color SmallIconColor;
	}

	public static class NotificationManager
	{
		public static readonly List<NotificationParams> Scheduled = new List<NotificationParams>();

		public static void SendCustom(NotificationParams notificationParams)
		{
			Scheduled.Add(notificationParams);
			Debug.Log("[notification] in " + notificationParams.Delay.TotalSeconds + " s: " + notificationParams.Title + " - " + notificationParams.Message);
		}

		public static void CancelAll()
		{
			Scheduled.Clear();
		}
	}
}
