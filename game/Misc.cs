using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Game;
using TMPro;
using UnityEngine;

// Formatting and picking helpers shared by the HUD, windows and the map.
public static class Misc
{
    private static GameFinisherConfig s_finishers;

    // Prices and counts grouped by thousands: 1200 -> "1,200".
    public static string CountToString(int count)
    {
        return count.ToString("N0", CultureInfo.InvariantCulture);
    }

    // Time left as the HUD timers show it: "00:MM:SS" below an hour, else "HH:MM:SS" with the
    // days folded into the hours (90000 s -> "25:00:00"), as RenvevoAdapter.LeftTimeToString.
    public static string LeftTimeToString(float seconds)
    {
        TimeSpan ts = TimeSpan.FromSeconds(Math.Max(0f, seconds));
        return string.Format("{0:D2}:{1:D2}:{2:D2}", ts.Days * 24 + ts.Hours, ts.Minutes, ts.Seconds);
    }

    public static string LeftTimeWithHourToString(int seconds)
    {
        return LeftTimeToString(seconds);
    }

    // Event timers and time-valued rewards: "1d 02:03:04" from a day on, else as LeftTimeToString.
    public static string GetTime(float seconds)
    {
        TimeSpan ts = TimeSpan.FromSeconds(Math.Max(0f, seconds));
        if (ts.Days > 0)
            return string.Format("{0}d {1:D2}:{2:D2}:{3:D2}", ts.Days, ts.Hours, ts.Minutes, ts.Seconds);
        return LeftTimeToString(seconds);
    }

    // The non-zero parts of a duration, largest first: 3723 s -> "1h", "2m", "3s"; 0 -> "0s".
    public static List<string> LeftTimeToStringList(int seconds)
    {
        TimeSpan ts = TimeSpan.FromSeconds(Math.Max(0, seconds));
        List<string> parts = new List<string>();
        if (ts.Days > 0) parts.Add(ts.Days + "d");
        if (ts.Hours > 0) parts.Add(ts.Hours + "h");
        if (ts.Minutes > 0) parts.Add(ts.Minutes + "m");
        if (ts.Seconds > 0 || parts.Count == 0) parts.Add(ts.Seconds + "s");
        return parts;
    }

    // A build time as it is charged and shown: rounded up to whole minutes (whole seconds below a
    // minute) unless round is false, when the exact time is kept.
    public static int RoundTime(int seconds, bool round)
    {
        if (!round || seconds < 60)
            return seconds;
        return (seconds + 59) / 60 * 60;
    }

    // Prestige ranks are shown in Roman numerals: 14 -> "XIV". 0 or less gives "".
    public static string GetPrestigeRankRomanNumber(int rank)
    {
        int[] values = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
        string[] numerals = { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < values.Length && rank > 0; i++)
        {
            while (rank >= values[i])
            {
                sb.Append(numerals[i]);
                rank -= values[i];
            }
        }
        return sb.ToString();
    }

    public static T GetRandom<T>(List<T> list)
    {
        return list[UnityEngine.Random.Range(0, list.Count)];
    }

    // Whether the id names one of the finisher quests (the end-of-town quests in the finisher
    // config) rather than a puzzle quest.
    public static bool IsQuestFinisher(string questId)
    {
        if (string.IsNullOrEmpty(questId))
            return false;
        if (s_finishers == null)
        {
            s_finishers = new GameFinisherConfig();
            s_finishers.LoadInGame();
        }
        return s_finishers.Finishers != null && s_finishers.Finishers.Exists(f => f.FinisherId == questId);
    }

    // Letter geometry for the dialog and tutorial frames drawn around a bracketed word. Nothing is
    // laid out here, so letters sit on a grid: half the font size wide, one font size high, lines
    // broken at '\n'.
    public static float GetWordSize(TMP_Text text, int startIndex, int endIndex)
    {
        return Mathf.Max(0, endIndex - startIndex) * text.fontSize * 0.5f;
    }

    public static Vector3 GetLetterPosition(TMP_Text text, int index)
    {
        string s = text.text ?? string.Empty;
        index = Mathf.Clamp(index, 0, s.Length);
        int lineStart = s.LastIndexOf('\n', Mathf.Max(0, index - 1)) + 1;
        int line = 0;
        for (int i = 0; i < lineStart; i++) if (s[i] == '\n') line++;
        return new Vector3((index - lineStart) * text.fontSize * 0.5f, -line * text.fontSize, 0f);
    }

    // The index of the character after the given one (the end of the text at most).
    public static int FindNextCharIndex(TMP_Text text, int index)
    {
        return Mathf.Min(index + 1, (text.text ?? string.Empty).Length);
    }
}
