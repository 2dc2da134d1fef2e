/*
 * Holds a proxy UnitySlot with lists of slots and Unity CombineInstance entries.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DragonBones
{
    public struct CombineMeshInfo
    {
        public UnitySlot proxySlot;
        public List<CombineInstance> combines;
        public List<UnitySlot> slots;
    }
}
