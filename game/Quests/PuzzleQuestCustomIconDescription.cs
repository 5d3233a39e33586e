/*
 * Holds where a reward icon comes from and how it is placed, and converts it to and from a
 * Hashtable. ToHashtable always writes all seven keys, so a table it produced restores every field
 * through SetHashtable.
 */
using System.Collections;
using UnityEngine;

namespace Quests
{
    /// <summary>
    /// Optional custom icon for a reward, round-tripped through a hashtable with lowercase keys.
    /// </summary>
    public class PuzzleQuestCustomIconDescription
    {
        /// <summary>
        /// Saved as these numbers, so changing a value changes how stored data reads back.
        /// </summary>
        public enum IconType
        {
            None = 0,
            NonAtlas = 1,
            Tk2dAtlas = 2
        }

        public IconType Type = IconType.None;
        public string Path = string.Empty;
        public string AtlasName = string.Empty;
        public string NameInAtlas = string.Empty;
        public Vector2 ShiftPosition = Vector2.zero;
        public float Scale = 1f;

        public Hashtable ToHashtable()
        {
            // The shift keys are shiftX and shiftY with capitals, spelled the same way in
            // SetHashtable.
            var values = new Hashtable()
            {
                {"type", (int) Type},
                {"path", Path},
                {"atlasname", AtlasName},
                {"nameinatlas", NameInAtlas},
                {"shiftX", ShiftPosition.x},
                {"shiftY", ShiftPosition.y},
                {"scale", Scale}
            };

            return values;
        }

        /// <summary>
        /// Absent keys keep the current values. A "type" number outside the enum is cast without a
        /// check and kept as an unnamed IconType.
        /// </summary>
        public void SetHashtable(Hashtable ht)
        {
            // ht must not be null, and a present key must not hold null, since ToString is called
            // on each value.
            if (ht.ContainsKey("type"))
            {
                // Values go through ToString and Parse, so a number or a numeric string is
                // accepted. A non-numeric one throws FormatException and leaves the later keys
                // unread.
                Type = (IconType) int.Parse(ht["type"].ToString());
            }
            if (ht.ContainsKey("path"))
            {
                Path = ht["path"].ToString();
            }
            if (ht.ContainsKey("atlasname"))
            {
                AtlasName = ht["atlasname"].ToString();
            }
            if (ht.ContainsKey("nameinatlas"))
            {
                NameInAtlas = ht["nameinatlas"].ToString();
            }
            if (ht.ContainsKey("shiftX"))
            {
                // ShiftPosition is a field, so its x can be set in place.
                ShiftPosition.x = float.Parse(ht["shiftX"].ToString());
            }
            if (ht.ContainsKey("shiftY"))
            {
                ShiftPosition.y = float.Parse(ht["shiftY"].ToString());
            }
            if (ht.ContainsKey("scale"))
            {
                Scale = float.Parse(ht["scale"].ToString());
            }
        }

        public override string ToString()
        {
            return string.Format("Icon of type: {0}, path: {1}, atlas: {2}, name: {3}",
                this.Type, this.Path, this.AtlasName, this.NameInAtlas);
        }
    }
}
