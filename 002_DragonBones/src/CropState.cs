/// <summary>
/// Crop plot states from empty through seed, plant and fruit, plus locked.
/// </summary>
public enum CropState
{
    None = 0,
    Seed = 1,
    Plant = 2,
    Fruit = 3,
    Locked = 4
}
