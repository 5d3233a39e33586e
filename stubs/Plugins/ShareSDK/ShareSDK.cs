// Stand-in for ShareSDK (cn.sharesdk.unity3d; the game holds its ResponseState): records each share the game asks for and,
// the share service not being reachable, answers it on the next frame as failed.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace cn.sharesdk.unity3d
{
    public enum ContentType { Auto = 0, Text = 1, Image = 2, Webpage = 4 }
    public enum PlatformType { Unknown = 0 }

    public class ShareContent
    {
        readonly Hashtable m_fields = new Hashtable();
        public void SetText(string text) { m_fields["text"] = text; }
        public void SetTitle(string title) { m_fields["title"] = title; }
        public void SetImageUrl(string imageUrl) { m_fields["imageUrl"] = imageUrl; }
        public void SetShareType(int shareType) { m_fields["type"] = shareType; }
        internal Hashtable Fields() { return (Hashtable)m_fields.Clone(); }
    }

    public class ShareSDK : MonoBehaviour
    {
        public Action<int, ResponseState, PlatformType, Hashtable> shareHandler;
        static int s_reqId;
        static readonly List<Hashtable> s_shares = new List<Hashtable>();
        // The content of the latest shares asked for, oldest first (at most 100).
        public static IReadOnlyList<Hashtable> Shares { get { return s_shares; } }

        public int ShowPlatformList(PlatformType[] platforms, ShareContent content, int x, int y)
        {
            int reqId = ++s_reqId;
            if (s_shares.Count >= 100) s_shares.RemoveAt(0);
            s_shares.Add(content != null ? content.Fields() : new Hashtable());
            var result = new Hashtable { { "msg", "the share service is not reachable" }, { "stack", string.Empty } };
            EngineLoop.Post(() => { if (this && shareHandler != null) shareHandler(reqId, ResponseState.Fail, PlatformType.Unknown, result); });
            return reqId;
        }
    }
}
