/*
 * Describes one line of quest dialog: who speaks, the text, its emotion, whether earlier lines are
 * hidden, and optionally a camera pan/zoom and a citizen meeting to run with it. The constructor,
 * Clone and FromHashtable each set the camera flag from whether a zoom description exists.
 * ToHashtable writes the keys char, message, emotion, hideprev, camera and meeting, storing the
 * enums as ints, and FromHashtable reads the same keys back.
 */
using Map;
using Map.Minions;
using System.Collections;
using UnityEngine;

namespace Quests
{
    public class DialogMessage
    {
        public enum MessageEmotion
        {
            Narrative,
            Exclamation,
            Question,
            SwearWords,
        }
        
        
        public CitizenName character;
        
        public string message = string.Empty;
        
        public MessageEmotion m_Emotion;
        
        public bool m_HidePreviousMessages;

        public bool m_HasSpecialCameraPosition;

        public MapPanZoom.MapPanZoomDescription m_ZoomDescription;

        public CitizensMeetingDescription m_MeetingDescription;
        
        public bool isTerm = true;

        public DialogMessage()
        {
            
        }

        public DialogMessage(CitizenName name, string message,                                                                                             MessageEmotion emotion = MessageEmotion.Narrative, bool deletePrevious = false,                                                                         MapPanZoom.MapPanZoomDescription zoomDescr = null, bool _isTerm = true, CitizensMeetingDescription meetingDescription = null)
        {
            this.character = name;
            this.message = message;
            m_Emotion = emotion;
            m_HidePreviousMessages = deletePrevious;
            m_HasSpecialCameraPosition = zoomDescr != null;
            m_ZoomDescription = zoomDescr;
            isTerm = _isTerm;
            m_MeetingDescription = meetingDescription;
        }

        /// <summary>
        /// A meeting counts only when its description exists and holds at least one action; an
        /// empty description reads as no meeting.
        /// </summary>
        public bool HasMeeting
        {
            get { return m_MeetingDescription != null && m_MeetingDescription.m_Actions.Count > 0; }
        }

        public DialogMessage Clone()
        {
            // The camera and meeting descriptions are shared with the source rather than copied.
            return new DialogMessage
            {
                character = character,
                message = this.message,
                m_Emotion = m_Emotion,
                m_HidePreviousMessages = m_HidePreviousMessages,
                m_HasSpecialCameraPosition = m_ZoomDescription != null,
                m_ZoomDescription = this.m_ZoomDescription,
                m_MeetingDescription = m_MeetingDescription
            };
        }
        
        #region HashTable

        public void FromHashtable(Hashtable h)
        {
            // Going through ToString accepts the int that ToHashtable writes or its text form; a
            // missing char or message key throws, since a null entry has no ToString.
            character = (CitizenName) int.Parse(h["char"].ToString());
            this.message = h["message"].ToString();
            // Emotion is optional; when it is absent the current value stays, which is Narrative
            // for a newly built message.
            if (h["emotion"] != null)
            {
                m_Emotion = (MessageEmotion) int.Parse(h["emotion"].ToString());
            }

            // hideprev is required; bool.Parse accepts the True/False text that bool.ToString
            // produces for the stored bool.
            m_HidePreviousMessages = bool.Parse(h["hideprev"].ToString());
            
            // A missing camera entry keeps any existing zoom description, and the flag below
            // follows whatever is left.
            if (h["camera"] != null)
            {
                m_ZoomDescription = new MapPanZoom.MapPanZoomDescription();
                m_ZoomDescription.FromHashtable(h["camera"] as Hashtable);
            }
            m_HasSpecialCameraPosition = m_ZoomDescription != null;
            
            if (h["meeting"] != null)
            {
                m_MeetingDescription = new CitizensMeetingDescription();
                m_MeetingDescription.FromHashtable(h["meeting"] as Hashtable);
            }
        }

        public Hashtable ToHashtable()
        {
            Hashtable h = new Hashtable();
            h["char"] = (int) character;
            h["message"] = message;
            h["emotion"] = (int) m_Emotion;
            h["hideprev"] = m_HidePreviousMessages;
            if (m_ZoomDescription != null)
            {
                h["camera"] = m_ZoomDescription.ToHashtable();
            }
            else
            {
               // Null camera and meeting are still written as keys, which FromHashtable treats the
               // same as absent.
               h["camera"] = null;
            }

            if (m_MeetingDescription != null)
            {
                h["meeting"] = m_MeetingDescription.ToHashtable();
            }
            else
            {
                h["meeting"] = null;
            }
            
            return h;
        }
        #endregion
    }
}
