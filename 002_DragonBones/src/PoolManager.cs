using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pool of objects made from prefabs under Resources (path without extension). A returned object
/// is deactivated and parked under the pool's own object until GetObject hands it out again.
/// </summary>
public class PoolManager : MonoBehaviour
{
    private static PoolManager instance;
    /// <summary>
    /// Made on first use when the scene holds none.
    /// </summary>
    public static PoolManager Instance {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("PoolManager");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<PoolManager>();
            }
            return instance;
        }
    }

    Dictionary<string, List<GameObject>> poolDic = new Dictionary<string, List<GameObject>>();
    Dictionary<GameObject, string> pathDic = new Dictionary<GameObject, string>();
    // Returned objects move under the pool at its next Update, so a caller returning a parent's
    // children in a loop over childCount sees the count stay put.
    List<GameObject> parkList = new List<GameObject>();

    protected virtual void Awake()
    {
        instance = this;
    }

    protected virtual GameObject LoadPrefab(string path)
    {
        return Resources.Load(path, typeof(GameObject)) as GameObject;
    }

    void Update()
    {
        for (int i = 0; i < parkList.Count; i++)
        {
            if (parkList[i] != null && !parkList[i].activeSelf)
                parkList[i].transform.SetParent(transform, false);
        }
        parkList.Clear();
    }

    /// <summary>
    /// An active instance at the scene root, named like its prefab; the caller parents it.
    /// </summary>
    public GameObject GetObject(string path)
    {
        GameObject obj = null;
        if (poolDic.ContainsKey(path))
        {
            List<GameObject> list = poolDic[path];
            while (obj == null && list.Count > 0)
            {
                obj = list[list.Count - 1];
                list.RemoveAt(list.Count - 1);
            }
        }
        if (obj == null)
        {
            GameObject prefab = LoadPrefab(path);
            obj = Instantiate(prefab);
            obj.name = prefab.name;
            pathDic[obj] = path;
        }
        obj.transform.SetParent(null);
        obj.SetActive(true);
        return obj;
    }

    /// <summary>
    /// Deactivates the object; one this pool made is parked for GetObject, any other is only
    /// deactivated.
    /// </summary>
    public void ReturnObject(GameObject obj)
    {
        obj.SetActive(false);
        if (!pathDic.ContainsKey(obj))
            return;
        string path = pathDic[obj];
        if (!poolDic.ContainsKey(path))
            poolDic[path] = new List<GameObject>();
        if (poolDic[path].Contains(obj))
            return;
        poolDic[path].Add(obj);
        parkList.Add(obj);
    }

    /// <summary>
    /// Destroys the parked objects and forgets every object handed out.
    /// </summary>
    public void ClearAll()
    {
        foreach (List<GameObject> list in poolDic.Values)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i] != null)
                    Destroy(list[i]);
            }
        }
        poolDic.Clear();
        pathDic.Clear();
        parkList.Clear();
    }
}
