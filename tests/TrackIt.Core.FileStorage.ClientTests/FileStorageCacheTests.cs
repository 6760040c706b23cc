/*
 * Runs the factory-built storage against the service that the test command starts from web/. It
 * checks files both on the server's disk and in the client cache folder under
 * ClientDataCacheRootPath. Plain repositories pass straight through to the server, while the image
 * repository also writes each file into the cache and answers later Gets from it. The lock test
 * swaps in HeldDelegator to hold one Get open, and shows that a second instance waits for it and
 * then reads the cache instead of the service. Tests share the server folders and the cache, so
 * parallel runs are turned off for the assembly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TrackIt.Core.Configuration;
using TrackIt.Core.Credential;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TrackIt.Core.FileStorage.ClientTests
{
    /// <summary>
    /// The Cache instance type, as FileStorageFactory builds it, against the service that the test
    /// command started from web/.
    /// </summary>
    public class FileStorageCacheTests
    {
        /// <summary>
        /// Every file the tests write, and every answer from the held delegator, holds these bytes,
        /// so any Get can be compared against them.
        /// </summary>
        private static readonly byte[] Bytes = Encoding.UTF8.GetBytes("remote");

        private static FileStorage GetStorage()
        {
            return FileStorageFactory.GetInstance(new SecurityCredentials { UserName = "tester" });
        }

        /// <summary>
        /// Where the service keeps a file, by the server's configuration in web/.
        /// </summary>
        private static string OnServer(string repositoryName, string path)
        {
            // Walks up from the test output folder to the first ancestor that holds a web folder;
            // if no ancestor has one, Parent becomes null and the loop throws.
            DirectoryInfo directory = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(directory.FullName, "web")))
            {
                directory = directory.Parent;
            }

            return Path.Combine(directory.FullName, "web", "repositories", repositoryName, path);
        }

        [Fact]
        public void OtherRepositoriesWorkOnTheServer()
        {
            using (FileStorage storage = GetStorage())
            {
                Assert.True(storage.IsRunning);
                storage.Create(new FileContent(Bytes), "DocumentRepository", "100/a.txt");
                Assert.Equal(Bytes, File.ReadAllBytes(OnServer("DocumentRepository", "100/a.txt")));
                Assert.Equal(Bytes, storage.Get("DocumentRepository", "100/a.txt").RawBytes);

                // Copies to two entity folders at once. Rename below takes only a new file name,
                // so 101/a.txt becomes 101/b.txt in the same folder.
                storage.Copy("DocumentRepository", "100/a.txt", new List<string> { "101/a.txt", "102/a.txt" });
                storage.Rename("DocumentRepository", "101/a.txt", "b.txt");
                Assert.Equal(Bytes, File.ReadAllBytes(OnServer("DocumentRepository", "101/b.txt")));
                Assert.Equal(Bytes, File.ReadAllBytes(OnServer("DocumentRepository", "102/a.txt")));
                Assert.False(File.Exists(OnServer("DocumentRepository", "101/a.txt")));

                storage.Delete("DocumentRepository", "102/a.txt");
                // GetFileStoragePaths turns entity ids 100 and 101 into their folder paths, so
                // this removes both folders along with whatever they still hold.
                storage.Delete("DocumentRepository", FileStoragePath.GetFileStoragePaths(new[] { 100, 101 }));
                Assert.False(File.Exists(OnServer("DocumentRepository", "102/a.txt")));
                Assert.False(Directory.Exists(OnServer("DocumentRepository", "100")) || Directory.Exists(OnServer("DocumentRepository", "101")));
            }
        }

        [Fact]
        public void ImagesAreReadFromTheCacheAfterTheFirstGetUntilDeleted()
        {
            string cachedFilePath = Path.Combine(CacheConfigurationValues.ClientDataCacheRootPath, "FileStorageCache", "Images", "200", "a.png");
            using (FileStorage storage = GetStorage())
            {
                // Create on the image repository also fills the cache, which the next assert
                // reads. The cache file is then deleted so that the following Get must fetch from
                // the server.
                storage.Create(new FileContent(Bytes), "ImageRepository", "200/a.png");
                Assert.Equal(Bytes, File.ReadAllBytes(cachedFilePath));
                File.Delete(cachedFilePath);

                Assert.Equal(Bytes, storage.Get("ImageRepository", "200/a.png").RawBytes);
                // With the server copy gone, the second Get can only succeed from the cache entry
                // that the first Get wrote.
                File.Delete(OnServer("ImageRepository", "200/a.png"));
                Assert.Equal(Bytes, storage.Get("ImageRepository", "200/a.png").RawBytes);

                storage.Delete("ImageRepository", "200/a.png");
                Assert.False(File.Exists(cachedFilePath));
            }
        }

        [Fact]
        public void ANewInstanceKeepsTheImageLockThatARunningGetHolds()
        {
            HeldDelegator first = new HeldDelegator();
            HeldDelegator second = new HeldDelegator();
            // Released in advance so that, should the second instance ever reach its delegator,
            // its Get returns instead of hanging the test.
            second.Release.Set();
            using (FileStorageInterceptor storage = (FileStorageInterceptor)GetStorage())
            {
                storage.SecureDelegator = first;
                Task<FileContent> firstGet = Task.Run(() => storage.Get("ImageRepository", "300/a.png"));
                // Once Entered is set, the first Get is inside the delegator and holds the lock on
                // 300/a.png; the timeout is in milliseconds.
                Assert.True(first.Entered.Wait(10000));
                using (FileStorageInterceptor other = (FileStorageInterceptor)GetStorage())
                {
                    other.SecureDelegator = second;
                    Task<FileContent> secondGet = Task.Run(() => other.Get("ImageRepository", "300/a.png"));
                    // Half a second without entering shows that the second instance's Get is
                    // blocked on the lock the first one holds.
                    Assert.False(second.Entered.Wait(500));

                    first.Release.Set();
                    Assert.Equal(Bytes, firstGet.Result.RawBytes);
                    Assert.Equal(Bytes, secondGet.Result.RawBytes);
                    // After the first Get fills the cache, the second Get is served from it and
                    // never calls its own delegator.
                    Assert.False(second.Entered.IsSet);
                }
            }

            // Removes the cache entry so that a later run's first Get reaches the delegator again.
            // Otherwise that Get would be answered from the cache, Entered would never be set, and
            // the wait above would fail.
            File.Delete(Path.Combine(CacheConfigurationValues.ClientDataCacheRootPath, "FileStorageCache", "Images", "300", "a.png"));
        }

        [Fact]
        public void RepositoryTheServerDoesNotKnowFailsWithItsMessage()
        {
            using (FileStorage storage = GetStorage())
            {
                // The server's error is expected to reach the client with its message text intact,
                // whatever exception type carries it.
                Exception exception = Assert.ThrowsAny<Exception>(() => storage.Get("Nowhere", "1/a.txt"));
                Assert.Contains("The repository is not configured. Repository Name=Nowhere", exception.Message);
            }
        }

        /// <summary>
        /// The service's client, but each Get waits until released and answers the test's bytes.
        /// </summary>
        private class HeldDelegator : FileStorageSecureDelegator, IFileStorageSecureDelegator
        {
            public readonly ManualResetEventSlim Entered = new ManualResetEventSlim();
            public readonly ManualResetEventSlim Release = new ManualResetEventSlim();

            /// <summary>
            /// Listing IFileStorageSecureDelegator again on this class lets this explicit Get
            /// replace the base class's mapping for calls made through the interface; the other
            /// methods keep the base behaviour.
            /// </summary>
            FileContent IFileStorageSecureDelegator.Get(SecurityCredentials credentials, string repositoryName, string path)
            {
                Entered.Set();
                Release.Wait();
                return new FileContent(Bytes);
            }
        }
    }
}
