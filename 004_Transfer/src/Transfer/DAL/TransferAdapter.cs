/*
 * Static data access for the transfer configuration tables and their Extend views. SQL text comes
 * from Helper and runs through DbHelper, and mapped objects are filled by DbHelper's key and
 * top-one loaders. For each view, the count method takes the same where clause as the matching
 * list method, so one filter serves both. Count methods turn any exception into Define.DefaultNum,
 * while the list and load methods catch nothing.
 */
using System ;
using System.Data ;
using ChinaCustoms.Framework.DeluxeWorks.Library.Data.Builder;
using ChinaCustoms.Framework.DeluxeWorks.Library.Data.Mapping;
using CommonUtility ;
using Transfer.DataObjects;

namespace Transfer.DAL
{
    public class TransferAdapter
    {
        /// <summary>
        /// The placeholders are the display column, the key column and the table. For ReceiveConfig
        /// it becomes SELECT Uri AS TEXT,ResourceID AS VALUE FROM ReceiveConfig WITH(NOLOCK), a
        /// read that takes no shared locks on SQL Server.
        /// </summary>
        private const string ListBoundFormat = "SELECT {0} AS TEXT,{1} AS VALUE FROM {2} WITH(NOLOCK)";

        /// <summary>
        /// Works on any table or view named by the caller. Any exception from the query or from
        /// Helper.IntParse is caught and returned as Define.DefaultNum, so callers cannot tell a
        /// failure from a count equal to that value.
        /// </summary>
        public static int GetCount ( string tableName , string whereString )
        {
            string theSQLCmd = Helper.GetCountString ( tableName , string.Empty , whereString ) ;

            try
            {
                return Helper.IntParse ( DbHelper.ExecuteScalarToString ( theSQLCmd ) ) ;
            }
            catch ( Exception )
            {
                return Define.DefaultNum ;
            }
        }

        /// <summary>
        /// startRowIndex and maximumRows go unchanged into Helper.GetPagedString with an empty
        /// column list, and no exception is caught here.
        /// </summary>
        public static DataTable GetList ( string tableName , string whereString , string sortExpression , int startRowIndex , int maximumRows )
        {
            return DbHelper.ExecuteDataTable ( Helper.GetPagedString ( tableName , string.Empty , sortExpression , whereString , startRowIndex , maximumRows ) ) ;
        }

        /// <summary>
        /// Builds an object holding only the key, lets DbHelper.LoadWithKey fill it from the row
        /// with that ResourceID, and returns that same object.
        /// </summary>
        public static ReceiveConfig GetReceiveConfig ( string resourceID )
        {
            ReceiveConfig theMap = new ReceiveConfig
            {
                ResourceID = resourceID
            };

            DbHelper.LoadWithKey<ReceiveConfig> ( theMap ) ;
            return theMap ;
        }

        /// <summary>
        /// Counts ReceiveConfigExtend, the view that GetReceiveConfigList pages over, not the
        /// ReceiveConfig table; failures become Define.DefaultNum.
        /// </summary>
        public static int GetReceiveConfigCount ( string whereString )
        {
            string theSQLCmd = Helper.GetCountString ( "ReceiveConfigExtend" , string.Empty , whereString ) ;

            try
            {
                return Helper.IntParse ( DbHelper.ExecuteScalarToString ( theSQLCmd ) ) ;
            }
            catch ( Exception )
            {
                return Define.DefaultNum ;
            }
        }

        public static DataTable GetReceiveConfigList ( string whereString , string sortExpression , int startRowIndex , int maximumRows )
        {
            return DbHelper.ExecuteDataTable ( Helper.GetPagedString ( "ReceiveConfigExtend" , string.Empty , sortExpression , whereString , startRowIndex , maximumRows ) ) ;
        }

        /// <summary>
        /// Text/value list of every ReceiveConfig row, with Uri as text and ResourceID as value,
        /// and no Valid filter.
        /// </summary>
        public static DataTable GetReceiveConfigListBound()
        {
            return DbHelper.ExecuteDataTable ( string.Format ( ListBoundFormat , ReceiveConfig.URI , ReceiveConfig.RESOURCE_ID , ReceiveConfig.EmptyInstance.TableName ) ) ;
        }

        /// <summary>
        /// Rows for this host: Valid is true, and MachineName matches through DbHelper.Like the
        /// pattern that DbHelper.GetLikeFull builds from Environment.MachineName.
        /// </summary>
        public static DataTable GetReceiverList()
        {
            string machineName = Environment.MachineName;
            WhereSqlClauseBuilder builder = new WhereSqlClauseBuilder();
            builder.AppendItem ( ReceiveConfig.MACHINE_NAME , DbHelper.GetLikeFull ( machineName ) , DbHelper.Like );
            builder.AppendItem ( ReceiveConfig.VALID , true ) ;

            string whereString = builder.ToSqlString ( DbHelper.SqlBuilder ) ;
            // Goes through Helper.GetList on ReceiveConfig's table with no column list, no sort,
            // and 0 and 0 as row bounds.
            return Helper.GetList ( ReceiveConfig.EmptyInstance , string.Empty , whereString , string.Empty , 0 , 0 ) ;
        }

