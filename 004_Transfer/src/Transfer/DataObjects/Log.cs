#pragma warning disable 1591

namespace Transfer.DataObjects
{
    /// <summary>
    /// Log object for mapped table 'Log'.
    /// </summary>
    [System.Serializable]
    public class Log : CommonUtility.IDBObject
    {
        #region Constructors

        public Log() { }

        #endregion

        #region Public Instance Properties

        /// <summary>
        /// Not mapped to a column; one shared instance for all callers.
        /// </summary>
        [ChinaCustoms.Framework.DeluxeWorks.Library.Data.Mapping.NoMappingAttribute]
        public static Log EmptyInstance
        {
            get { return emptyInstance; }
        }

        /// <summary>
        /// Log Time时间
        /// </summary>
        [ChinaCustoms.Framework.DeluxeWorks.Library.Data.Mapping.ORFieldMappingAttribute("LogTime")]
        public System.DateTime LogTime
        {
            get { return logTime; }
            set { logTime = value; }
        }

        /// <summary>
        /// 消息头内容
        /// </summary>
        [ChinaCustoms.Framework.DeluxeWorks.Library.Data.Mapping.ORFieldMappingAttribute("MessageHead")]
        public string MessageHead
        {
            get { return messageHead; }
            set { messageHead = value; }
        }

        /// <summary>
        /// 消息体版本号
        /// </summary>
        [ChinaCustoms.Framework.DeluxeWorks.Library.Data.Mapping.ORFieldMappingAttribute("MessageVersion")]
        public string MessageVersion
        {
            get { return messageVersion; }
            set { messageVersion = value; }
        }

        /// <summary>
        /// 接收配置
        /// </summary>
        [ChinaCustoms.Framework.DeluxeWorks.Library.Data.Mapping.ORFieldMappingAttribute("ReceiveConfigID")]
        public string ReceiveConfigID
        {
            get { return receiveConfigID; }
            set { receiveConfigID = value; }
        }

        /// <summary>
        /// 资源ID主键
        /// </summary>
        [ChinaCustoms.Framework.DeluxeWorks.Library.Data.Mapping.ORFieldMappingAttribute("ResourceID", PrimaryKey = true)]
        public string ResourceID
        {
            get { return resourceID; }
            set { resourceID = value; }
        }

        /// <summary>
        /// 日志摘要
        /// </summary>
        [ChinaCustoms.Framework.DeluxeWorks.Library.Data.Mapping.ORFieldMappingAttribute("Summary")]
        public string Summary
        {
            get { return summary; }
            set { summary = value; }
        }

        /// <summary>
        /// 交易状态
        /// </summary>
        [ChinaCustoms.Framework.DeluxeWorks.Library.Data.Mapping.ORFieldMappingAttribute("TransferState")]
        public int TransferState
        {
            get { return transferState; }
            set { transferState = value; }
        }

        [ChinaCustoms.Framework.DeluxeWorks.Library.Data.Mapping.NoMappingAttribute]
        public string TableName
        {
            // Table name used by the mapping, not a column.
            get { return "Log"; }
        }

        #endregion

        #region Private Instance Fields

        /// <summary>Backing field for the LogTime property</summary>
        private System.DateTime logTime;

        /// <summary>Backing field for the MessageHead property</summary>
        private string messageHead;

        /// <summary>Backing field for the MessageVersion property</summary>
        private string messageVersion;

        /// <summary>Backing field for the ReceiveConfigID property</summary>
        private string receiveConfigID;

        /// <summary>Backing field for the ResourceID property</summary>
        private string resourceID;

        /// <summary>Backing field for the Summary property</summary>
        private string summary;

        /// <summary>Backing field for the TransferState property</summary>
        private int transferState;

        /// <summary>
        /// Shared by every caller of EmptyInstance, so changing it changes it everywhere.
        /// </summary>
        private static Log emptyInstance = new Log();

        #endregion

        #region  field name constants
        /// <summary>
        /// Name for LogTime property:Log Time时间
        /// </summary>
        public static readonly string LOG_TIME = "LogTime";

        /// <summary>
        /// Name for MessageHead property:消息头内容
        /// </summary>
        public static readonly string MESSAGE_HEAD = "MessageHead";

        /// <summary>
        /// Name for MessageVersion property:消息体版本号
        /// </summary>
        public static readonly string MESSAGE_VERSION = "MessageVersion";

        /// <summary>
        /// Name for ReceiveConfigID property:接收配置
        /// </summary>
        public static readonly string RECEIVE_CONFIG_ID = "ReceiveConfigID";

        /// <summary>
        /// Name for ResourceID property:资源ID主键
        /// </summary>
        public static readonly string RESOURCE_ID = "ResourceID";

        /// <summary>
        /// Name for Summary property:日志摘要
        /// </summary>
        public static readonly string SUMMARY = "Summary";

        /// <summary>
        /// Name for TransferState property:交易状态
        /// </summary>
        public static readonly string TRANSFER_STATE = "TransferState";

        #endregion
    }
}

#pragma warning restore 1591
