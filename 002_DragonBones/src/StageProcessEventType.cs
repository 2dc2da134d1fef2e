/// <summary>
/// Stage events: spawning normal, elite or boss enemies, or showing a warning.
/// </summary>
public enum StageProcessEventType
{
    None = 0,
    GenerateEnemy = 1,
    GenerateElite = 2,
    GenerateBoss = 3,
    ShowWarning = 4
}
