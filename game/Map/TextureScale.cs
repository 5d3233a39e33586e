/*
 * Works on the texture's 32-bit pixel array in memory, then replaces the texture's contents with
 * the new grid and uploads it.
 */
using UnityEngine;

namespace Map
{
    // Resizes a readable texture in place, each new pixel blended from the four nearest source
    // pixels (the screenshot is cut to the requested size with it).
    public static class TextureScale
    {
        public static void Bilinear(Texture2D texture, int newWidth, int newHeight)
        {
            int width = texture.width, height = texture.height;
            Color32[] source = texture.GetPixels32();
            Color32[] result = new Color32[newWidth * newHeight];
            // Maps the first and last source pixels onto the first and last new ones. Going from 4
            // wide to 7 wide gives ratio 0.5, so x = 3 samples 1.5, half of pixel 1 and half of
            // pixel 2. A new width of 1 reads only column 0.
            float ratioX = newWidth > 1 ? (width - 1f) / (newWidth - 1f) : 0f;
            float ratioY = newHeight > 1 ? (height - 1f) / (newHeight - 1f) : 0f;
            for (int y = 0; y < newHeight; y++)
            {
                float sy = y * ratioY;
                // Clamped so the last row or column never reads past the edge.
                int y0 = (int)sy, y1 = Mathf.Min(y0 + 1, height - 1);
                float fy = sy - y0;
                for (int x = 0; x < newWidth; x++)
                {
                    float sx = x * ratioX;
                    int x0 = (int)sx, x1 = Mathf.Min(x0 + 1, width - 1);
                    float fx = sx - x0;
                    Color32 top = Color32.Lerp(source[y0 * width + x0], source[y0 * width + x1], fx);
                    Color32 bottom = Color32.Lerp(source[y1 * width + x0], source[y1 * width + x1], fx);
                    result[y * newWidth + x] = Color32.Lerp(top, bottom, fy);
                }
            }
            // All sampling is done before Resize, which changes the texture's size and contents.
            texture.Resize(newWidth, newHeight);
            texture.SetPixels32(0, 0, newWidth, newHeight, result);
            texture.Apply();
        }
    }
}
