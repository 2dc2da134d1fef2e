using UnityEngine;

/// <summary>
/// Pool of objects made from prefabs loaded through XAsset (path under Assets/ with extension),
/// pooled the way PoolManager pools Resources prefabs.
/// </summary>
public class XAssetPoolManager : PoolManager
{
    private static XAssetPoolManager instance;
    /// <summary>
    /// Made on first use when the scene holds none.
    /// </summary>
    public static new XAssetPoolManager Instance {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("XAssetPoolManager");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<XAssetPoolManager>();
            }
            return instance;
        }
    }

    protected override void Awake()
    {
        instance = this;
    }

    protected override GameObject LoadPrefab(string path)
    {
        return libx.Assets.LoadAsset(path, typeof(GameObject)).asset as GameObject;
    }
}
