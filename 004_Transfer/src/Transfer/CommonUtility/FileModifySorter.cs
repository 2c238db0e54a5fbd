namespace Transfer.CommonUtility
{
    using System.IO ;
    using global::CommonUtility ;

    /// <summary>
    /// 以文件修改时间排序器。
    /// </summary>
    public class FileModifySorter
    {
        /// <summary>
        /// 比较两个文件的修改时间。
        /// </summary>        
        public static int Compare ( FileInfo x , FileInfo y )
        {
            //
            // 都为空，则相等。
            // x为空，y不为空，则y大。
            // x不为空，y为空，则x大。
            // 修改时间相等，则x，y相等。
            // x修改时间比y修改时间后，则x大。
            // 否则y大。
            //
            if ( Helper.IsNoData ( x ) && Helper.IsNoData ( y ) )
            {
                return 0 ;
            } 
        
            // Reaching here means at most one argument is empty. When x has data and y is the
            // empty one, x sorts after it.
            if ( false == Helper.IsNoData ( x ) )
            {
                if ( Helper.IsNoData (y) )
                {
                    return 1 ;
                }
                else if ( x.LastWriteTime == y.LastWriteTime )
                {
                    return 0 ;
                }
                else if ( x.LastWriteTime > y.LastWriteTime )
                {
                    return 1 ;
                }
            } 
            
            // Reached when x is empty and y is not, or when x was written before y. This gives
            // ascending order with empty entries first.
            return -1 ;
        }
    }
}
