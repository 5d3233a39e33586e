/*
 * Builds small icon copies of map objects from tk2d sprites in one of three ways: fresh sprites
 * made from a level's sprite IDs, one named sprite, or a clone of the whole map object stripped of
 * its components. Every builder parents a new "BuildingIcon" object under the given parent, copies
 * the parent's layer, and records each tk2dSprite it makes or keeps in sprite2. The static Resize,
 * SetBoundsAndScaleRatio and SetAlpha helpers act on that list. ClearIcon destroys the listed
 * objects and then the icon itself.
 */
namespace Map
{
    using Quests;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.UI;

    public class MapObjectIcon : MonoBehaviour
    {
        /// <summary>
        /// The static helpers only touch sprites listed here, so a sprite left out is neither
        /// scaled nor faded.
        /// </summary>
        private List<tk2dSprite> sprite2 = new List<tk2dSprite>();
        /// <summary>
        /// Static, so one value is shared by all icons. The multi-sprite path of the second Resize
        /// writes it, OnDrawGizmos reads it, and the single-sprite path returns whatever was stored
        /// last.
        /// </summary>
        private static Vector2 boundsPosition = Vector2.zero;

        /// <summary>
        /// Scales every sprite uniformly so the largest width or height among them reaches
        /// targetHeight; each size is the x or y of untrimmedBoundsData[1] times 100. Example: the
        /// largest part measures 1.28 by 0.64, giving 128 and 64, and with targetHeight 64 the
        /// scale is 64 / 128 = 0.5. Unless spreadSmallIcons is true the scale is capped at 1, so
        /// small icons are never enlarged.
        /// </summary>
        public static MapObjectIcon Resize(MapObjectIcon icon, float targetHeight, bool spreadSmallIcons = false)
        {
            // Starting at 1 keeps the divisor at least 1, so an empty list or zero-sized sprites
            // cannot divide by zero.
            float maxWidth = 1f;
            float maxHeight = 1f;
            foreach (tk2dSprite sprite in icon.sprite2)
            {
                float width = sprite.CurrentSprite.untrimmedBoundsData[1].x * 100f;
                float height = sprite.CurrentSprite.untrimmedBoundsData[1].y * 100f;
                if (width > maxWidth)
                {
                    maxWidth = width;
                }
                if (height > maxHeight)
                {
                    maxHeight = height;
                }
            }
            float scale = targetHeight / Mathf.Max(maxWidth, maxHeight);
            if (!spreadSmallIcons)
            {
                scale = Mathf.Min(scale, 1f);
            }
            foreach (tk2dSprite sprite in icon.sprite2)
            {
                sprite.scale = Vector3.one * scale;
            }
            return icon;
        }

        /// <summary>
        /// Scales the icon transform, not the sprites, to fit the background image, clamps the
        /// scale to [scaleMin, scaleMax], and returns the static boundsPosition. It reads
        /// sprite2[0], so the icon needs at least one sprite.
        /// </summary>
        public static Vector2 Resize(MapObjectIcon icon, Image _background, float scaleMax, float scaleMin)
        {
            Sprite sprite = _background.sprite;
            float x = sprite.textureRect.size.x;
            float scale = 1f;
            tk2dSprite firstSprite = icon.sprite2[0];
            // With several parts, the first sprite's size times 100 is compared with the
            // background texture width in pixels. Example: a texture 200 wide and a first part of
            // 100 by 50 give 200 / 100 = 2, which a scaleMax of 1.5 then clamps. The first part's
            // bounds centre is also stored.
            if (icon.sprite2.Count > 1)
            {
                float width = firstSprite.CurrentSprite.untrimmedBoundsData[1].x * 100f;
                float height = firstSprite.CurrentSprite.untrimmedBoundsData[1].y * 100f;
                scale = x / Mathf.Max(width, height);
                boundsPosition = (Vector2) firstSprite.CurrentSprite.GetBounds().center;
            }
            else
            {
                // With one part, a BoxCollider2D is added so the part's world-space size can be
                // measured and compared with the background sprite's world width; boundsPosition
                // is not updated on this path.
                BoxCollider2D collider = firstSprite.gameObject.AddComponent<BoxCollider2D>();
                Vector3 size = collider.bounds.size;
                scale = sprite.bounds.size.x / Mathf.Max(size.x, size.y);
            }
            float clampedScale = Mathf.Clamp(scale, scaleMin, scaleMax);
            icon.transform.localScale = clampedScale * Vector3.one;
            return boundsPosition;
        }

