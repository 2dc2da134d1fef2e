/*
 * Wraps Resources.Load behind a lazily created singleton. GetSprite and GetTexture load by path
 * and type, and give null when no asset of that type is found.
 */
using UnityEngine;

/// <summary>
/// Loads assets by their Resources path (no extension).
/// </summary>
public class ResourceManager
{
    private static ResourceManager instance;
    public static ResourceManager Instance {
        get
        {
            if (instance == null)
                instance = new ResourceManager();
            return instance;
        }
    }

    ResourceManager()
    {
    }

    public Sprite GetSprite(string path)
    {
        return Resources.Load(path, typeof(Sprite)) as Sprite;
    }

    public Texture GetTexture(string path)
    {
        return Resources.Load(path, typeof(Texture)) as Texture;
    }
}
