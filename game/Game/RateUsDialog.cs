/*
 * Defines the results a rating prompt can report and a static RateUs entry point that takes prompt
 * texts, a store URL and a completion callback; its body is empty.
 */
using System;
using UnityEngine;
using I2.Loc;

namespace Game
{
    public class RateUsDialog
    {
        public enum RateResult
        {
            Rated,
            Remind,
            Declined,
        }

        public static string url_rate = string.Empty;
        static Action<RateResult> onRateComplete;

        public static void RateUs(string title, string text, string rateTerm, string remindTerm, string declineTerm, string rateUrl, Action<RateResult> onComplete)
        {
        }
    }
}
