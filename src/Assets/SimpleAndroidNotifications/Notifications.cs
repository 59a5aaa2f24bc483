/*
 * Schedules one local Android reminder. Any pending notifications are cancelled first, then one is
 * queued under a random id to fire a day and a second later.
 */
using UnityEngine;
using System;

namespace Assets.SimpleAndroidNotifications
{
	public class Notifications : MonoBehaviour
	{

		public void notif_SendCustom ()
		{
			// Cancelling first means repeated calls replace the earlier reminder instead of
			// stacking.
			notif_CancelAll ();
			var notificationParams = new NotificationParams {
				Id = UnityEngine.Random.Range(0, int.MaxValue),
				Delay = TimeSpan.FromSeconds(86400 + 1), // one day + 1 second
				Title = "Solitaire Tripeaks",
				Message = "Come back and earn your prize for today!",
				Ticker = "Solitaire Tripeaks",
				Sound = false,
				Vibrate = false,
				Light = true,
				SmallIcon = NotificationIcon.Star,
				SmallIconColor = new Color( 0.39215687F, 0.078431375F, 0.39215687F ),
				LargeIcon = "app_icon"
			};

			NotificationManager.SendCustom( notificationParams );
		}

		public void notif_CancelAll ()
		{
			NotificationManager.CancelAll ();
		}
	
	}
}
