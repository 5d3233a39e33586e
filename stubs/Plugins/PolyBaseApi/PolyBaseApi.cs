// Stand-in for the publisher's reward-video SDK (Polymer.PolyBaseApi): the ad service is not reachable, so a load answers
// "no fill" through the load-fail callback on the next frame, no reward ad is ever ready, and nothing is shown.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Polymer
{
    public static class PolyBaseApi
    {
        static readonly List<string> s_shown = new List<string>();
        // Placements the game asked to show (none can be, since no ad is ever ready).
        public static IReadOnlyList<string> ShowRequests { get { return s_shown; } }

        public static void setRewardVideoLoadCallback(Action<string, string> loadSuccess, Action<string, string> loadFail)
        {
            if (loadFail != null) EngineLoop.Post(() => loadFail(string.Empty, "no fill: the ad service is not reachable"));
        }

        public static bool isRewardReady() { return false; }

        public static void showRewardAd(string placeId)
        {
            if (s_shown.Count >= 500) s_shown.RemoveAt(0);
            s_shown.Add(placeId);
        }
    }
}
