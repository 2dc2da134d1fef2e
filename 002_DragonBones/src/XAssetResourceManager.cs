using UnityEngine;

/// <summary>
/// Loads assets by their path under Assets/ (with extension) through the XAsset loader.
/// </summary>
public class XAssetResourceManager
{
    private static XAssetResourceManager instance;
    public static XAssetResourceManager Instance {
        get
        {
            if (instance == null)
                instance = new XAssetResourceManager();
            return instance;
        }
    }

    XAssetResourceManager()
    {
    }

    public TextAsset GetTextAsset(string path)
    {
        return libx.Assets.LoadAsset(path, typeof(TextAsset)).asset as TextAsset;
    }

    public Sprite GetSprite(string path)
    {
        return libx.Assets.LoadAsset(path, typeof(Sprite)).asset as Sprite;
    }
}
