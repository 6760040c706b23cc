/*
 * Gives every test in this assembly the same storage setup and records observer calls. The static
 * constructor saves two repositories into the component's configuration before any test reaches
 * GetStorage or OnDisk. GetStorage then seeds files whose content is their own path.
 * RecordingObserver appends each call it receives to a static list, which tests clear and then
 * compare. Because the configuration, the folders and that list are shared, parallel test runs are
 * turned off.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using TrackIt.Core.Configuration;
using TrackIt.Core.Credential;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TrackIt.Core.FileStorage.Tests
{
    /// <summary>
    /// Saves the tests' repositories into the component's configuration once: Documents in a temporary
    /// folder, Missing in a folder that does not exist; every
    /// test reaches them through GetStorage or OnDisk.
    /// </summary>
    internal static class TestRepositories
    {
        public static readonly string DocumentsFolder;

        static TestRepositories()
        {
            // A random folder name keeps each run's repositories apart from those of earlier runs.
            string rootFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            DocumentsFolder = Directory.CreateDirectory(Path.Combine(rootFolder, "Documents")).FullName;
            ConfigurationSection configuration = FileStorage.Configuration;
            configuration["Documents"] = DocumentsFolder;
            // Missing is combined but never created, so operations on it find no directory.
            configuration["Missing"] = Path.Combine(rootFolder, "Missing");
            // The section read from Configuration is saved back with its existing entries plus the
            // two new names.
            FileStorage.SaveConfiguration(configuration);
        }

        public static readonly SecurityCredentials Credentials = new SecurityCredentials { UserName = "tester" };

        /// <summary>
        /// A storage from the factory, with a file in Documents at each path that holds the path.
        /// </summary>
        public static FileStorage GetStorage(params string[] paths)
        {
            FileStorage storage = FileStorageFactory.GetInstance(Credentials);
            foreach (string path in paths)
            {
                // Each file holds its own path as text; for example, 5/a.txt contains the text
                // 5/a.txt, so tests can tell which file ended up where.
                storage.Create(new FileContent(Encoding.UTF8.GetBytes(path)), "Documents", path);
            }

            return storage;
        }

        public static string OnDisk(string path)
        {
            // Path.Combine accepts the forward-slash storage paths, so 1/a.txt maps to that file
            // under DocumentsFolder.
            return Path.Combine(DocumentsFolder, path);
        }
    }

    /// <summary>
    /// The observer class that the tests' configuration names: records each call with its arguments.
    /// </summary>
    public class RecordingObserver : AbstractFileStorageObserver
    {
        /// <summary>
        /// Static and without a lock, this list is shared by all tests, which run one at a time.
        /// </summary>
        public static readonly List<string> Calls = new List<string>();

        private static void Record(string call, params object[] arguments)
        {
            // Collections such as batch paths are joined with commas. A string is not an
            // IEnumerable<string>, so strings and numbers go through Convert.ToString, which gives
            // empty text for null.
            Calls.Add(call + " " + string.Join(" ", arguments.Select(argument => argument is IEnumerable<string> ? string.Join(",", (IEnumerable<string>)argument) : Convert.ToString(argument))));
        }

        public override void PreGet(string repositoryName, string path) => Record("PreGet", repositoryName, path);
        public override void PostGet(string repositoryName, string path) => Record("PostGet", repositoryName, path);
        /// <summary>
        /// A FileContent without bytes records its length as null, which prints as an empty
        /// argument between two spaces.
        /// </summary>
        public override void PreCreate(FileContent fileContent, string repositoryName, string path) => Record("PreCreate", fileContent.RawBytes?.Length, repositoryName, path);
        public override void PostCreate(FileContent fileContent, string repositoryName, string path) => Record("PostCreate", fileContent.RawBytes?.Length, repositoryName, path);
        public override void PreDelete(string repositoryName, string path) => Record("PreDelete", repositoryName, path);
        public override void PostDelete(string repositoryName, string path) => Record("PostDelete", repositoryName, path);
        public override void PreDelete(string repositoryName, ICollection<string> paths) => Record("PreDelete", repositoryName, paths);
        public override void PostDelete(string repositoryName, ICollection<string> paths) => Record("PostDelete", repositoryName, paths);
        public override void PreCopy(string repositoryName, string sourcePath, string destinationPath) => Record("PreCopy", repositoryName, sourcePath, destinationPath);
        public override void PostCopy(string repositoryName, string sourcePath, string destinationPath) => Record("PostCopy", repositoryName, sourcePath, destinationPath);
        public override void PreCopy(string repositoryName, string sourcePath, ICollection<string> destinationPaths) => Record("PreCopy", repositoryName, sourcePath, destinationPaths);
        public override void PostCopy(string repositoryName, string sourcePath, ICollection<string> destinationPaths) => Record("PostCopy", repositoryName, sourcePath, destinationPaths);
        public override void PreRename(string repositoryName, string sourcePath, string destinationName) => Record("PreRename", repositoryName, sourcePath, destinationName);
        public override void PostRename(string repositoryName, string sourcePath, string destinationName) => Record("PostRename", repositoryName, sourcePath, destinationName);
    }
}
