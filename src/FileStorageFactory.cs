/*
 * Builds FileStorage instances from the deployment settings. The first call reads DeploymentSpec
 * under a double-checked lock. It derives the concrete class name from the configured
 * implementation class and instance type, and loads that type, plus an optional observer type, by
 * reflection. Every call then creates a new storage, applies host and port, calls OnInit with the
 * credentials and attaches one observer shared across all instances. BaseException errors pass
 * through unchanged, and any other exception is logged and wrapped in a FileStorageException.
 */
using TrackIt.Core.Configuration;
using TrackIt.Utility.Common;
using TrackIt.Utility.Common.Logging;
using TrackIt.Core.Credential;
using TrackIt.Framework.Component;
using TrackIt.Framework.ErrorHandling;

namespace TrackIt.Core.FileStorage
{
    [System.Diagnostics.DebuggerNonUserCode()]
    public static class FileStorageFactory
    {
        /// <summary>
        /// This lock guards both the one-time initialization and the lazy creation of the shared
        /// observer.
        /// </summary>
        private static object FactoryInitializationLock = new object();

        private static bool _isInitialized; //Stores whether or not Factory has been initialized.
        private static string _wrapperImplementationClass;

        private static System.Type _wrapperImplementationClassType;
        private static string _configuredInstanceType;

        /// <summary>
        /// This single observer is created on the first request that needs it and then handed to
        /// every storage the factory builds.
        /// </summary>
        private static AbstractFileStorageObserver _observer;

        private static string _observerClass;

        private static System.Type _observerClassType;

        private static AbstractFileStorageObserver Observer
        {
            get { return _observer; }
            set { _observer = value; }
        }

        private static void InitializeDeploymentInformation()
        {
            // These three settings are read once. Later configuration changes take effect only
            // while _isInitialized is still false.
            _wrapperImplementationClass = FileStorage.ConfigurationManager.DeploymentSpec.ImplementationClass;
            _observerClass = FileStorage.ConfigurationManager.DeploymentSpec.ObserverClass;
            _configuredInstanceType = FileStorage.ConfigurationManager.DeploymentSpec.InstanceType;
        }

        public static bool IsRunning
        {
            // Each read builds and initializes a new storage with null credentials just to ask for
            // its state.
            get { return GetInstance(null).IsRunning; }
        }

        public static InstanceInformation GetInstanceInformation()
        {
            return GetInstance(null).GetInstanceInformation(); 
        }

        public static FileStorage GetInstance(SecurityCredentials credentials)
        {
            return GetInstance(ComponentInstanceType.Mixed, credentials, null, 0);
        }

        public static FileStorage GetInstance(SecurityCredentials credentials, string host, int port)
        {
            return GetInstance(ComponentInstanceType.Mixed, credentials, host, port);
        }

        //Factory method to return strategy (wrapper) type.
        private static FileStorage GetInstance(ComponentInstanceType requestedInstanceType, SecurityCredentials credentials, string host, int port)
        {
            try
            {
                // _isInitialized is set only after every step succeeds. An exception leaves it
                // false, so the next call retries the whole initialization.
                if (!_isInitialized)
                {
                    lock (FactoryInitializationLock)
                    {
                        if (!_isInitialized)
                        {
                            InitializeDeploymentInformation();

                            if (ValueUtility.IsEmptyOrNullString(_wrapperImplementationClass))
                            {
                                throw new ConfigurationException(ConfigurationErrorCode.ConfigurationBoostrapError, "Implementation class not specified in configuration.");
                            }

                            // Public callers always pass Mixed. The configured InstanceType wins
                            // when set, otherwise "Embedded" is used. The type resolved here is
                            // reused for all later calls.
                            string configuredInstanceType = ComponentInstanceType.Embedded.ToString();
                            if (ComponentInstanceType.Mixed == requestedInstanceType)
                            {
                                if (ValueUtility.IsNotEmptyOrNullString(_configuredInstanceType))
                                {
                                    configuredInstanceType = _configuredInstanceType;
                                }
                            }
                            else
                            {
                                configuredInstanceType = requestedInstanceType.ToString();
                            }


                            Stopwatch logBlock = Log.TraceIn(FileStorage.ServiceLoggingCategory);
                            string[] implementationClassInformation = _wrapperImplementationClass.Split(',');

                            // The implementation class must have the form "Namespace.Class,
                            // Assembly". For "A.B.Foo, A.B" with type "Embedded", this gives
                            // "A.B.FileStorageEmbedded, A.B". A name without a comma or a dot
                            // throws here, and the exception is wrapped below.
                            string implementationClassTypeInformation = implementationClassInformation[0].Substring(0, implementationClassInformation[0].LastIndexOf(".")) +
                               ".FileStorage" + configuredInstanceType + "," + implementationClassInformation[1];

                            // Type.GetType returns null rather than throwing when the type cannot
                            // be found, so null is checked explicitly.
                            _wrapperImplementationClassType = System.Type.GetType(implementationClassTypeInformation);
                            if (_wrapperImplementationClassType == null)
                            {
                                throw new ConfigurationException(ConfigurationErrorCode.ConfigurationBoostrapError, "Cannot load type: " + implementationClassTypeInformation);
                            }

                            if (ValueUtility.IsNotEmptyOrNullString(_observerClass))
                            {
                                _observerClassType = System.Type.GetType(_observerClass);
                                if (_observerClassType == null)
                                {
                                    throw new ConfigurationException(ConfigurationErrorCode.ConfigurationBoostrapError, "Cannot load type: " + _observerClass);
                                }
                            }

                            Log.TraceOut(FileStorage.ServiceLoggingCategory, logBlock);
                            _isInitialized = true;
                        }
                    }
                }

                FileStorage fileStorage = null;
                if (_wrapperImplementationClassType != null)
                {
                    fileStorage = (FileStorage)System.Activator.CreateInstance(_wrapperImplementationClassType);
                    // Host and port are applied before OnInit, so initialization runs with them.
                    // An empty host or a port of zero or less keeps the implementation's own
                    // value.
                    if (ValueUtility.IsNotEmptyOrNullString(host))
                    {
                        fileStorage.Host = host;
                    }
                    if (port > 0)
                    {
                        fileStorage.Port = port;
                    }
                    fileStorage.OnInit(credentials);
                    if (_observerClassType != null)
                    {
                        // The lock stops concurrent first requests from each creating their own
                        // observer.
                        lock (FactoryInitializationLock)
                        {
                            if (Observer == null)
                            {
                                Observer = (AbstractFileStorageObserver)System.Activator.CreateInstance(_observerClassType);
                            }
                        }
                        fileStorage.Observer = Observer;
                    }
                }

                return fileStorage;
            }
            catch (TrackIt.Framework.ErrorHandling.BaseException)
            {
                // This rethrow keeps BaseException errors, including the ConfigurationExceptions
                // above, from being wrapped again below.
                throw;
            }
            catch (System.Exception exception)
            {
                Log.Error(FileStorage.ServiceLoggingCategory, exception);
                throw new FileStorageException(exception, ErrorCode.ComponentInitializationError); 
            }
        }
    }
}
