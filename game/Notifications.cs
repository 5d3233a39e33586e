/*
 * Tracks pending local notifications in a Prefs store named notifications. Each notification has a
 * key and a companion key-time entry holding a DateTime. On Awake it drops every entry whose time
 * has passed, and CancelNotification removes both entries of a key. LocalNotification and
 * ComeBackNotification take delays in seconds from now; ComeBackNotification makes seven daily
 * calls to LocalNotification.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Game;


public class Notifications : Singleton<Notifications>
{
    private Prefs.Data prefs;

    private const int m_MinHourForNotification = 12;
    private const int m_MaxEarlyHourForNotification = 18;
    private const int m_MaxLateHourForNotification = 21;
    private const int m_ComeBackNotificationCount = 7;

    void Awake ()
    {
        prefs = Prefs.Load("notifications", true);
        DateTime now = DateTime.Now;
        // Keys are collected first and cancelled after the loop, so prefs is not modified while it
        // is being enumerated.
        List<string> triggered_keys = new List<string>();
        foreach (System.Collections.DictionaryEntry item in prefs)
        {
            string key = item.Key as string;
            if (key.EndsWith("-time"))
            {
                DateTime time = (DateTime)item.Value;
                if (time < now)
                {
                    // Removes the five-character suffix so that CancelNotification receives the
                    // base key.
                    triggered_keys.Add(key.Substring(0, key.Length - 5)); // -time
                }
            }
        }
        triggered_keys.ForEach(CancelNotification);
    }

    public void ClearNotifications()
    {

    }

    public void Save()
    {
        if (prefs != null)
        {
            prefs.Save(false);
        }
    }

    public void CancelAll()
    {
        prefs.DeleteAll();
        
        UnityEngine.Debug.LogWarning("Cancel All Notifications!");
    }

    public void CancelNotification(string key)
    {
        // Acts only when the base key exists, and removes its -time companion along with it.
        if (prefs.HasKey(key))
        {
            prefs.DeleteKey(key);
            prefs.DeleteKey(key + "-time");

            UnityEngine.Debug.LogWarning("Cancel Notification: " + key);
        }
    }

    public void LocalNotification(string key, int time, string message, bool isComeBack = false)
    {
        CancelNotification(key);

        // A delay under 5 seconds stops here, after any existing entry has been cancelled.
        if (time < 5)
            return;

        if (isComeBack == false)
        {
            DateTime t = DateTime.Now.AddSeconds(time);
            int hour = t.Hour;

            // For normal notifications, a delay over 20 minutes returns early when it would land
            // before 12:00 or at 19:00 or later, local time.
            if (time <= 20 * 60 || m_MinHourForNotification > hour || hour > m_MaxEarlyHourForNotification)
            {
                if (time > 20 * 60) return;
            }
        }

    }

    /// <summary>
    /// Each reminder lands at the start of its hour, with the hour clamped to 12:00–21:00. At 15:20
    /// the first delay is 86400 − 1200, which lands at 15:00 the next day. At 09:30:00 the target
    /// hour 9 becomes 12 and seconds becomes 1800 − 10800 = −9000, so the first delay of 95400
    /// lands at 12:00 the next day.
    /// </summary>
    public void ComeBackNotification()
    {
        DateTime t = DateTime.Now.AddSeconds(24 * 60 * 60);
        int hour = t.Hour;
        int seconds = t.Minute * 60 + t.Second;
        if (hour < m_MinHourForNotification)
        {
            seconds = seconds - (m_MinHourForNotification - hour) * 60 * 60;
            hour = m_MinHourForNotification;
        }
        // At 23:15:00 the hour 23 becomes 21 and seconds becomes 900 + 7200 = 8100, so the first
        // delay of 78300 lands at 21:00 the next day.
        if (hour > m_MaxLateHourForNotification)
        {
            seconds = seconds + (hour - m_MaxLateHourForNotification) * 60 * 60;
            hour = m_MaxLateHourForNotification;
        }

        for (int i = 1; i <= m_ComeBackNotificationCount; i++)
        {
            LocalNotification("come-back-" + i, i * 24 * 60 * 60 - seconds, I2.Loc.LocalizationManager.GetTermTranslation("notification_come_back"), true);
        }
    }
}
