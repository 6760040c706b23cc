using System;
using System.Runtime.Serialization;

namespace TrackIt.Core.FileStorage
{
    [Serializable]
    public class FileContentNotFoundException : FileStorageException
    {
        /// <summary>
        /// Serialization constructor so the exception survives crossing a boundary.
        /// </summary>
        public FileContentNotFoundException(System.Exception wrappedException, FileStorageErrorCode fileStorageErrorCode, params object[] parameters) : base(wrappedException, fileStorageErrorCode, parameters) { }
        protected FileContentNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
