/*
 * Calls FileStorageWebService directly, as its host would, on the Documents repository. Each test
 * first disposes a GetStorage instance, which loads the configuration of TestRepositories and
 * seeds any files it names. The tests check that Get returns a binary-serialized FileContent and
 * that batch copy and delete take arrays. They also check how exceptions leave the service and how
 * many operations it publishes.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Web.Services.Description;
using Xunit;

namespace TrackIt.Core.FileStorage.Tests
{
    /// <summary>
    /// The web service's methods called as its host calls them, with the credentials first.
    /// </summary>
    public class FileStorageWebServiceTests
    {
        private readonly FileStorageWebService _service = new FileStorageWebService();

        [Fact]
        public void GetPayloadUnpacksToTheStoredBytes()
        {
            TestRepositories.GetStorage().Dispose();
            _service.Create(TestRepositories.Credentials, new FileContent(new byte[] { 1, 2, 3 }), "Documents", "20/a.bin");

            // Payload is the FileContent serialized with BinaryFormatter, so deserializing it
            // gives back the stored bytes.
            using (MemoryStream stream = new MemoryStream(_service.Get(TestRepositories.Credentials, "Documents", "20/a.bin").Payload))
            {
                Assert.Equal(new byte[] { 1, 2, 3 }, ((FileContent)new BinaryFormatter().Deserialize(stream)).RawBytes);
            }
        }

        [Fact]
        public void BatchCopyAndDeleteTakeArraysOfPaths()
        {
            TestRepositories.GetStorage("21/a.txt").Dispose();
            _service.Copy(TestRepositories.Credentials, "Documents", "21/a.txt", new[] { "22/a.txt" });
            Assert.True(File.Exists(TestRepositories.OnDisk("22/a.txt")));

            // Plain entity ids act as folder paths, so this removes folders 21 and 22 whole.
            _service.Delete(TestRepositories.Credentials, "Documents", new[] { "21", "22" });
            Assert.False(Directory.Exists(TestRepositories.OnDisk("21")) || Directory.Exists(TestRepositories.OnDisk("22")));
        }

        [Fact]
        public void FrameworkExceptionsPassUnchangedAndOthersComeWrapped()
        {
            TestRepositories.GetStorage().Dispose();
            Assert.Throws<FileStorageConfigurationException>(() => _service.Get(TestRepositories.Credentials, "Nowhere", "23/a.txt"));

            // A FileContent with no bytes raises an ArgumentNullException inside, which the
            // service wraps in FileStorageException. The configuration error above passes through
            // as thrown.
            FileStorageException wrapped = Assert.Throws<FileStorageException>(() => _service.Create(TestRepositories.Credentials, new FileContent(), "Documents", "23/a.txt"));
            Assert.IsType<ArgumentNullException>(wrapped.InnerException);
        }

        [Fact]
        public void ServiceReflectsIntoAServiceDescription()
        {
            ServiceDescriptionReflector reflector = new ServiceDescriptionReflector();
            reflector.Reflect(typeof(FileStorageWebService), "http://127.0.0.1/FileStorageWebService.asmx");

            // The first port type of the reflected description must list exactly 7 operations.
            Assert.Equal(7, reflector.ServiceDescriptions[0].PortTypes[0].Operations.Count);
        }
    }
}
