/*
 * Holds one level of a map object: its sprites, shadows, costs, navigation grids and icon hints.
 * Darken and Lighten switch the level at once between gray 0.66 and white, and also disable or
 * re-enable its polygon colliders. TemporaryLighten and DarkenFromTemporaryLighten tween only the
 * colors, over 0.7 seconds, and leave the colliders as they are. RotateSprite and LoadSprite step
 * the level's sprite through a numbered name sequence.
 */
namespace Map
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class MapObjectLevel : MonoBehaviour
    {
        /// <summary>
        /// Frame number appended to the prefix name, from 0 to that prefix's m_endFrame.
        /// </summary>
        private int m_CurrentSprite;
        public int level = 1;
        [SerializeField]
        [Tooltip("Navigation Grid Level Game Object")]
        private MapObjectNavigationGrid _navigationGrid;
        [SerializeField]
        [Tooltip("Navigation Grid Level Game Object")]
        private MapObjectMeetingNavigationGrid m_MeetingNavigationGrid;
        public List<ObjectPrefix> _Prefix = new List<ObjectPrefix>();
        public Game.Cost cost;
        public Game.Cost destroyCost;
        public GameObject upgradePrefab;
        public ParticleSystem selectParticles;
        public tk2dBaseSprite[] sprites;
        public tk2dBaseSprite[] shadows;
        [Header("ForIcon")]
        public bool customIconPosition;
        /// <summary>
        /// Sprites that MapObjectIcon.CreateIconDublicate leaves out; they are looked up through
        /// _ignore.
        /// </summary>
        public tk2dBaseSprite[] ignoreSpritesForIcon;
        private Dictionary<tk2dBaseSprite, tk2dBaseSprite> _ignore;
        /// <summary>
        /// Local position given to the cloned icon object when customIconPosition is set.
        /// </summary>
        public Vector2 customPosition = Vector2.zero;
        public List<Quests.CitizenName> initNames = new List<Quests.CitizenName>();
        private const float m_AnimationTime = 0.7f;
        [Space(20f)]
        public ParticleSystem[] particles;
        public PolygonCollider2D[] colliderArea;

        /// <summary>
        /// An empty array answers false without building anything. Otherwise the dictionary is
        /// filled on first use and then reused, so later edits to the array are not seen. Entries
        /// must be distinct, because Dictionary.Add throws on a repeated key.
        /// </summary>
        public bool ContainsIgnoreSprite(tk2dBaseSprite sprite)
        {
            if (ignoreSpritesForIcon.Length == 0)
            {
                return false;
            }
            if (_ignore == null)
            {
                _ignore = new Dictionary<tk2dBaseSprite, tk2dBaseSprite>();
            }
            if (_ignore.Count == 0)
            {
                for (int i = 0; i < ignoreSpritesForIcon.Length; i++)
                {
                    _ignore.Add(ignoreSpritesForIcon[i], ignoreSpritesForIcon[i]);
                }
            }
            return _ignore.ContainsKey(sprite);
        }

        /// <summary>
        /// Disables every non-null polygon collider on the sprites and in colliderArea. Shadows are
        /// tinted but no collider of theirs is touched.
        /// </summary>
        public void Darken()
        {
            Color color = new Color(0.66f, 0.66f, 0.66f);
            foreach (tk2dBaseSprite sprite in sprites)
            {
                sprite.color = color;
                foreach (PolygonCollider2D e in sprite.polygonCollider2D)
                {
                    if (e != null)
                    {
                        e.enabled = false;
                    }
                }
            }
            foreach (PolygonCollider2D e in colliderArea)
            {
                if (e != null)
                {
                    e.enabled = false;
                }
            }
            foreach (tk2dBaseSprite sprite3 in shadows)
            {
                sprite3.color = color;
            }
        }

        public void DarkenFromTemporaryLighten()
        {
            Color color = new Color(0.66f, 0.66f, 0.66f);
            float targetValue = 0.66f;
            foreach (tk2dBaseSprite sprite in sprites)
            {
                tk2dBaseSprite targetSprite1 = sprite;
                // Tweens from the sprite's current red value to 0.66 and writes that value to r, g
                // and b, so any tint becomes gray. The three-argument Color constructor also sets
                // alpha to 1.
                Tween.Value(0.7f, 0f).From(sprite.color.r).To(targetValue).OnUpdate(delegate (float val)
                {
                    targetSprite1.color = new Color(val, val, val);
                }).Start();
            }
            foreach (tk2dBaseSprite shadow in shadows)
            {
                tk2dBaseSprite targetSprite2 = shadow;
                Tween.Value(0.7f, 0f).From(shadow.color.r).To(targetValue).OnUpdate(delegate (float val)
                {
                    targetSprite2.color = new Color(val, val, val);
                }).Start();
            }
        }

        public int GetCurrentSprite()
        {
            return this.m_CurrentSprite;
        }

        public MapObjectNavigationGrid NavigationGrid
        {
            get
            {
                return _navigationGrid;
            }
            set
            {
                _navigationGrid = value;
            }
        }

        public MapObjectMeetingNavigationGrid MeetingNavigationGrid
        {
            get
            {
                return m_MeetingNavigationGrid;
            }
            set
            {
                m_MeetingNavigationGrid = value;
            }
        }

        /// <summary>
        /// Advances the frame and wraps to 0 after m_endFrame. It indexes sprites and _Prefix with
        /// level - 1, so both need at least level entries. Example: with prefix "anim" and
        /// m_endFrame 2, frame 2 wraps to 0 and the sprite is set to "anim0".
        /// </summary>
        public void RotateSprite()
        {
            m_CurrentSprite++;
            if (m_CurrentSprite > _Prefix[level - 1].m_endFrame)
            {
                m_CurrentSprite = 0;
            }
            sprites[level - 1].SetSprite(_Prefix[level - 1]._Prefix + m_CurrentSprite);
        }

        /// <summary>
        /// Sets the frame directly, with no range check against m_endFrame.
        /// </summary>
        public void LoadSprite(int t)
        {
            m_CurrentSprite = t;
            sprites[level - 1].SetSprite(_Prefix[level - 1]._Prefix + t);
        }

        public void Lighten()
        {
            foreach (tk2dBaseSprite sprite in sprites)
            {
                sprite.color = new Color(1f, 1f, 1f);
                foreach (PolygonCollider2D collider in sprite.polygonCollider2D)
                {
                    if (collider != null)
                    {
                        collider.enabled = true;
                    }
                }
            }
            foreach (PolygonCollider2D col in colliderArea)
            {
                if (col != null)
                {
                    col.enabled = true;
                }
            }
            foreach (tk2dBaseSprite shadow in shadows)
            {
                shadow.color = new Color(1f, 1f, 1f);
            }
        }

        /// <summary>
        /// The same color change as Lighten, but tweened and to any gray value (white by default);
        /// colliders stay as they are.
        /// </summary>
        public void TemporaryLighten(float colorComponentValue = 1f)
        {
            foreach (tk2dBaseSprite sprite in sprites)
            {
                tk2dBaseSprite targetSprite1 = sprite;
                Tween.Value(0.7f, 0f).From(sprite.color.r).To(colorComponentValue).OnUpdate(delegate (float val)
                {
                    targetSprite1.color = new Color(val, val, val);
                }).Start();
            }
            foreach (tk2dBaseSprite shadow in shadows)
            {
                tk2dBaseSprite targetSprite2 = shadow;
                Tween.Value(0.7f, 0f).From(shadow.color.r).To(colorComponentValue).OnUpdate(delegate (float val)
                {
                    targetSprite2.color = new Color(val, val, val);
                }).Start();
            }
        }

        /// <summary>
        /// Delegates to the navigation grid, which must be assigned.
        /// </summary>
        public bool IsMapCellWalkable(int row, int column)
        {
            return NavigationGrid.IsMapCellWalkable(row, column);
        }

        /// <summary>
        /// Sprite names are _Prefix followed by a frame number from 0 to m_endFrame.
        /// </summary>
        [Serializable]
        public struct ObjectPrefix
        {
            [Tooltip("указываем имя sprite")]
            public string _Prefix;
            [Tooltip("последний № sprite")]
            public int m_endFrame;
        }
    }
}
