#pragma warning disable 1591

namespace Transfer.DataObjects
{
    /// <summary>
    /// MessageLog object for mapped table 'MessageLog'.
    /// </summary>
    [System.Serializable]
    public class MessageLog : CommonUtility.IDBObject
    {
        #region Constructors

        public MessageLog() { }

        #endregion

        #region Public Instance Properties

        /// <summary>
        /// 应用代码 Max size of String property is 16
        /// </summary>
        [ChinaCustoms.Framework.DeluxeWorks.Library.Data.Mapping.ORFieldMappingAttribute("ApplicationID")]
        public string ApplicationID
        {
            get { return applicationID; }
            set { applicationID = value; }
        }

        /// <summary>
        /// Not mapped to a column; one shared instance for all callers.
        /// </summary>
        [ChinaCustoms.Framework.DeluxeWorks.Library.Data.Mapping.NoMappingAttribute]
        public static MessageLog EmptyInstance
        {
            get { return emptyInstance; }
        }

        /// <summary>
        /// 区内转译出的文件应以该文件名加后缀存储 Max size of String property is 64
        /// </summary>
        [ChinaCustoms.Framework.DeluxeWorks.Library.Data.Mapping.ORFieldMappingAttribute("FileName")]
        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }

        /// <summary>
        /// 主机名 Max size of String property is 16
        /// </summary>
        [ChinaCustoms.Framework.DeluxeWorks.Library.Data.Mapping.ORFieldMappingAttribute("HostName")]
        public string HostName
        {
            get { return hostName; }
            set { hostName = value; }
        }

        /// <summary>
        /// System.Boolean True MustMapped:1 false is MustMapped:0
        /// </summary>
        [ChinaCustoms.Framework.DeluxeWorks.Library.Data.Mapping.ORFieldMappingAttribute("IsSuccess")]
        public bool IsSuccess
        {
            get { return isSuccess; }
            set { isSuccess = value; }
        }

        /// <summary>
        /// 日志状态 Max size of String property is 16
        /// </summary>
        [ChinaCustoms.Framework.DeluxeWorks.Library.Data.Mapping.ORFieldMappingAttribute("LogState")]
        public string LogState
        {
            get { return logState; }
            set { logState = value; }
        }

        /// <summary>
        /// 消息ID号，日志归档后要占目录1级 Max size of String property is 64
        /// </summary>
        [ChinaCustoms.Framework.DeluxeWorks.Library.Data.Mapping.ORFieldMappingAttribute("MessageID")]
        public string MessageID
        {
            get { return messageID; }
            set { messageID = value; }
        }

        /// <summary>
        /// 接受方代码。如果一个报文同时被多个模块接收，该字段为接受程序标识（如果是电子口岸，则为电子口岸编号；如果是下行，则为下行程序编号；如果是申报，则为申报程序编号，如果是扇出，则为扇出程序编号）。如果是由一台主机接收后发送给同一台主机的不同工作组，则接收方标识为工作组的标识。 Max size of String property is 16
        /// </summary>
        [ChinaCustoms.Framework.DeluxeWorks.Library.Data.Mapping.ORFieldMappingAttribute("Receiver")]
        public string Receiver
        {
            get { return receiver; }
            set { receiver = value; }
        }

        /// <summary>
        /// (6)报文最后在本模块的接受时间。
        /// </summary>
        [ChinaCustoms.Framework.DeluxeWorks.Library.Data.Mapping.ORFieldMappingAttribute("ReceiveTime")]
        public System.DateTime ReceiveTime
        {
            get { return receiveTime; }
            set { receiveTime = value; }
        }

        /// <summary>
        /// 主键
        /// </summary>
        [ChinaCustoms.Framework.DeluxeWorks.Library.Data.Mapping.ORFieldMappingAttribute("ResourceID", PrimaryKey = true)]
        public string ResourceID
        {
            get { return resourceID; }
            set { resourceID = value; }
        }

        /// <summary>
        /// 发送方代码，该字段为传送程序标识（如果是电子口岸，则为电子口岸编号；如果是下行，则为下行程序编号；如果是转码程序，则为转译程序编号），如果是被转入区域数据处理中心数据库，则为转入程序编号，工作组不做标识。 Max size of String property is 16
        /// </summary>
        [ChinaCustoms.Framework.DeluxeWorks.Library.Data.Mapping.ORFieldMappingAttribute("Sender")]
        public string Sender
        {
            get { return sender; }
            set { sender = value; }
        }

        /// <summary>
        /// (1)发送报文标识RandomID。 (1)电子口岸：表明第一次由RandomID发送出报文的时间；(2)邻近口岸平台：报文从物理层接收到报文的确认时间。
        /// </summary>
        [ChinaCustoms.Framework.DeluxeWorks.Library.Data.Mapping.ORFieldMappingAttribute("SendTime")]
        public System.DateTime SendTime
        {
            get { return sendTime; }
            set { sendTime = value; }
        }

        /// <summary>
        /// (4)报文经物理渠道传送出。
        /// </summary>
        [ChinaCustoms.Framework.DeluxeWorks.Library.Data.Mapping.ORFieldMappingAttribute("ShareTime")]
        public System.DateTime ShareTime
        {
            get { return shareTime; }
            set { shareTime = value; }
        }

        /// <summary>
        /// 日志摘要 Max size of String property is 128
        /// </summary>
        [ChinaCustoms.Framework.DeluxeWorks.Library.Data.Mapping.ORFieldMappingAttribute("Summary")]
        public string Summary
        {
            get { return summary; }
            set { summary = value; }
        }

