// Stand-in for 2D Toolkit (tk2d): sprite collections with named sprite definitions, and the sprites that show one of them (state only; nothing is drawn).
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class tk2dSpriteDefinition
{
    public string name = "";
    // [0] is the centre and [1] the size, in local units at scale 1; untrimmed includes the transparent border.
    public Vector3[] boundsData = { Vector3.zero, Vector3.zero };
    public Vector3[] untrimmedBoundsData = { Vector3.zero, Vector3.zero };
    public Material material;

    public tk2dSpriteDefinition() { }
    public tk2dSpriteDefinition(string name, Vector3 center, Vector3 size)
    {
        this.name = name ?? "";
        boundsData = new[] { center, size };
        untrimmedBoundsData = new[] { center, size };
    }

    public bool Valid { get { return name.Length != 0; } }
    public Bounds GetBounds() { return new Bounds(boundsData[0], boundsData[1]); }
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
    public string spriteCollectionName = "";
    public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];
    public Material[] materials = new Material[0];
    public Texture[] textures = new Texture[0];

    public int Count { get { return spriteDefinitions.Length; } }

    public bool IsValidSpriteId(int id) { return id >= 0 && id < spriteDefinitions.Length && spriteDefinitions[id] != null && spriteDefinitions[id].Valid; }

    // The id of the first definition with that name, or -1.
    public int GetSpriteIdByName(string name) { return GetSpriteIdByName(name, -1); }
    public int GetSpriteIdByName(string name, int defaultValue)
    {
        for (int i = 0; i < spriteDefinitions.Length; i++)
            if (spriteDefinitions[i] != null && spriteDefinitions[i].Valid && spriteDefinitions[i].name == name) return i;
        return defaultValue;
    }
}

// The sprite shows one definition of its collection; colour, scale and sorting order are kept, sorting going to its MeshRenderer.
[RequireComponent(typeof(MeshRenderer))]
public abstract class tk2dBaseSprite : MonoBehaviour, tk2dRuntime.ISpriteCollectionForceBuild
{
    [SerializeField] tk2dSpriteCollectionData collection;
    [SerializeField] int _spriteId;
    [SerializeField] Color _color = Color.white;
    [SerializeField] Vector3 _scale = Vector3.one;
    [SerializeField] int _sortingOrder;

    public tk2dSpriteCollectionData Collection { get { return collection; } set { collection = value; } }

    public int spriteId
    {
        get { return _spriteId; }
        set
        {
            if (collection != null && !collection.IsValidSpriteId(value)) { Debug.LogError("tk2d: sprite id " + value + " is not in collection " + collection.spriteCollectionName, this); return; }
            _spriteId = value;
        }
    }

    public tk2dSpriteDefinition CurrentSprite { get { return collection != null && collection.IsValidSpriteId(_spriteId) ? collection.spriteDefinitions[_spriteId] : null; } }

    public Color color { get { return _color; } set { _color = value; } }
    public Vector3 scale { get { return _scale; } set { _scale = value; } }
    public bool FlipX { get { return _scale.x < 0f; } set { _scale.x = value ? -Mathf.Abs(_scale.x) : Mathf.Abs(_scale.x); } }

    public int SortingOrder
    {
        get { Renderer r = GetComponent<Renderer>(); return r != null ? r.sortingOrder : _sortingOrder; }
        set { _sortingOrder = value; Renderer r = GetComponent<Renderer>(); if (r != null) r.sortingOrder = value; }
    }

    // The alpha of the sprite colour.
    public float GetAlpha() { return _color.a; }
    public void SetAlpha(float alpha) { _color.a = alpha; }

    // The 2D physics shapes of the sprite: the polygon colliders on its object.
    public PolygonCollider2D[] polygonCollider2D { get { return GetComponents<PolygonCollider2D>(); } }

    public void SetSprite(int newSpriteId) { spriteId = newSpriteId; }

    // An unknown name is reported and the current sprite kept.
    public bool SetSprite(string spriteName)
    {
        int id = collection != null ? collection.GetSpriteIdByName(spriteName) : -1;
        if (id < 0) { Debug.LogError("tk2d: sprite '" + spriteName + "' not found in collection " + (collection != null ? collection.spriteCollectionName : "(none)"), this); return false; }
        _spriteId = id;
        return true;
    }

    public bool SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
    {
        if (newCollection == null || !newCollection.IsValidSpriteId(newSpriteId)) { Debug.LogError("tk2d: sprite id " + newSpriteId + " is not in the given collection", this); return false; }
        collection = newCollection;
        _spriteId = newSpriteId;
        return true;
    }

    public bool SetSprite(tk2dSpriteCollectionData newCollection, string spriteName)
    {
        int id = newCollection != null ? newCollection.GetSpriteIdByName(spriteName) : -1;
        if (id < 0) { Debug.LogError("tk2d: sprite '" + spriteName + "' not found in the given collection", this); return false; }
        collection = newCollection;
        _spriteId = id;
        return true;
    }

    // Local bounds of the current sprite with the sprite scale applied (flips mirror the centre).
    public Bounds GetBounds() { return Scaled(CurrentSprite?.GetBounds()); }
    Bounds Scaled(Bounds? b)
    {
        if (b == null) return new Bounds(Vector3.zero, Vector3.zero);
        Vector3 c = Vector3.Scale(b.Value.center, _scale);
        Vector3 s = Vector3.Scale(b.Value.size, new Vector3(Mathf.Abs(_scale.x), Mathf.Abs(_scale.y), Mathf.Abs(_scale.z)));
        return new Bounds(c, s);
    }

    public bool UsesSpriteCollection(tk2dSpriteCollectionData spriteCollection) { return collection == spriteCollection; }
    public virtual void ForceBuild() { }
}

public class tk2dSprite : tk2dBaseSprite
{
    // Scales the sprite evenly so its untrimmed size fits a box of the given width and height (flips are kept).
    public void SetBoundsAndScaleRatio(Vector2 box)
    {
        tk2dSpriteDefinition def = CurrentSprite;
        if (def == null) return;
        Vector3 size = def.untrimmedBoundsData[1];
        if (size.x <= 0f || size.y <= 0f) return;
        float k = Mathf.Min(box.x / size.x, box.y / size.y);
        Vector3 s = scale;
        scale = new Vector3(Mathf.Sign(s.x) * k, Mathf.Sign(s.y) * k, s.z);
    }
}

// A sprite of which only the ClipRect part (0..1 across the sprite) is shown.
public class tk2dClippedSprite : tk2dBaseSprite
{
    [SerializeField] Rect _clipRect = new Rect(0f, 0f, 1f, 1f);
    public Rect ClipRect { get { return _clipRect; } set { _clipRect = value; } }
}

// A clipped sprite with a colour per corner vertex.
public class tk2dColoredClippedSprite : tk2dClippedSprite
{
    [SerializeField] Color32[] _verticesColors = new Color32[0];
    public Color32[] verticesColors { get { return _verticesColors; } set { _verticesColors = value ?? new Color32[0]; } }
}

[RequireComponent(typeof(MeshRenderer))]
public class tk2dTextMesh : MonoBehaviour
{
    [SerializeField] string _text = "";
    public string text { get { return _text; } set { _text = value ?? ""; } }
}

namespace tk2dRuntime.TileMap
{
    // The game imports this namespace but uses none of its types.
    static class NamespaceInUse { }
}
