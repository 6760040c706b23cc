/*
 * Checks the shared rules of the storage component that lie outside any one operation.
 * FileStorageException builds its message from an error code plus arguments, and keeps both the
 * message and the code across binary serialization. FileStoragePath converts between storage URIs
 * and entity-folder paths, and configuration sections, local and remote apart, save and read back.
 * The theory drives the factory in fresh application domains with a written deployment file, to
 * see the error that each unusable implementation class produces.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using TrackIt.Core.Configuration;
using Xunit;

namespace TrackIt.Core.FileStorage.Tests
{
    /// <summary>
    /// Error messages, storage URIs, configuration and the factory's failures.
    /// </summary>
    public class FileStorageRulesTests
    {
        [Fact]
        public void ErrorMessageIsTheCodesDefaultMessageWithTheArgumentsAndSurvivesSerialization()
        {
            IOException wrappedException = new IOException("disk");
            // The arguments follow the code's default message as Source and Destination. With only
            // an inner exception, the message is the inner exception's own.
            FileStorageException exception = new FileStorageException(wrappedException, FileStorageErrorCode.Copy, "a", "b");
            Assert.Equal("The file could not be copied. Source=a Destination=b", exception.Message);
            Assert.Same(wrappedException, exception.InnerException);
            Assert.Equal("disk", new FileStorageException(wrappedException).Message);

            // BinaryFormatter round trip: the copy must keep the message and the error code's Code
            // value.
            BinaryFormatter formatter = new BinaryFormatter();
            MemoryStream stream = new MemoryStream();
            formatter.Serialize(stream, exception);
            stream.Position = 0;
            FileStorageException copy = (FileStorageException)formatter.Deserialize(stream);
            Assert.Equal(exception.Message, copy.Message);
            Assert.Equal(FileStorageErrorCode.Copy.Code, copy.ErrorCode.Code);
        }

        [Fact]
        public void UriRoundTripsAndGivesTheFileStoragePath()
        {
            string uri = FileStoragePath.GetUri("ImageRepository", 12, "a.png");
            string repository;
            int entityId;
            string fileName;
            FileStoragePath.ParseUri(uri, out repository, out entityId, out fileName);

            Assert.Equal("storage://ImageRepository/12/a.png", uri);
            Assert.Equal(new object[] { "ImageRepository", 12, "a.png" }, new object[] { repository, entityId, fileName });
            Assert.Equal(Path.Combine("12", "a.png"), FileStoragePath.GetFileStoragePath(uri));
        }

        [Fact]
        public void UriWithoutThreePartsGivesNoNamesAndANonNumericEntityThrows()
        {
            string repository;
            int entityId;
            string fileName;
            // With only two parts after the scheme, the names come back empty and the entity id as
            // -1, without an exception.
            FileStoragePath.ParseUri("storage://ImageRepository/a.png", out repository, out entityId, out fileName);

            Assert.Equal(new object[] { "", -1, "" }, new object[] { repository, entityId, fileName });
            // Three parts with a non-numeric entity make GetFileStoragePath throw FormatException
            // instead.
            Assert.Throws<FormatException>(() => FileStoragePath.GetFileStoragePath("storage://ImageRepository/x/a.png"));
        }

        [Fact]
        public void SavedConfigurationIsReadBack()
        {
            ConfigurationSection configuration = FileStorage.Configuration;
            configuration["Saved"] = "local";
            // The local section is saved through ConfigurationManager directly. Remote settings go
            // through their own save and are read back from RemoteConfiguration.
            FileStorage.ConfigurationManager.SaveConfiguration(configuration);
            ConfigurationSection remoteConfiguration = new ConfigurationSection();
            remoteConfiguration["Host"] = "storage.example";
            FileStorage.SaveRemoteConfiguration(remoteConfiguration);

            Assert.Equal("local", FileStorage.Configuration["Saved"]);
            // Arguments are evaluated left to right. Reading DocumentsFolder therefore runs the
            // static constructor of TestRepositories, which saves Documents before Configuration
            // is read here.
            Assert.Equal(TestRepositories.DocumentsFolder, FileStorage.Configuration["Documents"]);
            Assert.Equal("storage.example", FileStorage.RemoteConfiguration["Host"]);
        }

        /// <summary>
        /// The factory reads its deployment once per process, so each case runs in a new application domain.
        /// </summary>
        [Theory]
        [InlineData("", "TrackIt.Core.Configuration.ConfigurationException: The configuration could not be loaded. Implementation class not specified in configuration.")]
        [InlineData("TrackIt.Core.FileStorage.FileStorage, Nowhere", "TrackIt.Core.Configuration.ConfigurationException: The configuration could not be loaded. Cannot load type: TrackIt.Core.FileStorage.FileStorageEmbedded, Nowhere")]
        [InlineData("FileStorage", "TrackIt.Core.FileStorage.FileStorageException: The component could not be initialized.")]
        public void FactoryRefusesAnImplementationClassItCannotLoad(string implementationClass, string expected)
        {
            // Each case gets its own random temporary folder, holding a configuration file whose
            // deployment names only that case's implementation class.
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            File.WriteAllText(Path.Combine(folder, "TrackIt.Core.FileStorage.config"), "<configuration><deployment><add name=\"ImplementationClass\" value=\"" + implementationClass + "\" /></deployment></configuration>");
            // Environment variables are process-wide, so the new domain sees this folder too; the
            // variable is cleared in finally so that later tests do not pick it up.
            Environment.SetEnvironmentVariable("TRACKIT_CONFIGURATION_FOLDER", folder);
            // A new domain with the same setup starts the factory from nothing, since the factory
            // has not yet read its deployment there.
            AppDomain domain = AppDomain.CreateDomain("factory", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.DoCallBack(GetInstanceInThisDomain);
                // Only a string crosses back, through domain data; if GetInstance did not throw,
                // the data is null and the assert fails.
                Assert.Equal(expected, domain.GetData("exception"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("TRACKIT_CONFIGURATION_FOLDER", null);
                // Unloading discards the domain along with the factory state loaded in it.
                AppDomain.Unload(domain);
            }
        }

        private static void GetInstanceInThisDomain()
        {
            try
            {
                // Null credentials are enough, since each case expects the failure to come while
                // the implementation is loaded.
                FileStorageFactory.GetInstance(null);
            }
            catch (Exception exception)
            {
                // Type name and message are joined into one string so that the result can be
                // stored as domain data and compared in the calling domain.
                AppDomain.CurrentDomain.SetData("exception", exception.GetType().FullName + ": " + exception.Message);
            }
        }
    }
}
