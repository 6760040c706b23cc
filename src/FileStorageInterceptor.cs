/*
 * Implements FileStorage by forwarding each operation to an IFileStorageSecureDelegator, together
 * with the credentials stored at OnInit. OnInit must run first: it stores the credentials and
 * creates and initializes a new FileStorageSecureDelegator. Dispose clears the delegator, the
 * credentials and the observer. Lifecycle calls are passed to the delegator. Release and dispose
 * failures are logged as warnings instead of being thrown.
 */
using TrackIt.Core.Credential;
using TrackIt.Framework.Component;
using TrackIt.Utility.Common.Logging;
using System.Collections.Generic;

namespace TrackIt.Core.FileStorage
{
    [System.Diagnostics.DebuggerNonUserCode]
    public class FileStorageInterceptor : FileStorage
    {
        private SecurityCredentials _credentials;
        private IFileStorageSecureDelegator _secureDelegator;        
        private AbstractFileStorageObserver _observer;

        /// <summary>
        /// These flags are static, so all instances share them. After one failure is logged,
        /// further failures stay silent until a release or dispose succeeds and resets the flag.
        /// </summary>
        private static bool _logOnReleaseError = true;
        private static bool _logOnDisposeError = true;

        public IFileStorageSecureDelegator SecureDelegator
        {
            get { return _secureDelegator; }
            set { _secureDelegator = value; }
        }

        /// <summary>
        /// Host and Port return fixed values and ignore assignments, so the factory's host and port
        /// have no effect on this class.
        /// </summary>
        public override string Host
        {
            get { return "N/A"; }
            set { }
        }

        public override int Port
        {
            get { return -1; }
            set {}
        }

        public override FileContent Get(string repositoryName, string path)
        {
            // The operations dereference SecureDelegator without a null check, so they need OnInit
            // first and fail after Dispose.
            return SecureDelegator.Get(_credentials, repositoryName, path);
        }

        public override void Create(FileContent fileContent, string repositoryName, string path)
        {
            SecureDelegator.Create(_credentials, fileContent, repositoryName, path);
        }

        public override void Delete(string repositoryName, string path)
        {
            SecureDelegator.Delete(_credentials, repositoryName, path);
        }

        public override void Delete(string repositoryName, ICollection<string> paths)
        {
            SecureDelegator.Delete(_credentials, repositoryName, paths);
        }

        public override void Copy(string repositoryName, string sourcePath, string destinationPath)
        {
            SecureDelegator.Copy(_credentials, repositoryName, sourcePath, destinationPath);
        }

        public override void Copy(string repositoryName, string sourcePath, ICollection<string> destinationPaths)
        {
            SecureDelegator.Copy(_credentials, repositoryName, sourcePath, destinationPaths);
        }

        public override void Rename(string repositoryName, string sourcePath, string destinationName)
        {
            SecureDelegator.Rename(_credentials, repositoryName, sourcePath, destinationName);
        }

        public override void OnInit(object initData)
        {
            // The cast accepts null but throws InvalidCastException for any other type than
            // SecurityCredentials.
            _credentials = (SecurityCredentials)initData;
            SecureDelegator = new FileStorageSecureDelegator();
            SecureDelegator.OnInit(initData);
        }

        public override void OnReinit(object initData)
        {
            // Before OnInit or after Dispose there is no delegator, and this does nothing.
            if (SecureDelegator != null)
            {
                SecureDelegator.OnReinit(initData);
            }
        }

        public override void OnDispose()
        {
            Dispose();
        }

        public override void OnRegister()
        {
            if (SecureDelegator != null)
            {
                SecureDelegator.OnRegister();
            }
        }

        public override void OnRelease()
        {
            try
            {
                // Before OnInit or after Dispose, the null delegator makes this throw inside the
                // try. The call is then handled like a release failure.
                SecureDelegator.OnRelease();
                _logOnReleaseError = true;
            }
            catch (System.Exception exception)
            {
                if(_logOnReleaseError)
                {
                    Log.Warn(ServiceLoggingCategory, "Problems releasing Secure Delegator. Details: " + exception.Message);
                    _logOnReleaseError = false;
                }
            }
        }

        public override void Dispose()
        {
            try
            {
                if (SecureDelegator != null)
                {
                    SecureDelegator.OnDispose();
                    _logOnDisposeError = true;
                }
            }
            catch (System.Exception exception)
            {
                if (_logOnDisposeError)
                {
                    Log.Warn(ServiceLoggingCategory, "Problems disposing Secure Delegator. Details: " + exception.Message);
                    _logOnDisposeError = false;
                }
            }
            finally
            {
                // These fields are cleared in finally, so the instance drops its delegator even
                // when the delegator's OnDispose throws.
                SecureDelegator = null;
                _credentials = null;
                _observer = null;
            }
        }

        public override InstanceInformation GetInstanceInformation()
        {
            return SecureDelegator.GetInstanceInformation();
        }

        public override bool IsRunning
        {
            get { return SecureDelegator.IsRunning; }
        }

        public override AbstractFileStorageObserver Observer
        {
            get { return _observer; }
            set { _observer = value; }
        }
    }
}
