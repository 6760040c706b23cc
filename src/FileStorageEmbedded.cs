/*
 * Stores files on local disk below one folder per repository, resolved from the configuration on
 * every operation. Each public operation follows the same sequence: it calls the observer's Pre
 * hook when an observer is set, then resolves the repository folder. It then runs the disk work
 * through Execute, which turns access, not-found and input or output failures into the storage's
 * exceptions. Last, it calls the Post hook. The Post hook runs only when everything before it
 * succeeds, so a failure after the Pre hook leaves no Post call. OnInit marks the instance
 * running, and Dispose clears its state and the observer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TrackIt.Core.Credential;
using TrackIt.Framework.Component;

namespace TrackIt.Core.FileStorage
{
    /// <summary>
    /// Keeps the files on local disk: each repository name maps to a folder in the component's
    /// configuration, relative to the application's base folder, and paths are relative to that folder.
    /// </summary>
    public class FileStorageEmbedded : FileStorage
    {
        /// <summary>
        /// Set from initData by OnInit and cleared by Dispose.
        /// </summary>
        private SecurityCredentials _credentials;
        /// <summary>
        /// Null means the operations run without notifications; Dispose sets it back to null.
        /// </summary>
        private AbstractFileStorageObserver _observer;
        /// <summary>
        /// GetInstanceInformation reports these values; they default to this machine's name and -1,
        /// and the Host and Port setters can replace them.
        /// </summary>
        private string _host = Environment.MachineName;
        private int _port = -1;
        private bool _isRunning;

        public override FileContent Get(string repositoryName, string path)
        {
            if (Observer != null)
            {
                Observer.PreGet(repositoryName, path);
            }

            string filePath = Path.Combine(GetRepositoryDirectory(repositoryName), path);
            FileContent fileContent = null;
            // The delegate assigns the local, so once Execute returns normally, fileContent holds
            // the new content rather than null.
            Execute(repositoryName, delegate { fileContent = new FileContent(filePath); }, null);

            if (Observer != null)
            {
                Observer.PostGet(repositoryName, path);
            }

            return fileContent;
        }

        public override void Create(FileContent fileContent, string repositoryName, string path)
        {
            if (Observer != null)
            {
                Observer.PreCreate(fileContent, repositoryName, path);
            }

            string filePath = Path.Combine(GetRepositoryDirectory(repositoryName), path);
            Execute(repositoryName, delegate
            {
                // The folder is created first so a path into a folder that does not yet exist can
                // be written; WriteAllBytes replaces an existing file.
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                File.WriteAllBytes(filePath, fileContent.RawBytes);
            }, null);

            if (Observer != null)
            {
                Observer.PostCreate(fileContent, repositoryName, path);
            }
        }

        public override void Delete(string repositoryName, string path)
        {
            if (Observer != null)
            {
                Observer.PreDelete(repositoryName, path);
            }

            DeletePath(repositoryName, Path.Combine(GetRepositoryDirectory(repositoryName), path));

            if (Observer != null)
            {
                Observer.PostDelete(repositoryName, path);
            }
        }

        public override void Delete(string repositoryName, ICollection<string> paths)
        {
            if (Observer != null)
            {
                Observer.PreDelete(repositoryName, paths);
            }

            // The folder is resolved once for the whole batch. The first path that fails stops the
            // loop, so earlier deletions stay done and PostDelete is skipped.
            string repositoryDirectory = GetRepositoryDirectory(repositoryName);
            foreach (string path in paths)
            {
                DeletePath(repositoryName, Path.Combine(repositoryDirectory, path));
            }

            if (Observer != null)
            {
                Observer.PostDelete(repositoryName, paths);
            }
        }

        public override void Copy(string repositoryName, string sourcePath, string destinationPath)
        {
            if (Observer != null)
            {
                Observer.PreCopy(repositoryName, sourcePath, destinationPath);
            }

            CopyFile(repositoryName, GetRepositoryDirectory(repositoryName), sourcePath, destinationPath);

            if (Observer != null)
            {
                Observer.PostCopy(repositoryName, sourcePath, destinationPath);
            }
        }

        public override void Copy(string repositoryName, string sourcePath, ICollection<string> destinationPaths)
        {
            if (Observer != null)
            {
                Observer.PreCopy(repositoryName, sourcePath, destinationPaths);
            }

            // As with batch deletion, the first failing copy stops the loop, and the copies made
            // before it remain.
            string repositoryDirectory = GetRepositoryDirectory(repositoryName);
            foreach (string destinationPath in destinationPaths)
            {
                CopyFile(repositoryName, repositoryDirectory, sourcePath, destinationPath);
            }

            if (Observer != null)
            {
                Observer.PostCopy(repositoryName, sourcePath, destinationPaths);
            }
        }

        /// <summary>
        /// destinationName is a bare name: the file keeps its folder.
        /// </summary>
        public override void Rename(string repositoryName, string sourcePath, string destinationName)
        {
            if (Observer != null)
            {
                Observer.PreRename(repositoryName, sourcePath, destinationName);
            }

            string sourceFilePath = Path.Combine(GetRepositoryDirectory(repositoryName), sourcePath);
            // The new name is placed in the source's own folder: for example, a source ending in
            // a/x.txt with the name y.txt becomes a/y.txt. File.Move throws an IOException if
            // y.txt already exists, and Execute reports it with the Rename code.
            string destinationFilePath = Path.Combine(Path.GetDirectoryName(sourceFilePath), destinationName);
            Execute(repositoryName, delegate { File.Move(sourceFilePath, destinationFilePath); }, FileStorageErrorCode.Rename, sourcePath, destinationName);

            if (Observer != null)
            {
                Observer.PostRename(repositoryName, sourcePath, destinationName);
            }
        }

        /// <summary>
        /// A path that names an entity's folder deletes the folder with its files.
        /// </summary>
        private static void DeletePath(string repositoryName, string filePath)
        {
            Execute(repositoryName, delegate
            {
                // A folder is deleted recursively. File.Delete ignores a missing file in an
                // existing folder, but a missing parent folder throws DirectoryNotFoundException,
                // which Execute turns into FileContentNotFoundException.
                if (Directory.Exists(filePath))
                {
                    Directory.Delete(filePath, true);
                }
                else
                {
                    File.Delete(filePath);
                }
            }, null);
        }

        private static void CopyFile(string repositoryName, string repositoryDirectory, string sourcePath, string destinationPath)
        {
            string sourceFilePath = Path.Combine(repositoryDirectory, sourcePath);
            string destinationFilePath = Path.Combine(repositoryDirectory, destinationPath);
            Execute(repositoryName, delegate
            {
                // The destination folder is created if needed, and the true argument replaces an
                // existing destination file. A missing source surfaces as
                // FileContentNotFoundException carrying the Copy code and both paths.
                Directory.CreateDirectory(Path.GetDirectoryName(destinationFilePath));
                File.Copy(sourceFilePath, destinationFilePath, true);
            }, FileStorageErrorCode.Copy, sourcePath, destinationPath);
        }

        /// <summary>
        /// Read from the configuration once per operation; throws when the repository is not configured or
        /// its folder does not exist.
        /// </summary>
        private static string GetRepositoryDirectory(string repositoryName)
        {
            string repositoryDirectory = Configuration[repositoryName];
            if (string.IsNullOrEmpty(repositoryDirectory))
            {
                throw new FileStorageConfigurationException(repositoryName);
            }

            // A relative setting is placed under the base folder, so a base of C:\app\ with the
            // value files\images gives C:\app\files\images. An absolute setting replaces the base,
            // because Path.Combine keeps its second argument when that argument is rooted.
            repositoryDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, repositoryDirectory);
            if (!Directory.Exists(repositoryDirectory))
            {
                throw new RepositoryDirectoryNotFoundException(new DirectoryNotFoundException(repositoryDirectory), FileStorageErrorCode.RepositoryConfiguration, repositoryName);
            }

            return repositoryDirectory;
        }

        /// <summary>
        /// Runs a disk operation: denied access and a missing file become the storage's exceptions, and
        /// any other input or output failure carries errorCode, when one is given, with the parameters.
        /// </summary>
        private static void Execute(string repositoryName, Action operation, FileStorageErrorCode errorCode, params object[] parameters)
        {
            // FileNotFoundException and DirectoryNotFoundException derive from IOException, so
            // their clauses must come before the filtered IOException clause. They are converted
            // even when errorCode is null. When errorCode is null, the filter fails and any other
            // IOException propagates unwrapped, like every exception not caught here.
            try
            {
                operation();
            }
            catch (UnauthorizedAccessException exception)
            {
                throw new RepositoryUnauthorizedAccessException(exception, repositoryName);
            }
            catch (FileNotFoundException exception)
            {
                throw new FileContentNotFoundException(exception, errorCode, parameters);
            }
            catch (DirectoryNotFoundException exception)
            {
                throw new FileContentNotFoundException(exception, errorCode, parameters);
            }
            catch (IOException exception) when (errorCode != null)
            {
                throw new FileStorageException(exception, errorCode, parameters);
            }
        }

        public override void OnInit(object initData)
        {
            // initData must be a SecurityCredentials or null; any other type throws
            // InvalidCastException here.
            _credentials = (SecurityCredentials)initData;
            _isRunning = true;
        }

        public override void OnReinit(object initData)
        {
            OnInit(initData);
        }

        public override void OnRegister()
        {
        }

        public override void OnRelease()
        {
        }

        public override void OnDispose()
        {
            Dispose();
        }

        public override void Dispose()
        {
            // After this, IsRunning is false; a later OnInit or OnReinit marks the instance
            // running again, but the observer stays null until it is set again.
            _isRunning = false;
            _credentials = null;
            _observer = null;
        }

        public override InstanceInformation GetInstanceInformation()
        {
            // GetType is used instead of a fixed name, so a subclass reports its own type.
            return new InstanceInformation(GetType().FullName, Host, Port);
        }

        public override bool IsRunning
        {
            get { return _isRunning; }
        }

        public override AbstractFileStorageObserver Observer
        {
            get { return _observer; }
            set { _observer = value; }
        }

        public override string Host
        {
            get { return _host; }
            set { _host = value; }
        }

        public override int Port
        {
            get { return _port; }
            set { _port = value; }
        }
    }
}
