/*
 * Adds a local disk cache to the interceptor's delegated operations, for the repository named
 * "ImageRepository" only. Other repositories pass straight through to the base class. Cached files
 * live under the client data cache root, in FileStorageCache\Images, at the same relative path as
 * in storage. Each path gets its own lock object from a static map, so work on one path is
 * serialized while other paths proceed. Create and Delete run the remote operation first and then
 * update the cache. Cache write failures are logged and never rethrown.
 */
using System.Collections.Generic;
using System.IO;
using TrackIt.Core.Configuration;
using TrackIt.Utility.Common;
using TrackIt.Utility.Common.Logging;

namespace TrackIt.Core.FileStorage
{
	internal class FileStorageCache : FileStorageInterceptor
	{
        private const string FileStorageCacheDirectoryName = "FileStorageCache";
        private const string ImageCacheDirectoryName = "Images";
        private const string ImageRepositoryName = "ImageRepository";

        /// <summary>
        /// This guards every read and write of _cacheLocksMap. The per-path locks are taken
        /// separately, outside it.
        /// </summary>
        private static object _cacheKeyMapLock = new object();
        /// <summary>
        /// Static and shared by every instance; OnInit only adds keys, so a new instance keeps the
        /// locks any running instance holds.
        /// </summary>
        private static Dictionary<string, object> _cacheLocksMap = new Dictionary<string, object>();
        private static string _fileStorageCacheDirectoryPath;
        private static string _imageCacheDirectoryPath;

        private static string FileStorageCacheDirectoryPath
        {
            get 
            {
                // The path is built and the directory created on first use. The result is kept for
                // the rest of the process, so a later change to ClientDataCacheRootPath is not
                // seen.
                if (_fileStorageCacheDirectoryPath == null)
                {
                    string directoryPath = Path.Combine(CacheConfigurationValues.ClientDataCacheRootPath, FileStorageCacheDirectoryName);
                    if (!Directory.Exists(directoryPath))
                    {
                        Directory.CreateDirectory(directoryPath);
                    }

                    _fileStorageCacheDirectoryPath = directoryPath;
                }
                
                return _fileStorageCacheDirectoryPath;
            }
        }

        private static string ImageCacheDirectoryPath
        {
            get
            {
                if (_imageCacheDirectoryPath == null)
                {
                    // This directory nests under FileStorageCacheDirectoryPath, so reading it
                    // creates both directories if needed.
                    string directoryPath = Path.Combine(FileStorageCacheDirectoryPath, ImageCacheDirectoryName);
                    if (!Directory.Exists(directoryPath))
                    {
                        Directory.CreateDirectory(directoryPath);
                    }

                    _imageCacheDirectoryPath = directoryPath;
                }

                return _imageCacheDirectoryPath;
            }
        }

        public override void OnInit(object initData)
        {
            // The base OnInit runs first, so the secure delegator exists before the cache is
            // scanned.
            base.OnInit(initData);
            InitCache();
        }

        private void InitCache()
        {
            string repositoryDirectory;
            string filename;
            // Only files directly inside each first-level directory are registered. For a file
            // "<root>\FileStorageCache\Images\a.png", repositoryDirectory is "Images" and the key
            // is "Images\a.png".
            foreach (string directoryPath in Directory.GetDirectories(FileStorageCacheDirectoryPath))
            {
                // The +1 skips the separator that follows the cache root in each child path.
                repositoryDirectory = directoryPath.Substring(FileStorageCacheDirectoryPath.Length + 1);
                foreach (string cachedFilePath in Directory.GetFiles(directoryPath))
                {
                    filename = Path.GetFileName(cachedFilePath);
                    GetCacheKeyLock(Path.Combine(repositoryDirectory, filename));
                }
            }
        }

        private void DeleteCacheLock(string key)
        {
            lock (_cacheKeyMapLock)
            {
                // Remove does nothing if the key is absent, so a repeated delete causes no error.
                _cacheLocksMap.Remove(key);
            }
        }

        private object GetCacheKeyLock(string key)
        {
            // Creating the lock object and reading it back both happen under one map lock. This
            // way two threads asking for the same new key get the same object.
            lock (_cacheKeyMapLock)
            {
                if (!_cacheLocksMap.ContainsKey(key))
                {
                    _cacheLocksMap[key] = new object();                    
                }

                return _cacheLocksMap[key];
            }
        }

