/*
 * Checks that FileModifySorter.Compare, used as a List sort comparison, puts null entries first
 * and orders the rest by last write time, oldest first, and that two FileInfo objects for the same
 * path compare as equal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;
using Sorter = Transfer.CommonUtility.FileModifySorter;

namespace Transfer.Tests
{
    /// <summary>
    /// FileModifySorter orders files by write time, missing entries first.
    /// </summary>
    public class FileModifySorterTests
    {
        [Fact]
        public void SortsByWriteTimeWithMissingEntriesFirst()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            FileInfo[] files = new FileInfo[3];
            for (int i = 0; i < 3; i++)
            {
                string path = Path.Combine(folder, "f" + i);
                File.WriteAllText(path, "x");
                // Write times fall by one day per index, so f0 is the newest and f2 the oldest,
                // and the expected order below is the reverse of creation.
                File.SetLastWriteTime(path, new DateTime(2024, 1, 3 - i));
                files[i] = new FileInfo(path);
            }

            List<FileInfo> list = new List<FileInfo> { files[0], null, files[2], files[1] };
            list.Sort(Sorter.Compare);
            Assert.Equal(new[] { null, files[2], files[1], files[0] }, list);
            Assert.Equal(0, Sorter.Compare(null, null));
            // A fresh FileInfo on the same path compares as equal, so the comparison does not rely
            // on object identity.
            Assert.Equal(0, Sorter.Compare(files[1], new FileInfo(files[1].FullName)));
            Directory.Delete(folder, true);
        }
    }
}
