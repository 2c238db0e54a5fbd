/*
 * Monitor is a serializable row object for the Monitor table. Each property carries an
 * ORFieldMapping naming its column, with ResourceID as the primary key, while TableName and the
 * static EmptyInstance are marked NoMapping. The upper-case static strings repeat those column
 * names for building where and order clauses, the way TransferAdapter does with the config
 * classes.
 */
namespace Transfer.DataObjects
{
    using System;
    using ChinaCustoms.Framework.DeluxeWorks.Library.Data.Mapping;
    using global::CommonUtility;

    [Serializable]
    public class Monitor : IDBObject
    {
        /// <summary>
        /// Each string equals the name in the matching ORFieldMapping below. A column rename has to
        /// change both, or clauses built from these strings will name a column the mapping does not
        /// use.
        /// </summary>
        public static readonly string MONITOR_TYPE = "MonitorType";
        public static readonly string QUEUE_NAME = "QueueName";
        public static readonly string QUEUE_TYPE = "QueueType";
        public static readonly string RECEIVE_CODE = "ReceiveCode";
        public static readonly string RESOURCE_ID = "ResourceID";
        public static readonly string SAMPLE_TIME = "SampleTime";
        public static readonly string SEND_CODE = "SendCode";
        public static readonly string SERVER_NAME = "ServerName";
        public static readonly string SERVICE_NAME = "ServiceName";
        public static readonly string SERVICE_STATUS = "ServiceStatus";
        public static readonly string SITE = "Site";
        public static readonly string TIME_SECTION = "TimeSection";
        public static readonly string TRANSFER_ACCOUNT = "TransferAccount";

        /// <summary>
        /// String fields start as null until set or loaded; the DateTime and int fields start at
        /// DateTime.MinValue and 0.
        /// </summary>
        private string monitorType;
        private string queueName;
        private string queueType;
        private string receiveCode;
        private string resourceID;
        private DateTime sampleTime;
        private string sendCode;
        private string serverName;
        private string serviceName;
        private string serviceStatus;
        private string site;
        private int timeSection;
        private int transferAccount;
        /// <summary>
        /// Created once when the type initializes. EmptyInstance returns this same object to every
        /// caller, so setting its properties changes it for all of them.
        /// </summary>
        private static Monitor emptyInstance = new Monitor();

        /// <summary>
        /// Static and marked NoMapping, like TableName, so it sits outside the per-row column
        /// mappings.
        /// </summary>
        [NoMapping]
        public static Monitor EmptyInstance
        {
            get { return emptyInstance; }
        }
        
        [ORFieldMapping("MonitorType")]
        public string MonitorType
        {
            get { return this.monitorType; }
            set { this.monitorType = value; }
        }
        
        [ORFieldMapping("QueueName")]
        public string QueueName
        {
            get { return this.queueName; }
            set { this.queueName = value; }
        }
        
        [ORFieldMapping("QueueType")]
        public string QueueType
        {
            get { return this.queueType; }
            set { this.queueType = value; }
        }
        
        [ORFieldMapping("ReceiveCode")]
        public string ReceiveCode
        {
            get { return this.receiveCode; }
            set { this.receiveCode = value; }
        }
        
        /// <summary>
        /// Marked PrimaryKey; it is the only such mapping in this class.
        /// </summary>
        [ORFieldMapping("ResourceID", PrimaryKey = true)]
        public string ResourceID
        {
            get { return this.resourceID; }
            set { this.resourceID = value; }
        }
        
        [ORFieldMapping("SampleTime")]
        public DateTime SampleTime
        {
            get { return this.sampleTime; }
            set { this.sampleTime = value; }
        }
        
        [ORFieldMapping("SendCode")]
        public string SendCode
        {
            get { return this.sendCode; }
            set { this.sendCode = value; }
        }
        
        [ORFieldMapping("ServerName")]
        public string ServerName
        {
            get { return this.serverName; }
            set { this.serverName = value; }
        }
        
        [ORFieldMapping("ServiceName")]
        public string ServiceName
        {
            get { return this.serviceName; }
            set { this.serviceName = value; }
        }
        
        [ORFieldMapping("ServiceStatus")]
        public string ServiceStatus
        {
            get { return this.serviceStatus; }
            set { this.serviceStatus = value; }
        }
        
        [ORFieldMapping("Site")]
        public string Site
        {
            get { return this.site; }
            set { this.site = value; }
        }

        /// <summary>
        /// Fixed name Monitor, read as a property rather than a mapped column, the way
        /// TransferAdapter reads EmptyInstance.TableName for the config classes.
        /// </summary>
        [NoMapping]
        public string TableName
        {
            get { return "Monitor"; }
        }
        
        /// <summary>
        /// Whole-number columns. Before a load they read 0, which cannot be told apart from a
        /// stored 0.
        /// </summary>
        [ORFieldMapping("TimeSection")]
        public int TimeSection
        {
            get { return this.timeSection; }
            set { this.timeSection = value; }
        }
        
        [ORFieldMapping("TransferAccount")]
        public int TransferAccount
        {
            get { return this.transferAccount; }
            set { this.transferAccount = value; }
        }
    }
}
