/*
 * SendConfig is a serializable row object for the SendConfig table, keyed by ResourceID. It holds
 * the handler type, encoding, Uri, summary, version type and a Valid flag. TransferAdapter loads
 * it by key in GetSendConfig and GetSender, and lists Uri and ResourceID pairs from its table
 * name.
 */
using System ;
using ChinaCustoms.Framework.DeluxeWorks.Library.Data.Mapping ;
using CommonUtility ;


namespace Transfer.DataObjects
{
    [Serializable]
    public class SendConfig : IDBObject
    {
        /// <summary>
        /// Column names equal to the ORFieldMapping names below; URI and RESOURCE_ID feed the
        /// adapter's bound-list query.
        /// </summary>
        public readonly static string HANDLER_TYPE = "HandlerType";
        public readonly static string MESSAGE_ENCODING = "MessageEncoding";
        public readonly static string RESOURCE_ID = "ResourceID";
        public readonly static string SUMMARY = "Summary";
        public readonly static string URI = "Uri";
        public readonly static string VALID = "Valid";
        public readonly static string VERSION_TYPE = "VersionType";

        /// <summary>
        /// Single shared instance; the adapter uses only its TableName.
        /// </summary>
        private static SendConfig emptyInstance = new SendConfig();
        private string handlerType ;
        private string messageEncoding ;
        private string resourceID ;
        private string summary ;
        private string uri ;
        private bool valid ;
        private string versionType ;

        [NoMapping]
        public static SendConfig EmptyInstance
        {
            get { return emptyInstance ; }
        }

        [ORFieldMapping("HandlerType")]
        public string HandlerType
        {
            get { return this.handlerType ; }
            set { this.handlerType = value ; }
        }

        [ORFieldMapping("MessageEncoding")]
        public string MessageEncoding
        {
            get { return this.messageEncoding ; }
            set { this.messageEncoding = value ; }
        }

        /// <summary>
        /// Primary key, and the only field set before DbHelper.LoadWithKey fills the object.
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
        /// Base table name; counts and paged lists go to the SendConfigExtend view instead.
        /// </summary>
        [NoMapping]
        public string TableName
        {
            get { return "SendConfig" ; }
        }

        [ORFieldMapping("Uri")]
        public string Uri
        {
            get { return this.uri ; }
            set { this.uri = value ; }
        }

        /// <summary>
        /// False by default when not loaded, and no adapter query for SendConfig filters on it.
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
