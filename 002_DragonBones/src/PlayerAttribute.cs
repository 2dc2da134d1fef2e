/// <summary>
/// Prop ids of the player's attributes; gold is prop 2, the id the gold rewards carry.
/// </summary>
public static class PlayerAttribute
{
    public const int Gold = 2;
}
