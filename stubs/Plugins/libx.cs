// Stand-in for the libx (xasset) asset loader: loads through the engine stand-in's asset loader.
using System;
using UnityEngine;

namespace libx
{
    public static class Assets
    {
        /// <summary>path is relative to the Assets folder, with its extension.</summary>
        public static AssetRequest LoadAsset(string path, Type type)
        {
            return new AssetRequest { name = path, asset = Engine.LoadAsset(path, type) };
        }
    }

    public class AssetRequest
    {
        public string name;
        public UnityEngine.Object asset;
    }
}
