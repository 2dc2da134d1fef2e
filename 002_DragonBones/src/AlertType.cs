/// <summary>
/// Alert button layouts: single Ok, Ok with Cancel, or Yes with No.
/// </summary>
public enum AlertType
{
    Ok = 0,
    OkCancel = 1,
    YesNo = 2
}