        public override FileContent Get(string repositoryName, string path)
        {
            if (repositoryName != ImageRepositoryName)
            {
                return base.Get(repositoryName, path);
            }

            // The lock is held across the remote fetch and the cache write. A second concurrent
            // Get for the same path waits and then reads the freshly written file instead of
            // fetching again.
            lock (GetCacheKeyLock(path))
            {
                string cachedFilePath = GetCachedFilePath(repositoryName, path);

                FileContent fileContent;
                if (!File.Exists(cachedFilePath))
                {
                    //get from remote server
                    fileContent = base.Get(repositoryName, path);
                    // A failure to write the cache is logged and the partly written copy removed; the
                    // content fetched remotely is still returned.
                    try
                    {
                        string parentDirectoryPath = Path.GetDirectoryName(cachedFilePath);
                        if (!Directory.Exists(parentDirectoryPath))
                        {
                            Directory.CreateDirectory(parentDirectoryPath);
                        }

                        // A null RawBytes from the remote fetch makes WriteAllBytes throw. That is
                        // handled like any other write failure.
                        File.WriteAllBytes(cachedFilePath, fileContent.RawBytes);
                    }
                    catch (System.Exception exception)
                    {
                        Log.Error(exception, "When retrieving {0}", cachedFilePath);
                        if (File.Exists(cachedFilePath))
                        {
                            File.Delete(cachedFilePath);
                        }
                    }
                }
                else
                {
                    // A cache hit reads the whole local file and never contacts the remote
                    // storage.
                    fileContent = new FileContent(cachedFilePath);
                }

                return fileContent;
            }
        }

        public override void Create(FileContent fileContent, string repositoryName, string path)
        {
            // The remote create comes first. If it throws, the cache is left untouched and the
            // exception reaches the caller.
            base.Create(fileContent, repositoryName, path);

            if (repositoryName != ImageRepositoryName)
            {
                return;
            }

            lock (GetCacheKeyLock(path))
            {
                string cachedFilePath = GetCachedFilePath(repositoryName, path);
                try
                {
                    string parentDirectoryPath = Path.GetDirectoryName(cachedFilePath);
                    if (!Directory.Exists(parentDirectoryPath))
                    {
                        Directory.CreateDirectory(parentDirectoryPath);
                    }

                    // The old copy is removed before writing. The parent directory was ensured
                    // above, and File.Delete does not throw for a missing file.
                    File.Delete(cachedFilePath);
                    File.WriteAllBytes(cachedFilePath, fileContent.RawBytes);
                }
                catch (System.Exception exception)
                {
                    Log.Error(exception, "When retrieving {0}", cachedFilePath);
                    // A partly written copy would be returned by every later Get.
                    if (File.Exists(cachedFilePath))
                    {
                        File.Delete(cachedFilePath);
                    }
                }
            }
        }

        public override void Delete(string repositoryName, string path)
        {
            // The remote delete comes first. If it fails, the cached copy stays and Get keeps
            // serving it.
            base.Delete(repositoryName, path);

            if (repositoryName != ImageRepositoryName)
            {
                return;
            }

            lock (GetCacheKeyLock(path))
            {
                try
                {
                    File.Delete(GetCachedFilePath(repositoryName, path));
                    // The lock entry is dropped only after the file delete succeeded. If
                    // File.Delete throws, the key stays in the map.
                    DeleteCacheLock(path);
                }
                catch (System.Exception exception)
                {
                    Log.Error(exception, "When retrieving {0}", path);
                }

            } 
        }

        /// <summary>
        /// With repository "ImageRepository" and path "12\a.png", this gives "&lt;cache
        /// root&gt;\FileStorageCache\Images\12\a.png". Any other repository name maps directly
        /// under FileStorageCache.
        /// </summary>
        private string GetCachedFilePath(string repositoryName, string path)
        {
            switch (repositoryName)
            {
                case ImageRepositoryName:
                    return Path.Combine(ImageCacheDirectoryPath, path);                
                default:
                    return Path.Combine(FileStorageCacheDirectoryPath, path);                
            }
        }
	}
}