        public static SendConfig GetSendConfig ( string resourceID )
        {
            var theMap = new SendConfig
                         {
                             ResourceID = resourceID
                         } ;

            DbHelper.LoadWithKey<SendConfig> ( theMap ) ;
            return theMap ;
        }

        public static int GetSendConfigCount ( string whereString )
        {
            string theSQLCmd = Helper.GetCountString ( "SendConfigExtend" , string.Empty , whereString ) ;

            try
            {
                return Helper.IntParse ( DbHelper.ExecuteScalarToString ( theSQLCmd ) ) ;
            }
            catch ( Exception )
            {
                return Define.DefaultNum ;
            }
        }

        public static DataTable GetSendConfigList ( string whereString , string sortExpression , int startRowIndex , int maximumRows )
        {
            return DbHelper.ExecuteDataTable ( Helper.GetPagedString ( "SendConfigExtend" , string.Empty , sortExpression , whereString , startRowIndex , maximumRows ) ) ;
        }

        public static DataTable GetSendConfigListBound ( )
        {
            return DbHelper.ExecuteDataTable ( string.Format ( ListBoundFormat , SendConfig.URI , SendConfig.RESOURCE_ID , SendConfig.EmptyInstance.TableName ) ) ;
        }

        /// <summary>
        /// Performs the same key lookup as GetSendConfig.
        /// </summary>
        public static SendConfig GetSender ( string resourceID )
        {
            var theMap = new SendConfig
                         {
                             ResourceID = resourceID
                         } ;

            DbHelper.LoadWithKey<SendConfig> ( theMap ) ;
            return theMap ;
        }

        public static TransferMap GetTransferMap ( string resourceID )
        {
            TransferMap theMap = new TransferMap
            {
                ResourceID = resourceID
            };

            DbHelper.LoadWithKey<TransferMap> ( theMap ) ;
            return theMap ;
        }

        /// <summary>
        /// Picks the valid map whose ReceiveConfigID equals receiveConfig.ResourceID. When several
        /// rows match, the ascending ResourceID sort makes the lowest ResourceID win. A null
        /// receiveConfig throws NullReferenceException.
        /// </summary>
        public static TransferMap GetTransferMap ( ReceiveConfig receiveConfig )
        {
            WhereSqlClauseBuilder builder = new WhereSqlClauseBuilder();
            builder.AppendItem ( TransferMap.RECEIVE_CONFIG_ID , receiveConfig.ResourceID );
            builder.AppendItem ( TransferMap.VALID , true ) ;

            OrderBySqlClauseBuilder sortBuilder = new OrderBySqlClauseBuilder() ;
            sortBuilder.AppendItem ( TransferMap.RESOURCE_ID , FieldSortDirection.Ascending ) ;
            
            TransferMap theMap = new TransferMap();
            // The new, empty TransferMap is filled in place by LoadTopOne and then returned.
            DbHelper.LoadTopOne<TransferMap> ( theMap , builder , sortBuilder ) ;
            return theMap ;
        }

        /// <summary>
        /// All three values must match together, plus Valid; ties are broken by the lowest
        /// ResourceID, as in the other overload.
        /// </summary>
        public static TransferMap GetTransferMap ( string sender , string receiver , string applicationID )
        {
            WhereSqlClauseBuilder builder = new WhereSqlClauseBuilder ( ) ;
            builder.AppendItem ( TransferMap.SENDER , sender ) ;
            builder.AppendItem ( TransferMap.RECEIVER , receiver ) ;
            builder.AppendItem ( TransferMap.APPLICATION_ID , applicationID ) ;
            builder.AppendItem ( TransferMap.VALID , true ) ;

            OrderBySqlClauseBuilder sortBuilder = new OrderBySqlClauseBuilder();
            sortBuilder.AppendItem ( TransferMap.RESOURCE_ID , FieldSortDirection.Ascending ) ;

            TransferMap theMap = new TransferMap();
            DbHelper.LoadTopOne<TransferMap> ( theMap , builder , sortBuilder ) ;
            return theMap ;
        }
        
        /// <summary>
        /// Counts the TransferMapExtend view that GetTransferMapExtendList pages over.
        /// </summary>
        public static int GetTransferMapExtendCount ( string whereString )
        {
            string theSQLCmd = Helper.GetCountString ( "TransferMapExtend" , string.Empty , whereString ) ;

            try
            {
                return Helper.IntParse ( DbHelper.ExecuteScalarToString ( theSQLCmd ) ) ;
            }
            catch ( Exception )
            {
                return Define.DefaultNum ;
            }
        }

        public static DataTable GetTransferMapExtendList ( string whereString , string sortExpression , int startRowIndex , int maximumRows )
        {
            return DbHelper.ExecuteDataTable ( Helper.GetPagedString ( "TransferMapExtend" , string.Empty , sortExpression , whereString , startRowIndex , maximumRows ) ) ;
        }

        /// <summary>
        /// 写入日志。
        /// </summary>
        /// <param name="log">日志实例。</param>
        public static void Log ( Log log )
        {
            // Inserts the record as given; no exception is caught here.
            DbHelper.Insert ( log ) ;
        }
    }
}
