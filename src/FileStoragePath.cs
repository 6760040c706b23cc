using System;
using System.Collections.Generic;
using System.IO;

namespace TrackIt.Core.FileStorage
{
    /// <summary>
    /// Utility functions for manipulating Component file storage Uris and paths.
    /// </summary>
    public static class FileStoragePath
    {
        private const string URIPrefix = "storage://";
        private const string URIFormatString = "storage://{0}/{1}/{2}";       
 
        /// <summary>
        /// Each id becomes its own path string; an empty list gives an empty collection.
        /// </summary>
        public static ICollection<string> GetFileStoragePaths(IList<int> entityIds)
        {
            List<string> paths = new List<string>();
            foreach(int entityId in entityIds)
            {
                paths.Add(entityId.ToString());
            }

            return paths;
        }

        /// <summary>
        /// The Path used in file operations based on the EntityID and a filename
        /// </summary>
        /// <param name="entityId"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string GetFileStoragePath(int entityId, string fileName)
        {
            return Path.Combine(entityId.ToString(), fileName);            
        }

        /// <summary>
        /// The Path used in file operations based on a file storage URI.
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        public static string GetFileStoragePath(string uri)
        {
            string repository;
            int entityId;
            string fileName;
            ParseUri(uri, out repository, out entityId, out fileName);
            return GetFileStoragePath(entityId, fileName);
        }

        public static string GetUri(string repository, int entityId, string fileName)
        {
            return string.Format(URIFormatString, repository, entityId, fileName);
        }

        public static void ParseUri(string uri, out string repository, out int entityId, out string fileName)
        {
            // Replace removes the prefix wherever it appears, not only at the start.
            string uriPostScheme = uri.Replace(URIPrefix, "");
            string[] parts = uriPostScheme.Split('/');
            if(parts.Length == 3)
            {
                repository = parts[0];
                // Throws FormatException when the middle segment is not an integer.
                entityId = Convert.ToInt32(parts[1]);
                fileName = parts[2];
            }
            else
            {
                repository = string.Empty;
                entityId = -1;
                fileName = string.Empty;
            }
        }
    }
}