        [ChinaCustoms.Framework.DeluxeWorks.Library.Data.Mapping.NoMappingAttribute]
        public string TableName
        {
            // Table name used by the mapping, not a column.
            get { return "MessageLog"; }
        }

        /// <summary>
        /// SZC.MSG.VER.2009.01 Max size of String property is 32
        /// </summary>
        [ChinaCustoms.Framework.DeluxeWorks.Library.Data.Mapping.ORFieldMappingAttribute("Version")]
        public string Version
        {
            get { return version; }
            set { version = value; }
        }

        /// <summary>
        /// (3)报文发至区内的时间。
        /// </summary>
        [ChinaCustoms.Framework.DeluxeWorks.Library.Data.Mapping.ORFieldMappingAttribute("ZoneTime")]
        public System.DateTime ZoneTime
        {
            get { return zoneTime; }
            set { zoneTime = value; }
        }

        #endregion

        #region Private Instance Fields

        /// <summary>Backing field for the ApplicationID property</summary>
        private string applicationID;

        /// <summary>Backing field for the FileName property</summary>
        private string fileName;

        /// <summary>Backing field for the HostName property</summary>
        private string hostName;

        /// <summary>Backing field for the IsSuccess property</summary>
        private bool isSuccess;

        /// <summary>Backing field for the LogState property</summary>
        private string logState;

        /// <summary>Backing field for the MessageID property</summary>
        private string messageID;

        /// <summary>Backing field for the Receiver property</summary>
        private string receiver;

        /// <summary>Backing field for the ReceiveTime property</summary>
        private System.DateTime receiveTime;

        /// <summary>Backing field for the ResourceID property</summary>
        private string resourceID;

        /// <summary>Backing field for the Sender property</summary>
        private string sender;

        /// <summary>Backing field for the SendTime property</summary>
        private System.DateTime sendTime;

        /// <summary>Backing field for the ShareTime property</summary>
        private System.DateTime shareTime;

        /// <summary>Backing field for the Summary property</summary>
        private string summary;

        /// <summary>Backing field for the Version property</summary>
        private string version;

        /// <summary>Backing field for the ZoneTime property</summary>
        private System.DateTime zoneTime;

        /// <summary>
        /// Shared by every caller of EmptyInstance, so changing it changes it everywhere.
        /// </summary>
        private static MessageLog emptyInstance = new MessageLog();

        #endregion

        #region  field name constants
        /// <summary>
        /// Name for ApplicationID property:应用代码 Max size of String property is 16
        /// </summary>
        public static readonly string APPLICATION_ID = "ApplicationID";

        /// <summary>
        /// Name for FileName property:区内转译出的文件应以该文件名加后缀存储 Max size of String property is 64
        /// </summary>
        public static readonly string FILE_NAME = "FileName";

        /// <summary>
        /// Name for HostName property:主机名 Max size of String property is 16
        /// </summary>
        public static readonly string HOST_NAME = "HostName";

        /// <summary>
        /// Name for IsSuccess property:System.Boolean True MustMapped:1 false is MustMapped:0
        /// </summary>
        public static readonly string IS_SUCCESS = "IsSuccess";

        /// <summary>
        /// Name for LogState property:日志状态 Max size of String property is 16
        /// </summary>
        public static readonly string LOG_STATE = "LogState";

        /// <summary>
        /// Name for MessageID property:消息ID号，日志归档后要占目录1级 Max size of String property is 64
        /// </summary>
        public static readonly string MESSAGE_ID = "MessageID";

        /// <summary>
        /// Name for ReceiveTime property:(6)报文最后在本模块的接受时间。
        /// </summary>
        public static readonly string RECEIVE_TIME = "ReceiveTime";

        /// <summary>
        /// Name for Receiver property:接受方代码。如果一个报文同时被多个模块接收，该字段为接受程序标识（如果是电子口岸，则为电子口岸编号；如果是下行，则为下行程序编号；如果是申报，则为申报程序编号，如果是扇出，则为扇出程序编号）。如果是由一台主机接收后发送给同一台主机的不同工作组，则接收方标识为工作组的标识。 Max size of String property is 16
        /// </summary>
        public static readonly string RECEIVER = "Receiver";

        /// <summary>
        /// Name for ResourceID property:主键
        /// </summary>
        public static readonly string RESOURCE_ID = "ResourceID";

        /// <summary>
        /// Name for SendTime property:(1)发送报文标识RandomID。 (1)电子口岸：表明第一次由RandomID发送出报文的时间；(2)邻近口岸平台：报文从物理层接收到报文的确认时间。
        /// </summary>
        public static readonly string SEND_TIME = "SendTime";

        /// <summary>
        /// Name for Sender property:发送方代码，该字段为传送程序标识（如果是电子口岸，则为电子口岸编号；如果是下行，则为下行程序编号；如果是转码程序，则为转译程序编号），如果是被转入区域数据处理中心数据库，则为转入程序编号，工作组不做标识。 Max size of String property is 16
        /// </summary>
        public static readonly string SENDER = "Sender";

        /// <summary>
        /// Name for ShareTime property:(4)报文经物理渠道传送出。
        /// </summary>
        public static readonly string SHARE_TIME = "ShareTime";

        /// <summary>
        /// Name for Summary property:日志摘要 Max size of String property is 128
        /// </summary>
        public static readonly string SUMMARY = "Summary";

        /// <summary>
        /// Name for Version property:SZC.MSG.VER.2009.01 Max size of String property is 32
        /// </summary>
        public static readonly string VERSION = "Version";

        /// <summary>
        /// Name for ZoneTime property:(3)报文发至区内的时间。
        /// </summary>
        public static readonly string ZONE_TIME = "ZoneTime";

        #endregion
    }
}

#pragma warning restore 1591
