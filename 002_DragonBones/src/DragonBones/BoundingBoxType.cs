/*
 * Bounding box shapes, with -1 for none and the shapes numbered from 0.
 */
namespace DragonBones
{
    public enum BoundingBoxType
    {
        None = -1,
        Rectangle = 0,
        Ellipse = 1,
        Polygon = 2
    }
}
