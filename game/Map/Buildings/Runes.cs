/*
 * Animates a strip that sweeps across a sprite by moving clip rectangles. The main sprite shows a
 * band `width` wide, and on each side a copy of the sprite whose vertex alpha fades shows a band
 * `fadeWidth` wide. Each sweep moves the position from -1 to 1 over `time` seconds after a random
 * extra delay, then starts again; disabling the object stops it.
 */
using System;
using UnityEngine;

namespace Map.Buildings
{
    public class Runes : MonoBehaviour
    {
        public tk2dClippedSprite sprite;
        public tk2dColoredClippedSprite spriteLeft;
        public tk2dColoredClippedSprite spriteRight;
        public bool horizontal = true;
        public float time = 10;
        public float delay = 2;
        public float randomDelay = 1;
        public float width = 0.1f;
        public float fadeWidth = 0.05f;

        Tween.Base tween;

        void Awake()
        {
            // The fade copies take the main sprite's image, sorting layer and order, so all three
            // draw together.
            int layer = sprite.GetComponent<Renderer>().sortingLayerID;
            spriteLeft.SetSprite(sprite.Collection, sprite.spriteId);
            spriteLeft.GetComponent<Renderer>().sortingLayerID = layer;
            spriteLeft.SortingOrder = sprite.SortingOrder;
            // The two copies get opposite alpha patterns, so each fades between transparent and
            // opaque in the opposite direction.
            spriteLeft.verticesColors = new Color32[] {
                new Color32 (0xFF, 0xFF, 0xFF, 0x00),
                new Color32 (0xFF, 0xFF, 0xFF, 0xFF),
                new Color32 (0xFF, 0xFF, 0xFF, 0x00),
                new Color32 (0xFF, 0xFF, 0xFF, 0xFF)
            };
            spriteRight.SetSprite(sprite.Collection, sprite.spriteId);
            spriteRight.GetComponent<Renderer>().sortingLayerID = layer;
            spriteRight.SortingOrder = sprite.SortingOrder;
            spriteRight.verticesColors = new Color32[] {
                new Color32 (0xFF, 0xFF, 0xFF, 0xFF),
                new Color32 (0xFF, 0xFF, 0xFF, 0x00),
                new Color32 (0xFF, 0xFF, 0xFF, 0xFF),
                new Color32 (0xFF, 0xFF, 0xFF, 0x00)
            };
            // Starts at -1, so the strip from -1 to -0.9 lies outside the sprite before the first
            // sweep.
            UpdateClipRegion(-1);
        }

        void OnEnable()
        {
            float delay = this.delay + UnityEngine.Random.Range(0, randomDelay);
            // OnComplete calls OnEnable again, so sweeps repeat with a fresh delay, such as 2 plus
            // up to 1 second.
            tween = Tween.Value(time, delay).From(-1).To(1).OnUpdate(UpdateClipRegion).OnComplete(OnEnable).Start();
        }

        void OnDisable()
        {
            if (tween != null)
            {
                tween.Stop();
            }

            tween = null;
        }

        void UpdateClipRegion(float f)
        {
            if (horizontal)
            {
                // The strip runs from f to f + width, with a fade piece on each side; f 0.5 gives
                // a strip from 0.5 to 0.6 and fades from 0.45 to 0.5 and from 0.6 to 0.65.
                sprite.ClipRect = new Rect(f, 0, width, 1);
                spriteLeft.ClipRect = new Rect(f - fadeWidth, 0, fadeWidth, 1);
                spriteRight.ClipRect = new Rect(f + width, 0, fadeWidth, 1);
            }
            else
            {
                sprite.ClipRect = new Rect(0, f, 1, width);
                spriteLeft.ClipRect = new Rect(0, f - fadeWidth, 1, fadeWidth);
                spriteRight.ClipRect = new Rect(0, f + width, 1, fadeWidth);
            }
        }
    }
}
