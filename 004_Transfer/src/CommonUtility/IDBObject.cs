/*
 * Supplies the table name that Helper's count and list queries put into their SQL.
 */
namespace CommonUtility
{
    /// <summary>
    /// DBObject基础接口
    /// </summary>
    public interface IDBObject
    {
        string TableName { get; }
    }
}
