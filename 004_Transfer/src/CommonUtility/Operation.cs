/*
 * Operation kinds; Update is 0, so an unset value means Update.
 */
namespace CommonUtility
{
    /// <summary>
    /// 操作类型
    /// </summary>
    public enum Operation
    {
        Delete = -1,
        Insert = 1,
        Update = 0,
        View = 2
    }
}
