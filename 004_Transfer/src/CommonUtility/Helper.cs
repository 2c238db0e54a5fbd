/*
 * Static helpers shared by the data and messaging code. The string parsers turn bad input into an
 * AppException through Throw. The SQL builders fill COUNT and ROW_NUMBER paging templates with
 * DbHelper's default select, where and order fragments and run them through DbHelper. The byte and
 * fixed-width string readers advance a ref cursor through a message buffer. The rest are emptiness
 * tests, joins that skip blank items, and synchronized file logging. The parsers and the query
 * builders use IsObjectStringEmpty to decide when a default applies, and GetPagedString uses
 * IsNumEmpty to decide whether to page at all.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using ChinaCustoms.Framework.DeluxeWorks.Library.Core;

namespace CommonUtility
{
    /// <summary>
    /// 工具类
    /// </summary>
    public class Helper
    {
        /// <summary>
        /// Used by GetErrorString for an AppException: its ErrorMessage in brackets, then the
        /// exception message and stack trace.
        /// </summary>
        private const string AppExceptionFormat = "[{0}] {1}:{2}";
        /// <summary>
        /// Used by GetDateString: four-digit year, two-digit month and day, each followed by the
        /// Chinese year, month and day characters.
        /// </summary>
        private const string dateFormat = "yyyy年MM月dd日";
        // 用于sql语句的删除操作
        private static readonly string InvalidCondition = "Valid=0";
        /// <summary>
        /// Sentinel that ObjectToNum returns when the value is null or not an integer, so GetCount
        /// returns it when the scalar cannot be read.
        /// </summary>
        public const int ErrorNum = -1;
        /// <summary>
        /// Message then stack trace, used by GetErrorString for exceptions other than AppException.
        /// </summary>
        private const string ExceptionFormat = "{0}:{1}";
        // 没有分页的sql语句
        public const string NoPagedFormat = "SELECT {0} FROM {1} WHERE {2} ORDER BY {3}";
        /// <summary>
        /// Backslash separator that GetPath inserts between directory and file name.
        /// </summary>
        private const string pathSplit = "\\";
        // 用于初始化数据表(用作缓存的数据表)
        private const string ReInitTableFormat = @"
                                    TRUNCATE TABLE {0}
                                    INSERT INTO {0}
                                    SELECT * FROM {1}
                                    WHERE DeptCode in ({2})
                                ";
        /// <summary>
        /// Prefix that GetList places before the select list when a row limit is given, e.g. num
        /// "5" becomes TOP(5).
        /// </summary>
        private const string topN = "TOP({0})";

        /// <summary>
        /// Private so the class is used only through its static members.
        /// </summary>
        private Helper()
        { }

        /// <summary>
        /// Trims, then parses "true" or "false" without regard to case; null or any other text ends
        /// in Throw, which always raises an AppException, so the return after it is never reached.
        /// </summary>
        public static bool BoolParse(string boolString)
        {
            try
            {
                return bool.Parse(boolString.Trim());
            }
            catch (Exception ex)
            {
                Helper.Throw(ex, "请输入日期");
                return false;
            }
        }

        /// <summary>
        /// Blank or whitespace input gives Define.DefaultDateTime instead of an error; other text
        /// is parsed with the current culture, and unparsable text goes to Throw, so the MaxValue
        /// return is never reached.
        /// </summary>
        public static DateTime DateParse(string dateString)
        {
            try
            {
                if (Helper.IsObjectStringEmpty(dateString))
                {
                    return Define.DefaultDateTime;
                }
                return DateTime.Parse(dateString.Trim());
            }
            catch (Exception ex)
            {
                Helper.Throw(ex, "请输入日期");
                return DateTime.MaxValue;
            }
        }

        /// <summary>
        /// Same shape as IntParse: blank input gives 0, and text that is not a number raises an
        /// AppException through Throw.
        /// </summary>
        public static double DoubleParse(string doubleString)
        {
            try
            {
                if (Helper.IsObjectStringEmpty(doubleString))
                {
                    return 0;
                }
                return double.Parse(doubleString.Trim());
            }
            catch (Exception ex)
            {
                Helper.Throw(ex, "请输入数字");
                return 0;
            }
        }

        /// <summary>
        /// 根据源字段提取需要的相关内容
        /// </summary>
        /// <param name="source">源字段</param>
        /// <param name="mayPrefix">可能随之而来的前缀</param>
        /// <param name="postfix">紧随需要数据的后缀</param>
        /// <returns>返回需要的数值</returns>
        public static decimal Get(string source, char mayPrefix, char postfix)
        {
            // Worked example: "x:12.5;" with mayPrefix ':' and postfix ';' splits into "x:12.5"
            // and an empty string; splitting the first part on ':' leaves "12.5" as its last
            // piece, so 12.5 is returned.
            string[] values = source.Split(postfix);
            // With no postfix character there is no value to read, so zero is returned; text
            // before the postfix that is not a number makes Decimal.Parse throw.
            if (values.Length <= 1)
            {
                return decimal.Zero;
            }
            // If mayPrefix does not occur, the whole part before the postfix is parsed.
            string[] prefixs = values[0].Split(mayPrefix);
            return Decimal.Parse(prefixs[prefixs.Length - 1]);
        }

        /// <summary>
        /// 从指定位置截取剩余的字节并将指针移到末尾
        /// </summary>
        public static byte[] GetBytes(byte[] source, Encoding encoding, ref int startIndex)
        {
            int size = source.Length;
            // Takes everything from startIndex to the end; e.g. a length of 10 and startIndex 4
            // copy six bytes and leave startIndex at 10, so a later read from the same cursor
            // finds nothing left. startIndex must lie between 0 and source.Length.
            size = size - startIndex;
            byte[] bytes = new byte[size];
            Array.Copy(source, startIndex, bytes, 0, size);
            startIndex = startIndex + size;
            return bytes;
        }

        public static int GetCount(IDBObject instance, string selectCondition, string whereString)
        {
            // The COUNT scalar goes through ObjectToNum, so a null or non-integer result comes
            // back as ErrorNum (-1) instead of throwing.
            return Helper.ObjectToNum(DbHelper.ExecuteScalar(Helper.GetCountString(instance.TableName, selectCondition, whereString)));
        }

        public static int GetCount(string typeName, string selectCondition, string whereString)
        {
            // The object is built only to read its TableName; if the type is not an IDBObject the
            // as-cast yields null and GetCount fails with a NullReferenceException.
            IDBObject instance = TypeCreator.CreateInstance(typeName) as IDBObject;
            return Helper.GetCount(instance, selectCondition, whereString);
        }

        /// <summary>
        /// 生成根据给定的查询条件，返回指定查询条件的记录数的SQL语句。
        /// </summary>
        /// <param name="tableName">要选择的数据表名称</param>
        /// <param name="selectCondition">要统计的数据列</param>
        /// <param name="whereCondition">附加的Where查询条件</param>
        /// <returns>返回指定查询条件的记录数的SQL语句。</returns>
        public static string GetCountString(string tableName, string selectCondition, string whereCondition)
        {
            // Blank select or where parts fall back to DbHelper's defaults, so callers may pass
            // null for either; e.g. ("T", "ID", "Valid=1") gives SELECT COUNT(ID) FROM T WHERE
            // Valid=1.
            if (Helper.IsObjectStringEmpty(selectCondition))
            {
                selectCondition = DbHelper.DefaultSelectString;
            }
            if (Helper.IsObjectStringEmpty(whereCondition))
            {
                whereCondition = DbHelper.DefaultWhereString;
            }
            string CountFormat = "SELECT COUNT({0}) FROM {1} WHERE {2}";
            return string.Format(CountFormat, selectCondition, tableName, whereCondition);
        }

        public static string GetDateString(DateTime time)
        {
            return time.ToString(Helper.dateFormat);
        }

        public static string GetErrorString(Exception exception)
        {
            // An AppException adds its ErrorMessage in brackets before the message and stack
            // trace; any other exception gives only the message and stack trace.
            if (exception is AppException)
            {
                AppException appException = exception as AppException;
                return string.Format(Helper.AppExceptionFormat, appException.ErrorMessage, exception.Message, exception.StackTrace);
            }
            else
            {
                return string.Format(Helper.ExceptionFormat, exception.Message, exception.StackTrace);
            }
        }

        /// <summary>
        /// 根据给定的查询条件，取得指定查询条件的结果集，结果集的起始记录数为StartRowIndex,结果集的条数为maximumRows.
        /// </summary>
        /// <param name="instance">要选择的数据表对象</param>
        /// <param name="num">要选择的数据行数</param>
        /// <param name="whereString">Where条件</param>
        /// <param name="sortExpression">要排序的字段</param>
        /// <param name="startRowIndex">开始行的索引</param>
        /// <param name="maximumRows">返回行的最大数量</param>
        /// <returns>返回符合指定条件的数据集</returns>
        public static DataTable GetList(IDBObject instance, string num, string whereString, string sortExpression, int startRowIndex, int maximumRows)
        {
            string selectString = string.Empty;
            // A non-blank num puts TOP(num) directly before DbHelper's default select list;
            // GetPagedString uses that string in both its inner and outer SELECT, or once when
            // paging is off.
            if (!Helper.IsObjectStringEmpty(num))
            {
                selectString = string.Format(Helper.topN, num);
            }
            selectString += DbHelper.DefaultSelectString;
            // Only the first table of the returned DataSet is used.
            return DbHelper.ExecuteDataSet(Helper.GetPagedString(instance.TableName, selectString, sortExpression, whereString, startRowIndex, maximumRows)).Tables[0];
        }

        public static DataTable GetList(string typeName, string num, string whereString, string sortExpression, int startRowIndex, int maximumRows)
        {
            // As in the matching GetCount overload, a type that is not an IDBObject leaves
            // instance null and the call fails.
            IDBObject instance = TypeCreator.CreateInstance(typeName) as IDBObject;
            return Helper.GetList(instance, num, whereString, sortExpression, startRowIndex, maximumRows);
        }

        /// <summary>
        /// 生成根据给定的查询条件，返回指定查询条件的结果集的SQL语句。
        /// </summary>
        /// <param name="tableName">要选择的数据表名称</param>
        /// <param name="selectCondition">要选择的数据列以及获取方式</param>
        /// <param name="sortExpression">要排序的字段</param>
        /// <param name="whereCondition">附加的Where查询条件</param>
        /// <param name="startRowIndex">选择集中的开始数据行</param>
        /// <param name="maximumRows">指定选择集的数据行数。</param>
        /// <returns>返回指定查询条件的结果集的SQL语句。</returns>
        public static string GetPagedString(string tableName, string selectCondition, string sortExpression, string whereCondition, int startRowIndex, int maximumRows)
        {
            // Defaults are filled before the paging check, so even the unpaged query always has a
            // WHERE and an ORDER BY clause.
            if (Helper.IsObjectStringEmpty(sortExpression))
            {
                sortExpression = DbHelper.DefaultOrderByString;
            }
            if (Helper.IsObjectStringEmpty(selectCondition))
            {
                selectCondition = DbHelper.DefaultSelectString;
            }
            if (Helper.IsObjectStringEmpty(whereCondition))
            {
                whereCondition = DbHelper.DefaultWhereString;
            }
            // Paging is skipped only when both values are zero; if only maximumRows is zero, e.g.
            // startRowIndex 5, the range is ROW_INDEX > 5 AND ROW_INDEX <= 5 and no rows come
            // back.
            if (Helper.IsNumEmpty(startRowIndex) && Helper.IsNumEmpty(maximumRows))
            {
                return string.Format(Helper.NoPagedFormat, selectCondition, tableName, whereCondition, sortExpression);
            }
            StringBuilder strSQL = new StringBuilder();
            strSQL.Append(string.Format("SELECT {0} FROM", selectCondition));
            // ROW_NUMBER numbers rows from 1 in sortExpression order inside a subquery aliased l,
            // so the outer WHERE can filter on ROW_INDEX, which the WHERE of the same SELECT could
            // not use.
            strSQL.Append(string.Format(" (SELECT {0}, ROW_NUMBER() OVER (ORDER BY {1}) AS ROW_INDEX FROM {2} WHERE {3}) AS l", selectCondition, sortExpression, tableName, whereCondition));
            // startRowIndex is the number of rows to skip: start 20 and maximum 10 give ROW_INDEX
            // > 20 AND ROW_INDEX <= 30, i.e. rows 21 to 30.
            strSQL.Append(string.Format(" WHERE ROW_INDEX > {0} AND ROW_INDEX <= {1}", startRowIndex, startRowIndex + maximumRows));
            return strSQL.ToString();
        }

        public static string GetPath(string directoryPath, string fileName)
        {
            // Avoids a doubled separator: "dir\" and "dir" with "a.txt" both give "dir\a.txt".
            if (directoryPath.EndsWith(Helper.pathSplit))
            {
                return directoryPath + fileName;
            }

            return directoryPath + Helper.pathSplit + fileName;
        }

        public static string GetString(bool boolValue)
        {
            // Renders a bool as "1" or "0".
            return boolValue ? "1" : "0";
        }

        public static string GetString(string str)
        {
            // Turns null into an empty string; any other string, including whitespace, passes
            // through unchanged.
            return str == null ? string.Empty : str;
        }

        /// <summary>
        /// 将字符串转换为固定字节长度的字符串
        /// </summary>
        /// <param name="source">源字符串</param>
        /// <param name="encoding">编码方式</param>
        /// <param name="length">固定长度</param>
        /// <returns>转换后的字符串</returns>
        public static string GetString(string source, Encoding encoding, int length)
        {
            // A zero-filled buffer of exactly length bytes; whatever the text does not fill stays
            // zero and becomes spaces at the end.
            byte[] bytes = new byte[length];
            int count = source.Length;
            // Drops characters from the end until the encoded text fits, so a multi-byte character
            // is never cut in half; in a one-byte encoding with length 4, "ABCDEF" keeps "ABCD",
            // "AB" gives "AB" plus two spaces, and an empty source gives four spaces.
            while (encoding.GetByteCount(source.Substring(0, count)) > length)
            {
                count--;
            }
            encoding.GetBytes(source, 0, count, bytes, 0);
            // The whole buffer is decoded, then the zero padding characters are replaced with
            // spaces, so the result always fills the fixed width.
            return encoding.GetString(bytes).Replace('\0', ' ');
        }

        /// <summary>
        /// 将字符串数组从指定位置取指定长度转换为字符串并将指针指向指定位置加上指定长度
        /// </summary>
        /// <param name="source">源字符数关</param>
        /// <param name="encoding">编码方式</param>
        /// <param name="startIndex">源字符串开始位置</param>
        /// <param name="length">读取字符数组长度</param>
        /// <returns>转换后的字符串</returns>
        public static string GetString(byte[] source, Encoding encoding, ref int startIndex, int length)
        {
            // Reads length bytes at the cursor and moves the cursor past them, so calls made in
            // field order walk a fixed layout; e.g. startIndex 0 and length 4 read bytes 0 to 3
            // and leave startIndex at 4.
            string content = encoding.GetString(source, startIndex, length);
            startIndex = startIndex + length;
            return content;
        }

        /// <summary>
        /// Blank input gives 0; text that is not a whole number in int range raises an AppException
        /// through Throw, so the 0 after it is never returned.
        /// </summary>
        public static int IntParse(string intString)
        {
            try
            {
                if (Helper.IsObjectStringEmpty(intString))
                {
                    return 0;
                }
                return int.Parse(intString.Trim());
            }
            catch (Exception ex)
            {
                Helper.Throw(ex, "请输入数字");
                return 0;
            }
        }

        public static bool IsDataEmpty(DataRow row)
        {
            return row == null;
        }

        public static bool IsDataEmpty(DataSet dataSet)
        {
            // Only the first table is checked; a DataSet whose first table is empty counts as
            // empty even if later tables have rows.
            return (dataSet == null || dataSet.Tables.Count == 0 || dataSet.Tables[0].Rows.Count == 0);
        }

        public static bool IsDataEmpty(DataTable dataTable)
        {
            return dataTable == null || dataTable.Rows.Count == 0;
        }

        public static bool IsDBNull(object obj)
        {
            // A null reference and DBNull.Value, as read from a DataRow or a scalar, both count as
            // no value.
            return obj == null || obj == DBNull.Value;
        }

        public static bool IsNoData(object obj)
        {
            return obj == null;
        }

        public static bool IsNoData<T>(T[] obj)
        {
            return obj == null || obj.Length == 0;
        }

        public static bool IsNumEmpty(int num)
        {
            // Zero means "not given"; GetPagedString uses this to turn paging off.
            return num == 0;
        }

        public static bool IsObjectStringEmpty(object str)
        {
            // Whitespace-only values count as empty here and in the object overload of
            // IsStringEmpty.
            return str == null || str.ToString().Trim() == string.Empty;
        }

        public static bool IsStringEmpty(object rowField)
        {
            return rowField == null || rowField.ToString().Trim() == string.Empty;
        }

        public static bool IsStringEmpty(string str)
        {
            // Unlike the object overload this does not trim, so "  " is not empty; a string-typed
            // argument binds to this overload at compile time.
            return str == null || str == string.Empty;
        }

        public static string Join(char split, ArrayList subStrings)
        {
            List<string> newSubStrings = new List<string>();
            // Null, empty and whitespace-only items are dropped so no doubled separators appear,
            // e.g. ',' with "a", "", "b", " " gives "a,b"; kept items are not trimmed. The foreach
            // casts every ArrayList item to string, so a non-string item throws
            // InvalidCastException.
            foreach (string subString in subStrings)
            {
                if (!Helper.IsObjectStringEmpty(subString))
                {
                    newSubStrings.Add(subString);
                }
            }
            return string.Join(split.ToString(), newSubStrings.ToArray());
        }

        public static string Join(char split, List<string> subStrings)
        {
            // Same filtering as the ArrayList overload; the six Join overloads differ only in
            // separator type and collection type.
            List<string> newSubStrings = new List<string>();
            foreach (string subString in subStrings)
            {
                if (!Helper.IsObjectStringEmpty(subString))
                {
                    newSubStrings.Add(subString);
                }
            }
            return string.Join(split.ToString(), newSubStrings.ToArray());
        }

        public static string Join(char split, string[] subStrings)
        {
            List<string> newSubStrings = new List<string>();
            foreach (string subString in subStrings)
            {
                if (!Helper.IsObjectStringEmpty(subString))
                {
                    newSubStrings.Add(subString);
                }
            }
            return string.Join(split.ToString(), newSubStrings.ToArray());
        }

        public static string Join(string split, ArrayList subStrings)
        {
            List<string> newSubStrings = new List<string>();
            foreach (string subString in subStrings)
            {
                if (!Helper.IsObjectStringEmpty(subString))
                {
                    newSubStrings.Add(subString);
                }
            }
            return string.Join(split, newSubStrings.ToArray());
        }

        public static string Join(string split, List<string> subStrings)
        {
            List<string> newSubStrings = new List<string>();
            foreach (string subString in subStrings)
            {
                if (!Helper.IsObjectStringEmpty(subString))
                {
                    newSubStrings.Add(subString);
                }
            }
            return string.Join(split, newSubStrings.ToArray());
        }

        public static string Join(string split, string[] subStrings)
        {
            List<string> newSubStrings = new List<string>();
            foreach (string subString in subStrings)
            {
                if (!Helper.IsObjectStringEmpty(subString))
                {
                    newSubStrings.Add(subString);
                }
            }
            return string.Join(split, newSubStrings.ToArray());
        }

        public static byte[] JoinBytes(byte[] left, byte[] right)
        {
            // The MemoryStream writes straight into this exactly sized array, so it holds left
            // followed by right; e.g. 3 and 2 bytes give 5 bytes with right starting at index 3.
            byte[] bytes = new byte[left.Length + right.Length];
            using (MemoryStream ms = new MemoryStream(bytes))
            {
                ms.Write(left, 0, left.Length);
                ms.Write(right, 0, right.Length);
                ms.Flush();
                ms.Close();
            }
            return bytes;
        }

        /// <summary>
        /// 输出日志文件
        /// </summary>
        /// <param name="exception">需要记录的信息</param>
        public static void Log(Exception exception)
        {
            // An AppException entry puts ErrorMessage and ">>>>" before the message and stack
            // trace; both forms go through the synchronized Log(string).
            if (exception is AppException)
            {
                AppException appException = exception as AppException;
                Helper.Log(appException.ErrorMessage + ">>>>" + exception.Message + ":" + exception.StackTrace);
            }
            else
            {
                Helper.Log(exception.Message + ":" + exception.StackTrace);
            }
        }

        /// <summary>
        /// 输出日志文件
        /// </summary>
        /// <param name="message">需要记录的信息</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static void Log(string message)
        {
            // Synchronized on a static method locks the Helper type, so threads that log at the
            // same time each write a whole line; Log(byte[]) shares the same lock.
            DateTime currentTime = DateTime.Now;
            // One file per day: the date as yyyyMMdd is appended to the fixed name, and
            // FileMode.Append creates the file when it does not exist.
            string currentDay = currentTime.ToString("yyyyMMdd");
            using (FileStream file = new FileStream(@"C:\CommonUtility" + currentDay + ".txt", FileMode.Append))
            {
                StreamWriter writer = new StreamWriter(file);
                // Each line starts with the long time string, a colon, the milliseconds and a tab.
                writer.Write(currentTime.ToLongTimeString() + ":" + currentTime.Millisecond + "\t");
                writer.WriteLine(message);
                writer.Flush();
                writer.Close();
                file.Close();
            }
        }

        /// <summary>
        /// 输出日志文件
        /// </summary>
        /// <param name="values">需要记录的信息</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static void Log(byte[] values)
        {
            // Raw bytes are appended with no time or separator, so consecutive calls run together
            // in one file.
            using (FileStream file = new FileStream(@"C:\Value.Log", FileMode.Append))
            {
                file.Write(values, 0, values.Length);
                file.Flush();
                file.Close();
            }
        }

        public static int ObjectToNum(object source)
        {
            try
            {
                // Never throws: null gives ErrorNum, and text that int.Parse rejects, such as
                // "3.5" or a value outside int range, is caught and also gives ErrorNum.
                if (source != null)
                {
                    return int.Parse(source.ToString());
                }
                return Helper.ErrorNum;
            }
            catch
            {
                return Helper.ErrorNum;
            }
        }

        public static string ObjectToString(object source)
        {
            if (source != null)
            {
                return source.ToString();
            }
            // Null becomes Define.DefaultString instead of null.
            return Define.DefaultString;
        }

        /// <summary>
        /// 从文件中解析出内容
        /// </summary>
        /// <param name="filePath">指定的文件路径</param>
        /// <returns>从文件中解析出的内容,如果没有记录则返回空串</returns>
        public static string ReadFile(string filePath)
        {
            FileInfo file = new FileInfo(filePath);
            // A missing file and an empty file both give an empty string; OpenText reads the file
            // as UTF-8.
            if (!file.Exists)
            {
                return string.Empty;
            }
            using (StreamReader text = file.OpenText())
            {
                return text.ReadToEnd();
            }
        }

        /// <summary>
        /// 为表指定索引
        /// </summary>
        /// <param name="dataTable">指定的表</param>
        /// <param name="dataKey">指定的索引关键字</param>
        public static DataTable SetPrimaryKey(DataTable dataTable, string dataKey)
        {
            // Changes the passed table and returns the same instance; the key is the single column
            // named dataKey.
            dataTable.PrimaryKey = new DataColumn[] { dataTable.Columns[dataKey] };
            return dataTable;
        }

        public static void Throw(Exception e, string message)
        {
            // Always throws, whatever e is; the new AppException carries only message, so the
            // returns that callers place after Throw are never reached.
            throw new AppException(message);
        }

        /// <summary>
        /// 向文件中写入内容
        /// </summary>
        /// <param name="content">与文件对应的内容</param>
        /// <param name="filePath">指定的文件路径</param>  
        public static void WriteFile(string content, string filePath)
        {
            FileInfo file = new FileInfo(filePath);
            // Deleting first makes the write replace the old contents instead of adding to them;
            // CreateText writes UTF-8.
            if (file.Exists)
            {
                file.Delete();
            }
            using (StreamWriter text = file.CreateText())
            {
                text.Write(content);
                text.Close();
            }
        }
    }
}
