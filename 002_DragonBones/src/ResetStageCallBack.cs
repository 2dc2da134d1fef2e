/// <summary>
/// Callback type with no arguments, run when a stage is reset.
/// </summary>
public delegate void ResetStageCallBack();
