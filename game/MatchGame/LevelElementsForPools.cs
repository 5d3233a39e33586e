/*
 * Collects, as a set of names, which element kinds a level uses; the bool values are never read.
 * Add(field) records "Ice", "Chain" or "Fence" only when the matching array is non-empty,
 * IsHasElement queries the set, and Clear resets it.
 */
using System.Collections.Generic;

namespace MatchGame
{
    public class LevelElementsForPools
    {
        private Dictionary<string, bool> elements = new Dictionary<string, bool>();

        public void Add(string name)
        {            
            if(!this.elements.ContainsKey(name))
                this.elements.Add(name, true);
        }

        public void Add(GameObjectsFactory.GameFieldDescription field)
        {
            if (!this.elements.ContainsKey("Ice"))
                this.CheckElement(field.m_Ice, "Ice");

            if (!this.elements.ContainsKey("Chain"))
                this.CheckElement(field.m_Chains, "Chain");

            if (!this.elements.ContainsKey("Fence"))
                this.CheckElement(field.m_Fences, "Fence");
        }

        /// <summary>
        /// Called only when the name is absent, because Dictionary.Add throws on a repeated key; a
        /// null or empty array adds nothing.
        /// </summary>
        private void CheckElement<T>(T[] elementField, string name) where T : struct
        {            
            if (elementField != null && elementField.Length > 0)
                this.elements.Add(name, true);
        }

        public bool IsHasElement(string name)
        {            
            return this.elements.ContainsKey(name);
        }

        public void Clear()
        {
            this.elements.Clear();
        }
    }
}
