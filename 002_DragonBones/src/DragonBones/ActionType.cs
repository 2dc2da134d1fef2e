namespace DragonBones
#region internal
{
    /// <summary>
    /// - Bone actions off line pattern. It is used to describe the action type of the action data.
    /// </summary>
    /// <version>DragonBones 4.5</version>
    /// <language>en_US</language>
    /// <summary>
    /// - 骨骼动作离线模式。 用于描述动作数据的动作类型。
    /// </summary>
    /// <version>DragonBones 4.5</version>
    /// <language>zh_CN</language>
    public enum ActionType
    {
        /// <private/>
        Play = 0,
        /// <private/>

        Frame = 10,
        /// <private/>

        Sound = 11
    }
}
#endregion
