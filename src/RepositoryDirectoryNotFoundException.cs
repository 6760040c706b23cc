/*
 * Signals that a repository directory was not found. It wraps the underlying exception with a
 * FileStorageErrorCode and its message arguments. The protected constructor rebuilds it during
 * deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace TrackIt.Core.FileStorage
{
    [Serializable]
    public class RepositoryDirectoryNotFoundException : FileStorageException
    {
        public RepositoryDirectoryNotFoundException(System.Exception wrappedException, FileStorageErrorCode fileStorageErrorCode, params object[] parameters) : base(wrappedException, fileStorageErrorCode, parameters) { }        
        protected RepositoryDirectoryNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
