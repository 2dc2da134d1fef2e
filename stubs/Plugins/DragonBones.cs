// Stand-in for the DragonBones Unity runtime's armature component and slot (no skeletal drawing here).
using System.Collections.Generic;
using UnityEngine;

namespace DragonBones
{
    /// <summary>
    /// An armature on a GameObject; its animation records what was played.
    /// </summary>
    public class UnityArmatureComponent : MonoBehaviour
    {
        ArmatureAnimation armatureAnimation;

        public ArmatureAnimation animation
        {
            get
            {
                if (armatureAnimation == null) armatureAnimation = new ArmatureAnimation();
                return armatureAnimation;
            }
        }
    }

    /// <summary>
    /// DragonBones' Animation (renamed: UnityEngine.Animation is used beside `using DragonBones`).
    /// Play(name, playTimes): playTimes 0 loops forever.
    /// </summary>
    public class ArmatureAnimation
    {
        public readonly List<AnimationState> played = new List<AnimationState>();

        public string lastAnimationName { get { return played.Count == 0 ? null : played[played.Count - 1].name; } }

        public AnimationState Play(string animationName = null, int playTimes = -1)
        {
            AnimationState state = new AnimationState { name = animationName, playTimes = playTimes };
            played.Add(state);
            return state;
        }
    }

    public class AnimationState
    {
        public string name;
        public int playTimes;
    }

    public class UnitySlot
    {
    }
}
