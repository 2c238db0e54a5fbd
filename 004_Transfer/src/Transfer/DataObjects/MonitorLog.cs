/*
 * MonitorLog is a serializable row object for the MonitorLog table. It carries a subset of
 * Monitor's columns (the codes, server, site, sample time and the two counts) without ResourceID
 * or the queue and service fields. None of its ORFieldMapping attributes sets PrimaryKey.
 */
namespace Transfer.DataObjects
{
    using System;
    using ChinaCustoms.Framework.DeluxeWorks.Library.Data.Mapping;
    using global::CommonUtility;

    [Serializable]
    public class MonitorLog : IDBObject
    {
        /// <summary>
        /// Same column-name strings as Monitor's; each must stay equal to its ORFieldMapping name
        /// below.
        /// </summary>
        public static readonly string RECEIVE_CODE = "ReceiveCode";
        public static readonly string SAMPLE_TIME = "SampleTime";
        public static readonly string SEND_CODE = "SendCode";
        public static readonly string SERVER_NAME = "ServerName";
        public static readonly string SITE = "Site";
        public static readonly string TIME_SECTION = "TimeSection";
        public static readonly string TRANSFER_ACCOUNT = "TransferAccount";

        private string receiveCode;
        private DateTime sampleTime;
        private string sendCode;
        private string serverName;
        private string site;
        private int timeSection;
        private int transferAccount;
        /// <summary>
        /// One shared object built at type initialization and returned by EmptyInstance to every
        /// caller, so changing it changes it for all of them.
        /// </summary>
        private static MonitorLog emptyInstance = new MonitorLog();

        [NoMapping]
        public static MonitorLog EmptyInstance
        {
            get { return emptyInstance; }
        }
        
        [ORFieldMapping("ReceiveCode")]
        public string ReceiveCode
        {
            get { return this.receiveCode; }
            set { this.receiveCode = value; }
        }
        
        /// <summary>
        /// Until set, this reads DateTime.MinValue, since DateTime is a value type.
        /// </summary>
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
        
        [ORFieldMapping("Site")]
        public string Site
        {
            get { return this.site; }
            set { this.site = value; }
        }

        /// <summary>
        /// Constant table name, marked NoMapping like EmptyInstance.
        /// </summary>
        [NoMapping]
        public string TableName
        {
            get { return "MonitorLog"; }
        }
        
        /// <summary>
        /// Int columns default to 0 until loaded.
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
