/*
 * Node kinds Normal, Zone and Share; Normal is 0 and so the default.
 */
namespace Transfer.Worker
{
    /// <summary>
    /// 节点类型
    /// </summary>
    internal enum NodeType
    {
        Normal = 0,
        Zone = 1,
        Share = 2
    }
}
