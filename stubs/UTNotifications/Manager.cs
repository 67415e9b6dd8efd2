// Stand-in for the UTNotifications plug-in (local notifications, a device service): it keeps the
// list of notifications a device would have scheduled.
using System;
using System.Collections.Generic;

namespace UTNotifications
{
	public class Manager
	{
		public static Manager Instance = new Manager();

		public readonly List<(DateTime time, string title, string text)> scheduled = new List<(DateTime, string, string)>();

		public bool Initialized { get; private set; }

		public bool Initialize(bool willHandleReceivedNotifications, int startId = 0, bool incrementalId = false)
		{
			Initialized = true;
			return true;
		}

		public void ScheduleNotification(DateTime triggerDateTime, string title, string text)
		{
			scheduled.Add((triggerDateTime, title, text));
		}

		public void CancelAllNotifications() => scheduled.Clear();

		/// <summary>Removes the notifications already shown from the notification bar: none are shown here.</summary>
		public void HideAllNotifications()
		{
		}
	}
}
