// Stand-in for 2D Toolkit's tk2dSpriteCollectionData: no art; a collection knows the sprite names (and sizes) given to it.
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour
{
    /// <summary>The sprites; a sprite id is an index into this array.</summary>
    public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];

    /// <summary>Makes a collection (on its own GameObject that survives scene loads) holding these sprite names.</summary>
    public static tk2dSpriteCollectionData Create(string collectionName, params string[] spriteNames)
    {
        GameObject go = new GameObject(collectionName);
        Object.DontDestroyOnLoad(go);
        tk2dSpriteCollectionData data = go.AddComponent<tk2dSpriteCollectionData>();
        foreach (string n in spriteNames)
        {
            data.AddSprite(n, Vector2.one);
        }
        return data;
    }

    /// <summary>Appends a sprite and returns its id.</summary>
    public int AddSprite(string spriteName, Vector2 size)
    {
        List<tk2dSpriteDefinition> list = new List<tk2dSpriteDefinition>(spriteDefinitions);
        list.Add(new tk2dSpriteDefinition(spriteName, size));
        spriteDefinitions = list.ToArray();
        return spriteDefinitions.Length - 1;
    }

    /// <summary>The id of the named sprite, or -1 when the collection has no such sprite.</summary>
    public int GetSpriteIdByName(string name)
    {
        return GetSpriteIdByName(name, -1);
    }

    public int GetSpriteIdByName(string name, int defaultValue)
    {
        for (int i = 0; i < spriteDefinitions.Length; i++)
        {
            if (spriteDefinitions[i] != null && spriteDefinitions[i].name == name)
            {
                return i;
            }
        }
        return defaultValue;
    }

    public bool IsValidSpriteId(int id)
    {
        return id >= 0 && id < spriteDefinitions.Length;
    }
}
