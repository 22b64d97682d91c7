/*
 * Tests the Melraria.Utils.IO path and file helpers inside a temporary folder made for each test
 * and deleted in Dispose. The tests cover path joining, saving and reading text and bytes, lock
 * detection, deletion, folder listing, and extraction of password-protected zip archives to disk
 * or to memory streams.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using Melraria.Utils.IO;
using Xunit;

namespace Melraria.Tests
{
    public class FileTests : IDisposable
    {
        /// <summary>
        /// A new GUID for each instance keeps the tests' folders apart, because xUnit creates one
        /// instance per test.
        /// </summary>
        readonly string _folder = Path.Combine(Path.GetTempPath(), "melraria-" + Guid.NewGuid());

        public FileTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void PathsJoinWithSingleBackslashes()
        {
            // Doubled or missing separators between the parts come out as single backslashes.
            Assert.Equal(@"C:\a\b\c.txt", PathHelper.ToFile(@"C:\a\", @"\b", "c.txt"));
            Assert.Equal(@"C:\a\b.txt", @"C:\a".Join("b.txt"));
            Assert.Equal("b.txt", @"C:\a\b.txt".GetName());
            // GetDirectory keeps the trailing backslash.
            Assert.Equal(@"C:\a\", @"C:\a\b.txt".GetDirectory());
        }

        [Fact]
        public void SaveReadLockAndDelete()
        {
            "first".SaveTo(_folder, "note.txt");
            "second".SaveTo(_folder, "note.txt");

            // The second SaveTo replaced the first content rather than appending to it.
            Assert.True(_folder.Exists("note.txt"));
            Assert.Equal("second", _folder.GetContent("note.txt"));
            // The bytes read back equal the UTF-8 form of the saved text.
            Assert.Equal(Encoding.UTF8.GetBytes("second"), FileHelper.GetBytesContent(_folder, "note.txt"));
            var path = PathHelper.ToFile(_folder, "note.txt");
            // Holding the file open with FileShare.None is what makes IsLocked report true; the
            // using closes it again before the delete.
            Assert.False(path.IsLocked());
            using (File.Open(path, FileMode.Open, FileAccess.Read, FileShare.None))
                Assert.True(path.IsLocked());

            // DeleteFile is called as an extension on string.Empty, with the folder and file name
            // as its arguments.
            string.Empty.DeleteFile(_folder, "note.txt");

            Assert.False(_folder.Exists("note.txt"));
            // After deletion, both readers return null instead of throwing.
            Assert.Null(_folder.GetContent("note.txt"));
            Assert.Null(FileHelper.GetBytesContent(_folder, "note.txt"));
        }

        [Fact]
        public void ListsFilesBeforeThoseOfSubfolders()
        {
            Directory.CreateDirectory(Path.Combine(_folder, "sub"));
            File.WriteAllText(Path.Combine(_folder, "sub", "b.txt"), "b");
            File.WriteAllText(Path.Combine(_folder, "a.txt"), "a");

            // The root's a.txt comes before sub's b.txt even though b.txt was written first.
            Assert.Equal(new[] { "a.txt", "b.txt" }, FileHelper.GetFilesFromFolder(_folder).Select(Path.GetFileName));
        }

        string MakeZip(string password, params string[] names)
        {
            var zip = Path.Combine(_folder, "archive.zip");
            // Setting Password makes each entry encrypted. Each entry holds "content of " plus its
            // name, which the extraction asserts compare against.
            using (var output = new ZipOutputStream(File.Create(zip)) { Password = password })
            {
                foreach (var name in names)
                {
                    output.PutNextEntry(new ZipEntry(name));
                    var content = Encoding.UTF8.GetBytes("content of " + name);
                    output.Write(content, 0, content.Length);
                }
            }
            return zip;
        }

        [Fact]
        public void ExtractsToDiskWithPasswordAndSkipsEntriesOutsideTheFolder()
        {
            // "../outside.txt" points above the target folder, into _folder itself.
            var zip = MakeZip("secret", "dir/inner.txt", "../outside.txt");
            var target = Path.Combine(_folder, "out");

            FileHelper.ExtractZipFile2Disk(zip, "secret", target);

            Assert.Equal("content of dir/inner.txt", File.ReadAllText(Path.Combine(target, "dir", "inner.txt")));
            // outside.txt would land in _folder if the entry's relative path were followed; the
            // assert expects it to be absent.
            Assert.False(File.Exists(Path.Combine(_folder, "outside.txt")));
        }

        [Fact]
        public void ExtractsToMemoryStreams()
        {
            var zip = MakeZip("secret", "a.txt", "b.txt");

            var streams = FileHelper.ExtractZipFile(zip, "secret");

            // The streams come back in the order the entries were written.
            Assert.Equal(new[] { "content of a.txt", "content of b.txt" }, streams.Select(s => Encoding.UTF8.GetString(s.ToArray())));
            // A wrong password must throw, and any exception type is accepted.
            Assert.ThrowsAny<Exception>(() => FileHelper.ExtractZipFile(zip, "wrong"));
        }
    }
}
