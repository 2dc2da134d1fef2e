using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Loads the hot-update assembly FarmHotUpdate.dll into the ILRuntime domain at start (path from
/// FARM_HOTUPDATE_DLL, else beside the game) and calls FarmHotUpdate.TestClass.Test. Must run before
/// any ILRuntimeClassBind wakes up.
/// </summary>
public class ILRuntimeManager : MonoBehaviour
{
    public static ILRuntimeManager Instance;

    public ILRuntime.Runtime.Enviorment.AppDomain appDomain;

    void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(this);

        appDomain = new ILRuntime.Runtime.Enviorment.AppDomain();
        LoadHotFixAssembly();
    }

    void LoadHotFixAssembly()
    {
        string dllPath = Environment.GetEnvironmentVariable("FARM_HOTUPDATE_DLL");
        if (string.IsNullOrEmpty(dllPath))
        {
            dllPath = Path.Combine(AppContext.BaseDirectory, "FarmHotUpdate.dll");
        }
        if (!File.Exists(dllPath))
        {
            Debug.LogError("ILRuntimeManager: hot-update dll not found: " + dllPath);
            return;
        }
        using (FileStream fs = File.OpenRead(dllPath))
        {
            appDomain.LoadAssembly(fs);
        }
        OnHotFixLoaded();
    }

    void OnHotFixLoaded()
    {
        appDomain.Invoke("FarmHotUpdate.TestClass", "Test", null, null);
    }
}
