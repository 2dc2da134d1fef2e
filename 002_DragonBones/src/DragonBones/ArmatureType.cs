/*
 * Armature kinds, with -1 meaning none and the real kinds starting at 0.
 */
namespace DragonBones
{
    public enum ArmatureType
    {
        None = -1,
        Armature = 0,
        MovieClip = 1,
        Stage = 2
    }
}
