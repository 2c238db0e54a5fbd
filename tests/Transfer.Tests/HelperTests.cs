/*
 * Unit tests for the static Helper utilities: parsing text to numbers, dates and bools with
 * AppException on bad input, building paged SELECT text, and counts and lists looked up by a
 * type's assembly-qualified name against the test database. They also cover joins that drop blank
 * items, fixed-width strings measured in GB2312 bytes, file reads and writes, path joining and the
 * daily log file. Only PagedSqlAndListsByTypeName touches the database, and it resets it through
 * TestDb first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using CommonUtility;
using Transfer.DataObjects;
using Xunit;

namespace Transfer.Tests
{
    /// <summary>
    /// Helper's parsing, paged SQL, joins, fixed-width strings, files and log.
    /// </summary>
    public class HelperTests
    {
        [Fact]
        public void Parsing()
        {
            Assert.Equal(42, Helper.IntParse(" 42 "));
            // Whitespace-only input gives zero rather than an exception, while the non-numeric
            // text below throws.
            Assert.Equal(0, Helper.IntParse(" "));
            Assert.Equal(2.5, Helper.DoubleParse("2.5"));
            Assert.Equal(Define.DefaultDateTime, Helper.DateParse(null));
            Assert.Equal(new DateTime(2024, 2, 3), Helper.DateParse("2024-02-03"));
            Assert.True(Helper.BoolParse(" True "));
            Assert.Equal("请输入数字", Assert.Throws<AppException>(() => Helper.IntParse("x")).ErrorMessage);
            Assert.Throws<AppException>(() => Helper.DateParse("not a date"));
            Assert.Throws<AppException>(() => Helper.BoolParse("yes"));
            // ObjectToNum reports failure through Helper.ErrorNum instead of throwing, for both
            // bad text and null.
            Assert.Equal(Helper.ErrorNum, Helper.ObjectToNum("x"));
            Assert.Equal(Helper.ErrorNum, Helper.ObjectToNum(null));
            // Get returns the number between the first ':' and the following ';', here 12.5, and
            // falls back to zero when the separators are absent.
            Assert.Equal(12.5m, Helper.Get("a-x:12.5;rest", ':', ';'));
            Assert.Equal(decimal.Zero, Helper.Get("12.5", ':', ';'));
        }

        [Fact]
        public void PagedSqlAndListsByTypeName()
        {
            // With null columns, order and filter and a page size of zero, the text is a plain
            // SELECT with a 1=1 filter ordered by ResourceID. With offset 10 and size 5 it wraps
            // ROW_NUMBER and keeps rows 11 to 15.
            Assert.Equal("SELECT  *  FROM T WHERE  1=1  ORDER BY  ResourceID ", Helper.GetPagedString("T", null, null, null, 0, 0));
            Assert.Equal("SELECT a FROM (SELECT a, ROW_NUMBER() OVER (ORDER BY b) AS ROW_INDEX FROM T WHERE c=1) AS l WHERE ROW_INDEX > 10 AND ROW_INDEX <= 15",
                Helper.GetPagedString("T", "a", "b", "c=1", 10, 5));

            TestDb.Reset();
            for (int i = 1; i <= 4; i++)
            {
                // Even-numbered rows are valid, so two of the four match Valid = 1.
                DbHelper.Insert(new SendConfig { ResourceID = "S" + i, Valid = i % 2 == 0 });
            }
            string type = typeof(SendConfig).AssemblyQualifiedName;
            Assert.Equal(2, Helper.GetCount(type, null, "Valid = 1"));
            // Passing the SendConfig.EmptyInstance object in place of the type name also works and
            // counts all four rows.
            Assert.Equal(4, Helper.GetCount(SendConfig.EmptyInstance, "ResourceID", null));
            Assert.Equal(3, Helper.GetList(type, "3", null, "ResourceID DESC", 0, 0).Rows.Count);
            // Descending order gives S4, S3, S2, S1, so offset 1 with page size 1 skips S4 and
            // returns S3.
            Assert.Equal("S3", Helper.GetList(type, string.Empty, null, "ResourceID DESC", 1, 1).Rows[0]["ResourceID"]);
        }

        [Fact]
        public void JoinsSkipEmptyItems()
        {
            Assert.Equal("a,b", Helper.Join(',', new[] { "a", " ", null, "b" }));
            Assert.Equal("a--b", Helper.Join("--", new List<string> { "", "a", "b" }));
            Assert.Equal(new byte[] { 1, 2, 3 }, Helper.JoinBytes(new byte[] { 1 }, new byte[] { 2, 3 }));
        }

        [Fact]
        public void FixedWidthStrings()
        {
            Encoding gb2312 = Encoding.GetEncoding("GB2312");
            // GB2312 takes two bytes for the Chinese character and one for A, three in all, so two
            // spaces pad the result to five bytes.
            Assert.Equal("中A  ", Helper.GetString("中A", gb2312, 5));

            byte[] source = gb2312.GetBytes("AB中文rest");
            int index = 0;
            // Each call reads the given number of bytes starting at index and advances index. The
            // Chinese pair takes four bytes, and GetBytes without a length takes the remaining
            // four.
            Assert.Equal("AB", Helper.GetString(source, gb2312, ref index, 2));
            Assert.Equal("中文", Helper.GetString(source, gb2312, ref index, 4));
            Assert.Equal(Encoding.ASCII.GetBytes("rest"), Helper.GetBytes(source, gb2312, ref index));
            Assert.Equal(source.Length, index);
        }

        [Fact]
        public void FixedWidthStringsAreCutToTheLength()
        {
            Encoding gb2312 = Encoding.GetEncoding("GB2312");
            Assert.Equal("ABC", Helper.GetString("ABCDEF", gb2312, 3));
            // Cutting at three bytes would split the second character, so only the first one is
            // kept and a space fills the third byte.
            Assert.Equal("中 ", Helper.GetString("中文", gb2312, 3));
        }

        [Fact]
        public void FilesAndLog()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            // A file that does not exist reads as an empty string.
            Assert.Equal(string.Empty, Helper.ReadFile(path));
            Helper.WriteFile("first, longer", path);
            // The shorter second write must replace the whole file, or the tail of the first text
            // would remain.
            Helper.WriteFile("second", path);
            Assert.Equal("second", Helper.ReadFile(path));
            File.Delete(path);
            // GetPath adds a backslash only when the folder does not already end with one.
            Assert.Equal(@"dir\f", Helper.GetPath(@"dir\", "f"));
            Assert.Equal(@"dir\f", Helper.GetPath("dir", "f"));

            string marker = Guid.NewGuid().ToString();
            Helper.Log(new AppException(marker));
            // The log goes to a file on drive C named after the current day, and each entry puts
            // the message before a >>>> marker.
            Assert.Contains(marker + ">>>>", File.ReadAllText(@"C:\CommonUtility" + DateTime.Now.ToString("yyyyMMdd") + ".txt"));
            Assert.StartsWith("[" + marker + "] ", Helper.GetErrorString(new AppException(marker)));
        }
    }
}
