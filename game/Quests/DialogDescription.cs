/*
 * Holds a quest dialog as an ordered list of messages plus optional citizen meetings for its start
 * and finish, and converts it to and from a Hashtable. Clone copies each message through
 * DialogMessage.Clone but keeps the same meeting objects. ToHashtable and FromHashtable pair up on
 * the keys dialog, startMeeting and finalMeeting, and each message is written and read by
 * DialogMessage's own Hashtable methods.
 */
using System.Collections;
using System.Collections.Generic;
using Map.Minions;

namespace Quests
{
    public class DialogDescription
    {
        public List<DialogMessage> Dialog = new List<DialogMessage>();
        
        public CitizensMeetingDescription m_StartMeetingDescription;
        public CitizensMeetingDescription m_FinishMeetingDescription;

        /// <summary>
        /// True whenever a start meeting object is set, even one with no actions;
        /// DialogMessage.HasMeeting is stricter and also needs at least one action.
        /// </summary>
        public bool HasStartMeeting
        {
            get { return m_StartMeetingDescription != null; }
        }

        public bool HasFinishMeeting
        {
            get { return m_FinishMeetingDescription != null; }
        }

        public DialogDescription Clone()
        {
            var clone = new DialogDescription();
            clone.Dialog.Clear();
            for (int i = 0; i < Dialog.Count; i++)
            {
                clone.Dialog.Add(Dialog[i].Clone());
            }
            // The meeting descriptions are shared by reference with the source, so editing one
            // through the clone changes the original's too.
            clone.m_StartMeetingDescription = m_StartMeetingDescription;
            clone.m_FinishMeetingDescription = m_FinishMeetingDescription;
            return clone;
        }
        
        #region HashTable
        public Hashtable ToHashtable()
        {
            var h = new Hashtable();
            var dialog = new ArrayList();
            for (var i = 0; i < Dialog.Count; i++)
            {
                dialog.Add(Dialog[i].ToHashtable());
            }
            h["dialog"] = dialog;
            if (m_StartMeetingDescription != null)
            {
                if (m_StartMeetingDescription.m_Actions.Count > 0)
                    h["startMeeting"] = m_StartMeetingDescription.ToHashtable();
                else
                    h["startMeeting"] = m_StartMeetingDescription.ToHashtable();
            }
            else
            {
                // The key is still written, and FromHashtable reads a null entry as no meeting.
                h["startMeeting"] = null;
            }

            if (m_FinishMeetingDescription != null)
            {
                h["finalMeeting"] = m_FinishMeetingDescription.ToHashtable();
            }
            else
            {
                h["finalMeeting"] = null;
            }
            return h;
        }

        public void FromHashtable(Hashtable ht)
        {
            // Messages are replaced wholesale, but meetings are only assigned when present: a null
            // or missing startMeeting or finalMeeting leaves the current field as it was.
            Dialog.Clear();
            var dialog = (ArrayList) ht.Get("dialog", new ArrayList());
            for (int i = 0; i < dialog.Count; i++)
            {
                DialogMessage message = new DialogMessage();
                message.FromHashtable(dialog[i] as Hashtable);
                Dialog.Add(message);
            }
            
            // The Hashtable indexer yields null for a missing key, so this check covers both an
            // absent and a null entry.
            if (ht["startMeeting"] != null)
            {
                m_StartMeetingDescription = new CitizensMeetingDescription();
                m_StartMeetingDescription.FromHashtable(ht["startMeeting"] as Hashtable);
            }
            
            if (ht["finalMeeting"] != null)
            {
                m_FinishMeetingDescription = new CitizensMeetingDescription();
                m_FinishMeetingDescription.FromHashtable(ht["finalMeeting"] as Hashtable);
            }
        }
        #endregion
    }
}
