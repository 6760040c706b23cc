/*
 * Marks content that was not found, wrapping the underlying exception with a FileStorageErrorCode
 * and its message arguments. The protected constructor rebuilds it during deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace TrackIt.Core.FileStorage
{
    [Serializable]
    public class FileContentNotFoundException : FileStorageException
    {
        public FileContentNotFoundException(System.Exception wrappedException, FileStorageErrorCode fileStorageErrorCode, params object[] parameters) : base(wrappedException, fileStorageErrorCode, parameters) { }
        protected FileContentNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
