/*
 * ReceiveConfig is a serializable row object for the ReceiveConfig table, keyed by ResourceID. It
 * holds receiving settings such as handler type, encoding, Uri, machine name and thread time
 * spans. TransferAdapter loads one by key, lists Uri and ResourceID pairs for binding, and selects
 * valid rows for the local machine by MachineName and Valid.
 */
using System ;
using ChinaCustoms.Framework.DeluxeWorks.Library.Data.Mapping ;
using CommonUtility ;


namespace Transfer.DataObjects
{
    [Serializable]
    public class ReceiveConfig : IDBObject
    {
        /// <summary>
        /// Column names matching the ORFieldMapping attributes below. TransferAdapter builds where
        /// clauses and bound lists from MACHINE_NAME, VALID, URI and RESOURCE_ID, so renaming one
        /// of those columns means changing both places.
        /// </summary>
        public readonly static string HANDLER_TYPE = "HandlerType";
        public readonly static string LAST_TIME_QUERY = "LastTimeQuery";
        public readonly static string LEVEL = "Level";
        public readonly static string MACHINE_NAME = "MachineName";
        public readonly static string MESSAGE_ENCODING = "MessageEncoding";
        public readonly static string NODE_TYPE = "NodeType";
        public readonly static string RESOURCE_ID = "ResourceID";
        public readonly static string SUMMARY = "Summary";
        public readonly static string THREAD_CHECK_TIME_SPAN = "ThreadCheckTimeSpan";
        public readonly static string THREAD_SLEEP_TIME_SPAN = "ThreadSleepTimeSpan";
        public readonly static string URI = "Uri";
        public readonly static string VALID = "Valid";
        public readonly static string VERSION_TYPE = "VersionType";

        /// <summary>
        /// Shared instance created at type initialization; TransferAdapter reads only its
        /// TableName, and every caller gets this same object.
        /// </summary>
        private static ReceiveConfig emptyInstance = new ReceiveConfig();
        private string handlerType ;
        /// <summary>
        /// Starts at DateTime.MinValue until loaded.
        /// </summary>
        private DateTime lastTimeQuery ;
        private int level ;
        private string machineName ;
        private string messageEncoding ;
        private int nodeType ;
        private string resourceID ;
        private string summary ;
        /// <summary>
        /// Both spans are kept as plain ints with no unit set by this class, and both read 0 when
        /// not loaded.
        /// </summary>
        private int threadCheckTimeSpan ;
        private int threadSleepTimeSpan ;
        private string uri ;
        private bool valid ;
        private string versionType ;

        [NoMapping]
        public static ReceiveConfig EmptyInstance
        {
            get { return emptyInstance ; }
        }

        [ORFieldMapping("HandlerType")]
        public string HandlerType
        {
            get { return this.handlerType ; }
            set { this.handlerType = value ; }
        }

        [ORFieldMapping("LastTimeQuery")]
        public DateTime LastTimeQuery
        {
            get { return this.lastTimeQuery ; }
            set { this.lastTimeQuery = value ; }
        }

        [ORFieldMapping("Level")]
        public int Level
        {
            get { return this.level ; }
            set { this.level = value ; }
        }

        [ORFieldMapping("MachineName")]
        public string MachineName
        {
            get { return this.machineName ; }
            set { this.machineName = value ; }
        }

        [ORFieldMapping("MessageEncoding")]
        public string MessageEncoding
        {
            get { return this.messageEncoding ; }
            set { this.messageEncoding = value ; }
        }

        [ORFieldMapping("NodeType")]
        public int NodeType
        {
            get { return this.nodeType ; }
            set { this.nodeType = value ; }
        }

        /// <summary>
        /// Primary key; GetReceiveConfig sets only this before DbHelper.LoadWithKey fills in the
        /// rest.
        /// </summary>
        [ORFieldMapping("ResourceID" , PrimaryKey = true)]
        public string ResourceID
        {
            get { return this.resourceID ; }
            set { this.resourceID = value ; }
        }

        [ORFieldMapping("Summary")]
        public string Summary
        {
            get { return this.summary ; }
            set { this.summary = value ; }
        }

        /// <summary>
        /// The base table name. The adapter's count and list queries use the ReceiveConfigExtend
        /// view instead, while the bound list and the receiver query use this name.
        /// </summary>
        [NoMapping]
        public string TableName
        {
            get { return "ReceiveConfig" ; }
        }

        [ORFieldMapping("ThreadCheckTimeSpan")]
        public int ThreadCheckTimeSpan
        {
            get { return this.threadCheckTimeSpan ; }
            set { this.threadCheckTimeSpan = value ; }
        }

        [ORFieldMapping("ThreadSleepTimeSpan")]
        public int ThreadSleepTimeSpan
        {
            get { return this.threadSleepTimeSpan ; }
            set { this.threadSleepTimeSpan = value ; }
        }

        /// <summary>
        /// Used as the display text of the bound list.
        /// </summary>
        [ORFieldMapping("Uri")]
        public string Uri
        {
            get { return this.uri ; }
            set { this.uri = value ; }
        }

        /// <summary>
        /// GetReceiverList keeps only rows where this is true; the bound list ignores it.
        /// </summary>
        [ORFieldMapping("Valid")]
        public bool Valid
        {
            get { return this.valid ; }
            set { this.valid = value ; }
        }

        [ORFieldMapping("VersionType")]
        public string VersionType
        {
            get { return this.versionType ; }
            set { this.versionType = value ; }
        }
    }
}
