/*
 * Declares a disposable contract for the file storage operations that take the caller's
 * SecurityCredentials on every call. It also exposes instance information, a settable host and
 * port, a running flag and lifecycle hooks.
 */
namespace TrackIt.Core.FileStorage
{
    using System;
    using System.Collections.Generic;
    using TrackIt.Core.Credential;
    using TrackIt.Core.Configuration;
    using TrackIt.Framework.ErrorHandling;
    using TrackIt.Utility.Common;
    using TrackIt.Utility.Common.Logging;
    using TrackIt.Framework.Component;

    public interface IFileStorageSecureDelegator : IDisposable
    {
        InstanceInformation GetInstanceInformation();

        bool IsRunning { get; }
        string Host { get; set; }
        int Port { get; set; }

        FileContent Get(SecurityCredentials credentials, string repositoryName, string path);

        void Create(SecurityCredentials credentials, FileContent fileContent, string repositoryName, string path);
        void Delete(SecurityCredentials credentials, string repositoryName, string path);
        /// <summary>
        /// The collection overloads take ICollection&lt;string&gt;, so a string array such as the
        /// web service receives can be passed straight in, because arrays implement that interface.
        /// </summary>
        void Delete(SecurityCredentials credentials, string repositoryName, ICollection<string> paths);
        void Copy(SecurityCredentials credentials, string repositoryName, string sourcePath, string destinationPath);
        void Copy(SecurityCredentials credentials, string repositoryName, string sourcePath, ICollection<string> destinationPaths);
        void Rename(SecurityCredentials credentials, string repositoryName, string sourcePath, string destinationName);

        /// <summary>
        /// Lifecycle methods.
        /// </summary>
        void OnInit(object initData);
        void OnReinit(object initData);
        void OnRegister();
        void OnDispose();
        void OnRelease();
    }
}
