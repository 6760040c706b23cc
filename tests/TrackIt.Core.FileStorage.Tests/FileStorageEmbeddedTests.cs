/*
 * Exercises local disk storage from the factory against the Documents repository that
 * TestRepositories saves, checking results directly on disk through OnDisk. Each test seeds its
 * own entity folders with GetStorage, where every file holds its own path as text, so a copied or
 * renamed file can be recognised by its content. The tests also cover the factory's default
 * implementation with a given host and port, and the order of observer calls around operations.
 * They also check which exception type, code, message and inner exception each failing case
 * produces.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Xunit;

namespace TrackIt.Core.FileStorage.Tests
{
    /// <summary>
    /// Local disk storage as FileStorageFactory builds it from the tests' configuration.
    /// </summary>
    public class FileStorageEmbeddedTests
    {
        [Fact]
        public void CreateReplacesTheFileAndGetReturnsItsBytes()
        {
            using (FileStorage storage = TestRepositories.GetStorage("1/a.txt"))
            {
                // GetFileStoragePath builds the path of a.txt in entity folder 1, the same file
                // that setup wrote with the text 1/a.txt, so this call overwrites it.
                storage.Create(new FileContent(Encoding.UTF8.GetBytes("second")), "Documents", FileStoragePath.GetFileStoragePath(1, "a.txt"));

                Assert.Equal("second", File.ReadAllText(TestRepositories.OnDisk("1/a.txt")));
                Assert.Equal("second", Encoding.UTF8.GetString(storage.Get("Documents", "1/a.txt").RawBytes));
            }
        }

        [Fact]
        public void DeleteRemovesAFileOrSeveralEntityFolders()
        {
            using (FileStorage storage = TestRepositories.GetStorage("2/a.txt", "3/a.txt", "4/a.txt"))
            {
                storage.Delete("Documents", "2/a.txt");
                storage.Delete("Documents", FileStoragePath.GetFileStoragePaths(new[] { 3, 4 }));

                Assert.False(File.Exists(TestRepositories.OnDisk("2/a.txt")));
                // Deleting a single file keeps its entity folder, while the entity-id form above
                // removes folders 3 and 4 whole.
                Assert.True(Directory.Exists(TestRepositories.OnDisk("2")));
                Assert.False(Directory.Exists(TestRepositories.OnDisk("3")) || Directory.Exists(TestRepositories.OnDisk("4")));
            }
        }

        [Fact]
        public void CopyWritesOneOrSeveralDestinations()
        {
            using (FileStorage storage = TestRepositories.GetStorage("5/a.txt"))
            {
                storage.Copy("Documents", "5/a.txt", "6/b.txt");
                // Destinations may lie in a new entity folder or in the source's own folder;
                // folders that do not exist yet, such as 6 and 7, are created.
                storage.Copy("Documents", "5/a.txt", new List<string> { "7/c.txt", "5/d.txt" });

                foreach (string destinationPath in new[] { "6/b.txt", "7/c.txt", "5/d.txt" })
                {
                    // Setup wrote the text 5/a.txt into the source, so each destination must hold
                    // that same text.
                    Assert.Equal("5/a.txt", File.ReadAllText(TestRepositories.OnDisk(destinationPath)));
                }
            }
        }

        [Fact]
        public void RenameKeepsTheFileInItsFolder()
        {
            using (FileStorage storage = TestRepositories.GetStorage("8/a.txt"))
            {
                storage.Rename("Documents", "8/a.txt", "b.txt");

                Assert.False(File.Exists(TestRepositories.OnDisk("8/a.txt")));
                // The text 8/a.txt shows that this is the original file, moved within folder 8.
                Assert.Equal("8/a.txt", File.ReadAllText(TestRepositories.OnDisk("8/b.txt")));
            }
        }

        [Fact]
        public void FactoryBuildsTheEmbeddedTypeWhenNoneIsSetAndAppliesHostAndPort()
        {
            Assert.True(FileStorageFactory.IsRunning);
            Assert.Equal(typeof(FileStorageEmbedded).FullName, FileStorageFactory.GetInstanceInformation().ImplementationClass);

            // This overload sets host and port on the instance. It is disposed by hand rather than
            // in a using block so that IsRunning can be checked afterwards.
            FileStorage storage = FileStorageFactory.GetInstance(TestRepositories.Credentials, "storage.example", 81);
            Assert.Equal("storage.example", storage.GetInstanceInformation().Host);
            Assert.Equal(81, storage.GetInstanceInformation().Port);
            storage.Dispose();
            Assert.False(storage.IsRunning);
        }

        [Fact]
        public void ObserverIsToldBeforeAndAfterEachSuccessfulOperation()
        {
            using (FileStorage storage = TestRepositories.GetStorage())
            {
                // Calls is static and collects the operations of every other test as well, so it
                // is emptied before recording.
                RecordingObserver.Calls.Clear();
                storage.Create(new FileContent(new byte[3]), "Documents", "9/a.txt");
                storage.Copy("Documents", "9/a.txt", new List<string> { "9/b.txt", "9/c.txt" });
                // A failing Get records PreGet but no PostGet, since post calls follow only
                // success. Create records its byte length of 3, and the batch copy records its
                // destinations joined by commas.
                Assert.ThrowsAny<FileStorageException>(() => storage.Get("Documents", "9/none.txt"));

                Assert.Equal(new[]
                {
                    "PreCreate 3 Documents 9/a.txt", "PostCreate 3 Documents 9/a.txt",
                    "PreCopy Documents 9/a.txt 9/b.txt,9/c.txt", "PostCopy Documents 9/a.txt 9/b.txt,9/c.txt",
                    "PreGet Documents 9/none.txt"
                }, RecordingObserver.Calls);
            }
        }

        [Fact]
        public void RepositoryErrorsNameTheRepository()
        {
            using (FileStorage storage = TestRepositories.GetStorage("10/a.txt"))
            {
                FileStorageException notConfigured = Assert.Throws<FileStorageConfigurationException>(() => storage.Get("Nowhere", "10/a.txt"));
                Assert.Equal("The repository is not configured. Repository Name=Nowhere", notConfigured.Message);
                // Missing is configured to a folder that does not exist, so the directory error
                // comes wrapped. Get on 10 names the entity folder itself rather than a file.
                Assert.IsType<DirectoryNotFoundException>(Assert.Throws<RepositoryDirectoryNotFoundException>(() => storage.Get("Missing", "10/a.txt")).InnerException);
                Assert.Equal("The repository is not configured. Repository Name=Documents", Assert.Throws<RepositoryUnauthorizedAccessException>(() => storage.Get("Documents", "10")).Message);
            }
        }

        [Fact]
        public void FileErrorsCarryTheOperationsCodeAndArguments()
        {
            using (FileStorage storage = TestRepositories.GetStorage("11/a.txt", "11/b.txt"))
            {
                Assert.IsType<FileNotFoundException>(Assert.Throws<FileContentNotFoundException>(() => storage.Get("Documents", "11/none.txt")).InnerException);

                // Assert.Same means the error code is one shared instance. The message is that
                // code's text followed by the call's source and destination.
                FileStorageException copy = Assert.Throws<FileContentNotFoundException>(() => storage.Copy("Documents", "11/none.txt", "12/a.txt"));
                Assert.Same(FileStorageErrorCode.Copy, copy.ErrorCode);
                Assert.Equal("The file could not be copied. Source=11/none.txt Destination=12/a.txt", copy.Message);

                // 11/b.txt already exists from setup, and the rename is expected to fail with both
                // of its arguments in the message.
                FileStorageException rename = Assert.Throws<FileStorageException>(() => storage.Rename("Documents", "11/a.txt", "b.txt"));
                Assert.Equal("The file could not be renamed. Source=11/a.txt Destination=b.txt", rename.Message);
            }
        }
    }
}
