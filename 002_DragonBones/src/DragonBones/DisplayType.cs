/*
 * Display kinds for a slot, with -1 meaning none and the kinds numbered from 0.
 */
namespace DragonBones
{
    public enum DisplayType
    {
        None = -1,
        Image = 0,
        Armature = 1,
        Mesh = 2,
        BoundingBox = 3,
        Path = 4
    }
}
