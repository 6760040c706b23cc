/*
 * Defines the file storage service as an abstract component: operations on named repositories
 * addressed by relative paths, plus the lifecycle members every implementation must supply. Its
 * static members give all implementations one logging category, one configuration manager and the
 * configuration sections, all looked up under the component name "TrackIt.Core.FileStorage".
 * FileStorageFactory creates a concrete subclass, sets Host and Port, calls OnInit with the
 * credentials and then assigns Observer.
 */
using TrackIt.Framework.Component;
using TrackIt.Core.Credential;
using TrackIt.Core.Configuration;
using TrackIt.Utility.CodeGeneration;
using TrackIt.Utility.Common;
using System.IO;
using TrackIt.Utility.Common.Logging;
using System.Collections.Generic;

namespace TrackIt.Core.FileStorage
{
    [ComponentName("FileStorage")]
    [ComponentType("Service")] 
    public abstract class FileStorage : IService
    {
        /// <summary>
        /// This is the platform's directory separator, so it is '\' on Windows and '/' on Unix-like
        /// systems.
        /// </summary>
        public static readonly char PathSeparator = Path.DirectorySeparatorChar;

        private static LoggingCategory _serviceLoggingCategory;
        private static FileStorageConfigurationManager _configurationManager;
        private static ConfigurationSection _componentConfigurationDefault;

        public static LoggingCategory ServiceLoggingCategory
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get 
            {
                // The category is built on first read and then reused, so later callers all log
                // under the same object.
                if (_serviceLoggingCategory == null)
                {
                    _serviceLoggingCategory = new LoggingCategory("FileStorage");
                }
                return _serviceLoggingCategory;
            }
        }

        public static FileStorageConfigurationManager ConfigurationManager
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                // FileStorageFactory reads DeploymentSpec from this manager once, on its first
                // initialization.
                if (_configurationManager == null)
                {
                    _configurationManager = new FileStorageConfigurationManager();
                }

                return _configurationManager;
            }
        }

        public static ConfigurationSection Configuration
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                // This section is looked up again on every read and is not cached, unlike
                // ConfigurationDefault.
                return RampComponentConfiguration.GetComponentConfiguration("TrackIt.Core.FileStorage");
            }
        }

        public static ConfigurationSection RemoteConfiguration
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                return RampComponentConfiguration.GetComponentRemoteConfiguration("TrackIt.Core.FileStorage");
            }
        }

        public static ConfigurationSection ConfigurationDefault
        {
            [System.Diagnostics.DebuggerNonUserCode]
            get
            {
                // After the first read, the cached default section is returned, and later changes
                // in the underlying store are not picked up.
                if (_componentConfigurationDefault == null)
                {
                    _componentConfigurationDefault = RampComponentConfiguration.GetComponentConfigurationDefault("TrackIt.Core.FileStorage");
                }

                return _componentConfigurationDefault;
            }
        }

        public static void SaveConfiguration(ConfigurationSection componentConfiguration)
        {
            // This writes under the same component name that the Configuration property reads
            // from.
            RampComponentConfiguration.SaveComponentConfiguration("TrackIt.Core.FileStorage", componentConfiguration);
        }

        public static void SaveRemoteConfiguration(ConfigurationSection componentConfiguration)
        {
            RampComponentConfiguration.SaveComponentRemoteConfiguration("TrackIt.Core.FileStorage", componentConfiguration);
        }

        /// <summary>
        /// The constructor is protected, so only subclasses can be created. FileStorageFactory does
        /// this by reflection through Activator.
        /// </summary>
        protected FileStorage(){}

        #region methods
        /// <summary>
        /// Paths are relative to the named repository. FileStoragePath builds them as an entity id
        /// combined with a file name, for example "12" and "a.png" become "12\a.png" on Windows.
        /// </summary>
        [ComponentMethodType("visible")]
        public abstract FileContent Get(string repositoryName, string path);

        [ComponentMethodType("visible")]
        public abstract void Create(FileContent fileContent, string repositoryName, string path);

        [ComponentMethodType("visible")]
        public abstract void Delete(string repositoryName, string path);

        /// <summary>
        /// The collection overloads act on several paths in one call. For Copy, one source goes to
        /// every listed destination.
        /// </summary>
        [ComponentMethodType("visible")]
        public abstract void Delete(string repositoryName, ICollection<string> paths);

        [ComponentMethodType("visible")]
        public abstract void Copy(string repositoryName, string sourcePath, string destinationPath);

        [ComponentMethodType("visible")]
        public abstract void Copy(string repositoryName, string sourcePath, ICollection<string> destinationPaths);

        [ComponentMethodType("visible")]
        public abstract void Rename(string repositoryName, string sourcePath, string destinationName);
        #endregion methods

        #region component members

        public abstract void OnDispose();                            
        public abstract void OnInit(object initData);
        public abstract void OnReinit(object initData);
        public abstract void OnRegister();
        public abstract void OnRelease();
        public abstract InstanceInformation GetInstanceInformation();
        public abstract void Dispose();

        public abstract bool IsRunning
        {
            get;
        }

        /// <summary>
        /// When an observer class is configured, the factory sets this to one shared observer right
        /// after OnInit.
        /// </summary>
        public abstract AbstractFileStorageObserver Observer
        {
            get;
            set;
        }

        /// <summary>
        /// The factory assigns Host only when it is non-empty and Port only when it is above zero.
        /// Otherwise the implementation keeps its own values.
        /// </summary>
        public abstract string Host
        {
            get;
            set;
        }

        public abstract int Port
        {
            get;
            set;
        }
        #endregion
    }
}
