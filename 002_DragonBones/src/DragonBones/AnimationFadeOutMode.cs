/*
 * Which animation states are faded out when another one starts playing.
 */
namespace DragonBones
{
    public enum AnimationFadeOutMode
    {
        None = 0,
        SameLayer = 1,
        SameGroup = 2,
        SameLayerAndGroup = 3,
        All = 4,
        Single = 5
    }
}
