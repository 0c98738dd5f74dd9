/*
 * Stand-in for the Android notifications plug-in (Assets.SimpleAndroidNotifications), a plain
 * device: it keeps and prints the schedule, and reports the notification the app was opened from,
 * which the host sets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Assets.SimpleAndroidNotifications.Data;

namespace Assets.SimpleAndroidNotifications.Enums
{
    public enum NotificationIcon { Bell, Coin }
    public enum NotificationExecuteMode { Inexact, Exact, ExactAndAllowWhileIdle }
}

namespace Assets.SimpleAndroidNotifications.Data
{
    public class NotificationParams
    {
        public int Id;
        public TimeSpan Delay, RepeatInterval;
        public string Title, Message, Ticker, LargeIcon, CallbackData;
        public bool Sound, Vibrate, Light, Repeat;
        public Enums.NotificationIcon SmallIcon;
        public Color SmallIconColor;
        public Enums.NotificationExecuteMode ExecuteMode;
    }

    public class NotificationCallback
    {
        public int Id;
        public string Data;
    }
}

namespace Assets.SimpleAndroidNotifications.Helpers
{
    public static class NotificationIdHandler
    {
        static int lastId;
        public static int GetNotificationId() { return ++lastId; }
    }
}

namespace Assets.SimpleAndroidNotifications
{
    public static class NotificationManager
    {
        public static List<NotificationParams> scheduled = new List<NotificationParams>();
        /// <summary>Set by the host when the app is opened from a notification.</summary>
        public static NotificationCallback openedFrom;

        public static void SendCustom(NotificationParams p)
        {
            scheduled.Add(p);
            Console.WriteLine("Notification " + p.Id + " scheduled: \"" + p.Title + "\" in " + p.Delay + (p.Repeat ? ", every " + p.RepeatInterval : ""));
        }

        public static void CancelAll() { scheduled.Clear(); }

        public static NotificationCallback GetNotificationCallback() { return openedFrom; }
    }
}
