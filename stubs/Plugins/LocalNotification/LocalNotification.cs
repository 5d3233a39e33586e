// Stand-in for the Android local-notification plug-in (class LocalNotification): keeps the notifications the game schedules
// and cancels; no system here would show them.
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotification
{
    public struct Scheduled
    {
        public int Id;
        public long DelayMs;
        public string Title, Message, BigIcon;
        public Color Color;
        public bool Sound, Vibrate, Lights;
    }

    static readonly List<Scheduled> s_scheduled = new List<Scheduled>();
    public static IReadOnlyList<Scheduled> Pending { get { return s_scheduled; } }

    // A new notification under an id already scheduled replaces it.
    public static void SendNotification(int id, long delayMs, string title, string message, Color bgColor,
        bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "")
    {
        CancelNotification(id);
        s_scheduled.Add(new Scheduled { Id = id, DelayMs = delayMs, Title = title, Message = message, Color = bgColor,
            Sound = sound, Vibrate = vibrate, Lights = lights, BigIcon = bigIcon });
    }

    public static void CancelNotification(int id) { s_scheduled.RemoveAll(n => n.Id == id); }

    // Clears the notifications already shown; none are, here, and scheduled ones stay until cancelled.
    public static void ClearNotifications() { }
}
