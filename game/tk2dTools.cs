using UnityEngine;

/// <summary>Alpha of a 2D Toolkit sprite, keeping its tint.</summary>
public static class tk2dTools
{
    public static void SetAlpha(tk2dBaseSprite sprite, float alpha)
    {
        if (sprite == null) return;
        Color c = sprite.color;
        c.a = alpha;
        sprite.color = c;
    }

    public static float GetAlpha(tk2dBaseSprite sprite)
    {
        return sprite == null ? 0f : sprite.color.a;
    }
}