        /// <summary>
        /// Editor gizmo that marks the last stored boundsPosition in world space.
        /// </summary>
        private void OnDrawGizmos()
        {
            Gizmos.DrawSphere((Vector3) boundsPosition, 0.2f);
        }

        /// <summary>
        /// The first sprite computes its scale through tk2d's SetBoundsAndScaleRatio, and every
        /// later sprite copies that scale, so the parts keep their relative size; index 0 is always
        /// handled first.
        /// </summary>
        public static MapObjectIcon SetBoundsAndScaleRatio(MapObjectIcon icon, Vector2 ratio)
        {
            for (int i = 0; i < icon.sprite2.Count; i++)
            {
                if (i == 0)
                {
                    icon.sprite2[i].SetBoundsAndScaleRatio(ratio);
                }
                else
                {
                    icon.sprite2[i].scale = icon.sprite2[0].scale;
                }
            }
            return icon;
        }

        public static MapObjectIcon SetAlpha(MapObjectIcon icon, float alpha)
        {
            foreach (tk2dSprite sprite in icon.sprite2)
            {
                tk2dTools.SetAlpha(sprite, alpha);
            }
            return icon;
        }

        public void SetShader(Shader shader)
        {
        }

        /// <summary>
        /// Builds an icon from fresh sprites for the given level, using the collection that the
        /// Game.Main map returns for the object's collection ID.
        /// </summary>
        public static MapObjectIcon CreateIcon2(MapObject mapObject, int level, Transform parent)
        {
            GameObject iconObject = new GameObject("BuildingIcon");
            iconObject.transform.SetParent(parent);
            iconObject.transform.localPosition = Vector3.zero;
            iconObject.transform.localScale = Vector3.one;
            iconObject.layer = parent.gameObject.layer;
            MapObjectIcon mapObjectIcon = iconObject.AddComponent<MapObjectIcon>();
            Map map = Singleton<Game.Main>.Instance.map;
            tk2dSpriteCollectionData collectionData = map.GetCollectionData(mapObject.GetCollectionID());
            CreateIconPartGO(collectionData, ref mapObjectIcon, mapObject, level);
            return mapObjectIcon;
        }

        /// <summary>
        /// An unknown collection logs an error and returns the empty icon, still parented and not
        /// destroyed, so the caller gets a non-null icon with no sprites.
        /// </summary>
        public static MapObjectIcon CreateIcon3(string spriteCollectionName, string spriteName, Transform parent)
        {
            GameObject iconObject = new GameObject("BuildingIcon");
            iconObject.transform.SetParent(parent);
            iconObject.transform.localPosition = Vector3.zero;
            iconObject.transform.localScale = Vector3.one;
            iconObject.layer = parent.gameObject.layer;
            MapObjectIcon mapObjectIcon = iconObject.AddComponent<MapObjectIcon>();
			Map map = Singleton<Map>.Instance;
            tk2dSpriteCollectionData collectionData = map.GetCollectionData(spriteCollectionName);
            if (collectionData == null)
            {
                Debug.LogError("Wrong collection name in custom icon for current quest");
                return mapObjectIcon;
            }
            CreateIconPartGO(collectionData, spriteName, ref mapObjectIcon);
            return mapObjectIcon;
        }

