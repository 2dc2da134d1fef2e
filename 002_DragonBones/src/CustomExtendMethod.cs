using System.Collections.Generic;
using UnityEngine;

public static class CustomExtendMethod
{
    /// <summary>
    /// Finds a descendant by name at any depth, inactive ones too, level by level, so the nearest
    /// one wins. Returns null when none has the name.
    /// </summary>
    public static Transform GetChildByName(this Transform trans, string name)
    {
        Queue<Transform> queue = new Queue<Transform>();
        queue.Enqueue(trans);
        while (queue.Count > 0)
        {
            Transform parent = queue.Dequeue();
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform child = parent.GetChild(i);
                if (child.name == name)
                    return child;
                queue.Enqueue(child);
            }
        }
        return null;
    }
}
