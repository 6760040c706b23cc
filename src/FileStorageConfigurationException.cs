/*
 * Reports a repository that is not configured. It always uses the RepositoryConfiguration code,
 * and the parameters fill that message's Repository Name placeholder.
 */
using System;
using System.Runtime.Serialization;

namespace TrackIt.Core.FileStorage
{
    [Serializable]
    public class FileStorageConfigurationException : FileStorageException
    {
        public FileStorageConfigurationException(params object[] parameters) : base(FileStorageErrorCode.RepositoryConfiguration, parameters) { }        
        protected FileStorageConfigurationException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