        /// <summary>
        /// Clones the map object under the icon so sprites keep their authored offsets. It then
        /// tracks the sprites of any shared level that lists this level and uses the object's
        /// collection, followed by the level's own sprites except those it ignores for icons.
        /// </summary>
        public static MapObjectIcon CreateIconDublicate(MapObject mapObject, int level, RectTransform parent)
        {
            GameObject iconObject = new GameObject("BuildingIcon");
            iconObject.transform.SetParent(parent);
            iconObject.transform.localPosition = Vector3.zero;
            iconObject.transform.localScale = Vector3.one;
            iconObject.layer = parent.gameObject.layer;
            MapObjectIcon mapObjectIcon = iconObject.AddComponent<MapObjectIcon>();
            GameObject go = UnityEngine.Object.Instantiate<GameObject>(mapObject.gameObject, mapObjectIcon.transform);
            go.name = mapObject.gameObject.name;
            MapObject component = go.GetComponent<MapObject>();
            MapObjectLevel level2 = component.GetLevel(level);
            // Unity's Destroy takes effect at the end of the frame, so the clone's components stay
            // readable for the rest of this method.
            UnityEngine.Object.Destroy(go.GetComponent<MapObjectNavigationGrid>());
            Map map = Singleton<Game.Main>.Instance.map;
            tk2dSpriteCollectionData collectionData = map.GetCollectionData(mapObject.GetCollectionID());
            foreach (MapObjectSharedLevels levels2 in component.sharedLevels)
            {
                if (!Array.Exists<int>(levels2.levels, l => l == level))
                {
                    continue;
                }
                for (int i = 0; i < levels2.sprites.Length; i++)
                {
                    if (collectionData == levels2.sprites[i].Collection)
                    {
                        // Keeps the shared level's x offset but sets y and z to zero.
                        levels2.transform.localPosition = new Vector3(levels2.transform.localPosition.x, 0f);
                        SetIconSettings(levels2.sprites[i], mapObjectIcon, i);
                    }
                }
            }
            // isOne and oldPos choose the rule in SetPosition. oldPos is the first sprite's local
            // position, taken only when sprite 0 is not ignored; otherwise it stays zero.
            bool isOne = false;
            Vector3 oldPos = Vector3.zero;
            level2.transform.localPosition = Vector3.zero;
            go.transform.localPosition = Vector3.zero;
            if (level2.sprites.Length == 1)
            {
                isOne = true;
            }
            for (int j = 0; j < level2.sprites.Length; j++)
            {
                if (level2.ContainsIgnoreSprite(level2.sprites[j]))
                {
                    continue;
                }
                if (j == 0)
                {
                    oldPos = level2.sprites[j].transform.localPosition;
                }
                // The sorting order is the index within this level's array, so a shared sprite and
                // a level sprite can get the same order.
                SetIconSettings(level2.sprites[j], mapObjectIcon, j);
            }
            SetPosition(isOne, level2, go, oldPos);
            UnityEngine.Object.Destroy(component.hudsTransform);
            // Only components on the level and root objects are removed; the sprites sit on child
            // objects and survive. The clone's scale is then reset to one.
            DestroyAllComponent(level2.gameObject);
            DestroyAllComponent(component.gameObject);
            go.transform.localScale = Vector3.one;
            return mapObjectIcon;
        }

        /// <summary>
        /// Removes every component except the Transform, which Unity does not allow to be
        /// destroyed. Child objects are untouched.
        /// </summary>
        public static void DestroyAllComponent(GameObject go)
        {
            IEnumerable<Component> enumerable = go.GetComponents<Component>().AsEnumerable<Component>();
            foreach (Component component in enumerable)
            {
                if (component is Transform)
                {
                    continue;
                }
                UnityEngine.Object.Destroy(component);
            }
        }

        /// <summary>
        /// Returns null when the description has no Id or no map object matches it; otherwise
        /// builds a fresh-sprite icon for the described level.
        /// </summary>
        public static MapObjectIcon CreateQuestIcon(BuildingDescription buildingInfo, Transform rootTransform)
        {
            if (string.IsNullOrEmpty(buildingInfo.Id))
            {
                return null;
            }
            MapObject item = Singleton<Map>.Instance.MapObjectsController.FindObject(buildingInfo.Id);
            if (item == null)
            {
                return null;
            }
			return CreateIcon2(item, buildingInfo.Level, rootTransform);
        }

        /// <summary>
        /// Same lookup as CreateQuestIcon, but always at level 1.
        /// </summary>
        public static MapObjectIcon CreateDecorationIcon(string identifier, Transform rootTransform)
        {
            if (string.IsNullOrEmpty(identifier))
            {
                return null;
            }
            MapObject item = Singleton<Map>.Instance.MapObjectsController.FindObject(identifier);
            if (item == null)
            {
                return null;
            }
			return CreateIcon2(item, 1, rootTransform);
        }

        /// <summary>
        /// An authored customPosition wins. With a single sprite, the level, the clone and the
        /// sprite all go to the origin. Otherwise the clone moves by minus the first sprite's
        /// offset: oldPos (0.5, 1.2) leaves the clone at (-0.5, -1.2), which puts that sprite at
        /// the icon's centre.
        /// </summary>
        private static void SetPosition(bool isOne, MapObjectLevel mol, GameObject dup, Vector3 oldPos)
        {
            if (mol.customIconPosition)
            {
                dup.transform.localPosition = (Vector3) mol.customPosition;
            }
            else if (isOne)
            {
                mol.transform.localPosition = Vector3.zero;
                dup.transform.localPosition = Vector3.zero;
                mol.sprites[0].transform.localPosition = Vector3.zero;
            }
            else
            {
                dup.transform.localPosition -= oldPos;
            }
        }

