/*
 * Darken tints every bridge sprite grey at half brightness, and Lighten restores full white.
 */
using UnityEngine;

namespace Map
{
    public class TownEnvironment : MonoBehaviour
    {
        public tk2dSprite[] m_BridgeSprites;

        public void Darken()
        {
            foreach (var item in m_BridgeSprites)
            {
                item.color = new Color(0.5f, 0.5f, 0.5f);
            }
        }

        public void Lighten()
        {
            foreach (var item in m_BridgeSprites)
            {
                item.color = new Color(1f, 1f, 1f);
            }
        }
    }
}
