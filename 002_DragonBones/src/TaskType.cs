/// <summary>
/// Server task type ids the game asks for by name; the daily reward rows are type 18.
/// </summary>
public enum TaskType
{
    Daily_Reward_Task = 18
}
