/// <summary>
/// Task page the daily reward panel asks the server for.
/// </summary>
public enum TaskBusinessType
{
    Daily_Reward = 1
}
