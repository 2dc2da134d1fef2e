/*
 * Publishes itself as a static instance on Awake and sets the target frame rate to 60.
 */
using UnityEngine;

/// <summary>
/// 地图管理器
/// </summary>
public class MapManager : MonoBehaviour
{
    public static MapManager Instance;

    public Camera mapCamera;

    public Transform poolReturnedGameObjectContainer;

    private void Awake() {
        // Each later Awake overwrites this, so only the last awakened instance stays reachable.
        Instance = this;
        Application.targetFrameRate = 60;
    }
}
