/// <summary>
/// Main base panel views, either the main view or the stage view.
/// </summary>
public enum MainBasePanelType
{
    Main = 0,
    Stage = 1
}
