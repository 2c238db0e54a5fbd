/*
 * TransferMap is a serializable row object that links a sender, receiver and application to a send
 * and a receive configuration, keyed by ResourceID. TransferAdapter finds one by key, by receive
 * configuration, or by sender, receiver and application. The latter two searches consider only
 * rows with Valid true.
 */
using System ;
using ChinaCustoms.Framework.DeluxeWorks.Library.Data.Mapping ;
using CommonUtility ;


namespace Transfer.DataObjects
{
    [Serializable]
    public class TransferMap : IDBObject
    {
        public readonly static string APPLICATION_ID = "ApplicationID";
        /// <summary>
        /// Holds a ReceiveConfig's ResourceID, which GetTransferMap(ReceiveConfig) matches on.
        /// </summary>
        public readonly static string RECEIVE_CONFIG_ID = "ReceiveConfigID";
        public readonly static string RECEIVER = "Receiver";
        public readonly static string RESOURCE_ID = "ResourceID";
        public readonly static string SEND_CONFIG_ID = "SendConfigID";
        public readonly static string SENDER = "Sender";
        public readonly static string SUMMARY = "Summary";
        public readonly static string VALID = "Valid";

        /// <summary>
        /// Shared instance built at type initialization and returned to every caller of
        /// EmptyInstance.
        /// </summary>
        private static TransferMap emptyInstance = new TransferMap();
        private string applicationID ;
        private string receiveConfigID ;
        private string receiver ;
        private string resourceID ;
        private string sendConfigID ;
        private string sender ;
        private string summary ;
        private bool valid ;
        /// <summary>
        /// Matched together with Sender and Receiver when the adapter looks up a map by those three
        /// values.
        /// </summary>
        [ORFieldMapping("ApplicationID")]
        public string ApplicationID
        {
            get { return this.applicationID ; }
            set { this.applicationID = value ; }
        }
        [NoMapping]
        public static TransferMap EmptyInstance
        {
            get { return emptyInstance ; }
        }

        [ORFieldMapping("ReceiveConfigID")]
        public string ReceiveConfigID
        {
            get { return this.receiveConfigID ; }
            set { this.receiveConfigID = value ; }
        }

        [ORFieldMapping("Receiver")]
        public string Receiver
        {
            get { return this.receiver ; }
            set { this.receiver = value ; }
        }

        /// <summary>
        /// Primary key. Both search overloads sort on it ascending, so the lowest matching key is
        /// the one loaded.
        /// </summary>
        [ORFieldMapping("ResourceID" , PrimaryKey = true)]
        public string ResourceID
        {
            get { return this.resourceID ; }
            set { this.resourceID = value ; }
        }

        [ORFieldMapping("SendConfigID")]
        public string SendConfigID
        {
            get { return this.sendConfigID ; }
            set { this.sendConfigID = value ; }
        }

        [ORFieldMapping("Sender")]
        public string Sender
        {
            get { return this.sender ; }
            set { this.sender = value ; }
        }

        [ORFieldMapping("Summary")]
        public string Summary
        {
            get { return this.summary ; }
            set { this.summary = value ; }
        }

        /// <summary>
        /// Base table name; the adapter counts and pages the TransferMapExtend view instead.
        /// </summary>
        [NoMapping]
        public string TableName
        {
            get { return "TransferMap" ; }
        }

        /// <summary>
        /// Maps with this false are skipped by both search overloads, while the key lookup sets no
        /// such condition.
        /// </summary>
        [ORFieldMapping("Valid")]
        public bool Valid
        {
            get { return this.valid ; }
            set { this.valid = value ; }
        }
    }
}
