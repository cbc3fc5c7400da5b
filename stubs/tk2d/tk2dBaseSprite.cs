// Stand-in for 2D Toolkit's tk2dBaseSprite: no drawing; keeps collection, sprite id, color and scale, and sizes from the sprite definition.
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public abstract class tk2dBaseSprite : MonoBehaviour
{
    [SerializeField] protected tk2dSpriteCollectionData collection;
    [SerializeField] protected int _spriteId;
    [SerializeField] protected Color _color = Color.white;
    [SerializeField] protected Vector3 _scale = Vector3.one;

    public tk2dSpriteCollectionData Collection
    {
        get { return collection; }
        set { collection = value; }
    }

    /// <summary>An id outside the collection is kept as given (e.g. -1 from an unknown name) and logged.</summary>
    public int spriteId
    {
        get { return _spriteId; }
        set
        {
            if (collection != null && !collection.IsValidSpriteId(value))
            {
                Debug.LogWarning(name + ": sprite id " + value + " is not in collection " + collection.name);
            }
            _spriteId = value;
        }
    }

    /// <summary>The definition of the current sprite, or null without a collection or with an invalid id.</summary>
    public tk2dSpriteDefinition CurrentSprite
    {
        get { return collection != null && collection.IsValidSpriteId(_spriteId) ? collection.spriteDefinitions[_spriteId] : null; }
    }

    public Color color { get { return _color; } set { _color = value; } }
    public Vector3 scale { get { return _scale; } set { _scale = value; } }

    /// <summary>Returns false (and logs) when the collection has no sprite of that name; the sprite is then unchanged.</summary>
    public bool SetSprite(string spriteName)
    {
        int id = collection != null ? collection.GetSpriteIdByName(spriteName) : -1;
        if (id < 0)
        {
            Debug.LogWarning(name + ": SetSprite - sprite '" + spriteName + "' not found in collection");
            return false;
        }
        spriteId = id;
        return true;
    }

    public bool SetSprite(tk2dSpriteCollectionData newCollection, string spriteName)
    {
        collection = newCollection;
        return SetSprite(spriteName);
    }

    /// <summary>The id of a sprite in this sprite's collection, -1 if unknown.</summary>
    public int GetSpriteIdByName(string spriteName)
    {
        return collection != null ? collection.GetSpriteIdByName(spriteName) : -1;
    }

    /// <summary>The untrimmed size of the current sprite's source (1x1 without a definition).</summary>
    public Vector2 GetSourcePixelSize()
    {
        tk2dSpriteDefinition def = CurrentSprite;
        return def != null ? def.size : Vector2.one;
    }

    /// <summary>Unscaled size of the drawn quad; sliced and tiled sprites use their dimensions.</summary>
    protected virtual Vector2 UnscaledSize { get { return GetSourcePixelSize(); } }

    /// <summary>Local-space bounds of the sprite, centred on its origin, times scale.</summary>
    public Bounds GetBounds()
    {
        Vector2 s = UnscaledSize;
        return new Bounds(Vector3.zero, new Vector3(Mathf.Abs(s.x * _scale.x), Mathf.Abs(s.y * _scale.y), 0f));
    }
}
