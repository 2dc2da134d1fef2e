using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the game as the host does: the server stand-in in process on a free loopback port, a fresh
/// scene with the game's start object, frames driven by the test.
/// </summary>
public static class GameRun
{
    static GameServer.Server server;

    public static GameServer.Server Server
    {
        get
        {
            if (server == null)
            {
                Environment.SetEnvironmentVariable("FARM_PREFS_DIR", Path.Combine(Path.GetTempPath(), "farm-tests-" + Environment.ProcessId));
                server = new GameServer.Server(0);
                server.Start();
                Environment.SetEnvironmentVariable("FARM_SERVER_URL", server.Url);
            }
            return server;
        }
    }

    /// <summary>
    /// An empty scene and none of the game's singletons, as a new process; with no saved values
    /// either, as on a new device.
    /// </summary>
    public static void Clear(bool keepPrefs = false)
    {
        _ = Server;
        Engine.Reset();
        if (!keepPrefs)
            PlayerPrefs.DeleteAll();
        foreach (Type type in typeof(HttpManager).Assembly.GetTypes())
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (field.FieldType == type && !field.IsLiteral && !field.IsInitOnly && field.Name.ToLower() == "instance")
                    field.SetValue(null, null);
            }
        }
    }

    /// <summary>
    /// The game's start on a new device (or, with keepDevice, a second start of the last one),
    /// run until the login's requests are answered and the main screen is up. Unless guide is
    /// true, the newbie guide is marked done first, as after a player's first start.
    /// </summary>
    public static void Start(bool keepDevice = false, bool guide = false)
    {
        Clear(keepDevice);
        if (!guide)
            PlayerPrefs.SetInt("newbieGuideFlag", 1);
        new GameObject("GameStart").AddComponent<GameStart>();
        Engine.Settle();
    }

    public static GameServer.User User
    {
        get { return Server.FindUser(PlayerInfo.Instance.divceID); }
    }
}
