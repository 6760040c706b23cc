/*
 * Defines a serializable FileStorageException subtype that always reports the
 * RepositoryConfiguration error code, along with the wrapped exception and message parameters.
 */
namespace TrackIt.Core.FileStorage
{
    using System;
    using System.Runtime.Serialization;

    [Serializable()]
    public class RepositoryUnauthorizedAccessException : FileStorageException
    {
        public RepositoryUnauthorizedAccessException(Exception wrappedException, params Object[] parameters)
            : base(wrappedException, FileStorageErrorCode.RepositoryConfiguration, parameters)
        { }

        /// <summary>
        /// Rebuilds the exception when it is deserialized.
        /// </summary>
        protected RepositoryUnauthorizedAccessException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }

}