        /// <summary>
        /// Puts the sprite on the icon's layer with a white tint, sorting layer ID 0 and an order
        /// equal to index. Only tk2dSprite instances are tracked, so other tk2dBaseSprite kinds
        /// still render but the static helpers skip them.
        /// </summary>
        private static void SetIconSettings(tk2dBaseSprite sprite, MapObjectIcon mapObjectIcon, int index)
        {
            sprite.gameObject.layer = mapObjectIcon.gameObject.layer;
            sprite.color = Color.white;
            Renderer component = sprite.GetComponent<Renderer>();
            component.sortingLayerID = 0;
            sprite.SortingOrder = index;
            sprite.transform.localScale = sprite.transform.localScale;
            sprite.scale = sprite.scale;
            if (sprite is tk2dSprite)
            {
                mapObjectIcon.sprite2.Add((tk2dSprite) sprite);
            }
        }

        private static void CreateIconPartGO(tk2dSpriteCollectionData spriteCollection, string spriteName, ref MapObjectIcon mapObjectIcon)
        {
            GameObject gameObject = new GameObject("SpriteID_" + spriteName);
            gameObject.transform.SetParent(mapObjectIcon.gameObject.transform);
            gameObject.transform.localPosition = Vector3.zero;
            gameObject.transform.localScale = Vector3.one;
            gameObject.layer = mapObjectIcon.gameObject.layer;
            tk2dSprite sprite = gameObject.AddComponent<tk2dSprite>();
            sprite.SetSprite(spriteCollection, spriteName);
            mapObjectIcon.sprite2.Add(sprite);
        }

        /// <summary>
        /// Gathers sprite IDs in order: first the level's sprites in this collection whose names
        /// don't start with "Road", then the matching sprites of each shared level that lists this
        /// level. A repeated ID yields a repeated sprite, and an empty list leaves the icon without
        /// children.
        /// </summary>
        private static void CreateIconPartGO(tk2dSpriteCollectionData spriteCollection, ref MapObjectIcon mapObjectIcon, MapObject mapObject, int level)
        {
            List<int> list = new List<int>();
            MapObjectLevel objectLevel = mapObject.GetLevel(level);
            foreach (tk2dBaseSprite sprite in objectLevel.sprites)
            {
                if ((spriteCollection == sprite.Collection) && !sprite.name.StartsWith("Road"))
                {
                    list.Add(sprite.spriteId);
                }
            }
            foreach (MapObjectSharedLevels levels2 in mapObject.sharedLevels)
            {
                if (!Array.Exists<int>(levels2.levels, l => l == level))
                {
                    continue;
                }
                foreach (tk2dBaseSprite sprite2 in levels2.sprites)
                {
                    if (spriteCollection == sprite2.Collection)
                    {
                        list.Add(sprite2.spriteId);
                    }
                }
            }
            if (list.Count == 0)
            {
                return;
            }
            // Each part sits 0.1 lower in z than the one before (0, -0.1, -0.2, ...), so gathering
            // order sets depth.
            float z = 0f;
            foreach (int spriteId in list)
            {
                GameObject spriteObject = new GameObject(String.Format("SpriteID_{0}", spriteId));
                spriteObject.transform.SetParent(mapObjectIcon.gameObject.transform);
                spriteObject.transform.localPosition = new Vector3(0f, 0f, z);
                spriteObject.transform.localScale = Vector3.one;
                spriteObject.layer = mapObjectIcon.gameObject.layer;
                tk2dSprite sprite3 = spriteObject.AddComponent<tk2dSprite>();
                sprite3.SetSprite(spriteCollection, spriteId);
                mapObjectIcon.sprite2.Add(sprite3);
                z -= 0.1f;
            }
        }

        /// <summary>
        /// Accepts null, and Unity's null check also treats an already destroyed icon as null. The
        /// sprite objects are destroyed, the list is cleared, and then the icon object is
        /// destroyed.
        /// </summary>
        public static void ClearIcon(MapObjectIcon icon)
        {
            if (icon == null)
            {
                return;
            }
            if (icon.sprite2.Count != 0)
            {
                for (int i = 0; i < icon.sprite2.Count; i++)
                {
                    UnityEngine.Object.Destroy(icon.sprite2[i].gameObject);
                }
                icon.sprite2.Clear();
            }
            UnityEngine.Object.Destroy(icon.gameObject);
        }
    }
}
