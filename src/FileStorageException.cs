/*
 * Serves as the base exception of the file storage component. Each constructor passes straight
 * through to BaseException, either with an error code and message parameters, a wrapped exception,
 * or both. The protected constructor rebuilds it during deserialization.
 */
using System;
using TrackIt.Framework.ErrorHandling;
using System.Runtime.Serialization;

namespace TrackIt.Core.FileStorage
{
    [Serializable]
    [System.Diagnostics.DebuggerNonUserCode()]
    public class FileStorageException : BaseException
    {
        public FileStorageException() { }
        public FileStorageException(ErrorCode code, params object[] parameters) : base(code, parameters) { }
        public FileStorageException(System.Exception wrappedException, ErrorCode code, params object[] parameters) : base(wrappedException, code, parameters) { }
        public FileStorageException(System.Exception wrappedException) : base(wrappedException) { }
        protected FileStorageException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
