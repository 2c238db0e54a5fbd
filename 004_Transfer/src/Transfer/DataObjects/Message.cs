#pragma warning disable 1591
namespace Transfer.DataObjects
{
    /// <summary>
    /// 消息结构
    /// </summary>
    [System.Serializable]
    public class Message : CommonUtility.IDBObject
    {
        #region Constructors

        public Message() { }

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
        /// 消息体 Max size of Byte[] property is 230
        /// </summary>
        [ChinaCustoms.Framework.DeluxeWorks.Library.Data.Mapping.ORFieldMappingAttribute("Body")]
        public byte[] Body
        {
            get { return body; }
            set { body = value; }
        }

        /// <summary>
        /// Not mapped to a column; one shared instance for all callers.
        /// </summary>
        [ChinaCustoms.Framework.DeluxeWorks.Library.Data.Mapping.NoMappingAttribute]
        public static Message EmptyInstance
        {
            get { return emptyInstance; }
        }

        /// <summary>
        /// 文件名称.  Max size of String property is 64
        /// </summary>
        [ChinaCustoms.Framework.DeluxeWorks.Library.Data.Mapping.ORFieldMappingAttribute("FileName")]
        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }

        /// <summary>
        /// 消息ID号 Max size of String property is 64
        /// </summary>
        [ChinaCustoms.Framework.DeluxeWorks.Library.Data.Mapping.ORFieldMappingAttribute("MessageID")]
        public string MessageID
        {
            get { return messageID; }
            set { messageID = value; }
        }

        /// <summary>
        /// 接受方 电子口岸为IEPORT Max size of String property is 16
        /// </summary>
        [ChinaCustoms.Framework.DeluxeWorks.Library.Data.Mapping.ORFieldMappingAttribute("Receiver")]
        public string Receiver
        {
            get { return receiver; }
            set { receiver = value; }
        }
        
        /// <summary>
        /// 接受时间格式YYYY-MM-DD HH:MM:SS
        /// </summary>
        [ChinaCustoms.Framework.DeluxeWorks.Library.Data.Mapping.ORFieldMappingAttribute("ReceiveTime")]
        public System.DateTime ReceiveTime
        {
            get { return receiveTime; }
            set { receiveTime = value; }
        }

        /// <summary>
        /// 发送方 发送的数据处理中心代码 Max size of String property is 16
        /// </summary>
        [ChinaCustoms.Framework.DeluxeWorks.Library.Data.Mapping.ORFieldMappingAttribute("Sender")]
        public string Sender
        {
            get { return sender; }
            set { sender = value; }
        }

        /// <summary>
        /// 发送时间格式YYYY-MM-DD HH:MM:SS
        /// </summary>
        [ChinaCustoms.Framework.DeluxeWorks.Library.Data.Mapping.ORFieldMappingAttribute("SendTime")]
        public System.DateTime SendTime
        {
            get { return sendTime; }
            set { sendTime = value; }
        }

        /// <summary>
        /// 电子口岸时间格式YYYY-MM-DD HH:MM:SS
        /// </summary>
        [ChinaCustoms.Framework.DeluxeWorks.Library.Data.Mapping.ORFieldMappingAttribute("ShareTime")]
        public System.DateTime ShareTime
        {
            get { return shareTime; }
            set { shareTime = value; }
        }

        /// <summary>
        /// 消息格式版本 Max size of String property is 32
        /// </summary>
        [ChinaCustoms.Framework.DeluxeWorks.Library.Data.Mapping.ORFieldMappingAttribute("Version")]
        public string Version
        {
            get { return version; }
            set { version = value; }
        }

        /// <summary>
        /// 区内时间格式YYYY-MM-DD HH:MM:SS
        /// </summary>
        [ChinaCustoms.Framework.DeluxeWorks.Library.Data.Mapping.ORFieldMappingAttribute("ZoneTime")]
        public System.DateTime ZoneTime
        {
            get { return zoneTime; }
            set { zoneTime = value; }
        }

        [ChinaCustoms.Framework.DeluxeWorks.Library.Data.Mapping.NoMappingAttribute]
        public string TableName
        {
            // Table name used by the mapping, not a column.
            get { return "Message"; }
        }

        #endregion

        #region Private Instance Fields

        /// <summary>Backing field for the ApplicationID property</summary>
        private string applicationID;

        /// <summary>Backing field for the Body property</summary>
        private byte[] body;

        /// <summary>Backing field for the FileName property</summary>
        private string fileName;

        /// <summary>Backing field for the MessageID property</summary>
        private string messageID;

        /// <summary>Backing field for the Receiver property</summary>
        private string receiver;

        /// <summary>Backing field for the ReceiveTime property</summary>
        private System.DateTime receiveTime;

        /// <summary>Backing field for the Sender property</summary>
        private string sender;

        /// <summary>Backing field for the SendTime property</summary>
        private System.DateTime sendTime;

        /// <summary>Backing field for the ShareTime property</summary>
        private System.DateTime shareTime;

        /// <summary>Backing field for the Version property</summary>
        private string version;

        /// <summary>Backing field for the ZoneTime property</summary>
        private System.DateTime zoneTime;

        /// <summary>
        /// Shared by every caller of EmptyInstance, so changing it changes it everywhere.
        /// </summary>
        private static Message emptyInstance = new Message();

        #endregion

        #region  field name constants
        /// <summary>
        /// Name for ApplicationID property:应用代码 Max size of String property is 16
        /// </summary>
        public static readonly string APPLICATION_ID = "ApplicationID";

        /// <summary>
        /// Name for Body property:消息体 Max size of Byte[] property is 230
        /// </summary>
        public static readonly string BODY = "Body";

        /// <summary>
        /// Name for FileName property:文件名称.  Max size of String property is 64
        /// </summary>
        public static readonly string FILE_NAME = "FileName";

        /// <summary>
        /// Name for MessageID property:消息ID号 Max size of String property is 64
        /// </summary>
        public static readonly string MESSAGE_ID = "MessageID";

        /// <summary>
        /// Name for ReceiveTime property:接受时间格式YYYY-MM-DD HH:MM:SS
        /// </summary>
        public static readonly string RECEIVE_TIME = "ReceiveTime";

        /// <summary>
        /// Name for Receiver property:接受方 电子口岸为IEPORT Max size of String property is 16
        /// </summary>
        public static readonly string RECEIVER = "Receiver";

        /// <summary>
        /// Name for SendTime property:发送时间格式YYYY-MM-DD HH:MM:SS
        /// </summary>
        public static readonly string SEND_TIME = "SendTime";

        /// <summary>
        /// Name for Sender property:发送方 发送的数据处理中心代码 Max size of String property is 16
        /// </summary>
        public static readonly string SENDER = "Sender";

        /// <summary>
        /// Name for ShareTime property:电子口岸时间格式YYYY-MM-DD HH:MM:SS
        /// </summary>
        public static readonly string SHARE_TIME = "ShareTime";

        /// <summary>
        /// Name for Version property:消息格式版本 Max size of String property is 32
        /// </summary>
        public static readonly string VERSION = "Version";

        /// <summary>
        /// Name for ZoneTime property:区内时间格式YYYY-MM-DD HH:MM:SS
        /// </summary>
        public static readonly string ZONE_TIME = "ZoneTime";

        #endregion
    }
}
#pragma warning restore 1591
