/*
 * Defines the error codes for file storage failures, each with a default message whose numbered
 * placeholders are filled from the exception parameters. The constructor is private, so the static
 * fields below are the only instances.
 */
using System;
using TrackIt.Framework.ErrorHandling;

namespace TrackIt.Core.FileStorage
{
    [Serializable]
    public sealed class FileStorageErrorCode : ErrorCode
    {
        /// <summary>
        /// Parameters go in the order the message expects: first the source path as {0}, then the
        /// destination path as {1}.
        /// </summary>
        [DefaultErrorMessage("The file could not be copied. Source={0} Destination={1}")]
        //args: <Source Path> <Destination Path>
        public static readonly FileStorageErrorCode Copy = new FileStorageErrorCode("Core.FileStorage.001");

        [DefaultErrorMessage("The repository is not configured. Repository Name={0}")]
        //args: <Repository Name>
        public static readonly FileStorageErrorCode RepositoryConfiguration = new FileStorageErrorCode("Core.FileStorage.002");

        [DefaultErrorMessage("The file could not be renamed. Source={0} Destination={1}")]
        //args: <Source path> <Destination name>
        public static readonly FileStorageErrorCode Rename = new FileStorageErrorCode("Core.FileStorage.003");

        /// <summary>
        /// The code strings share the "Core.FileStorage." prefix and are numbered in sequence.
        /// </summary>
        private FileStorageErrorCode(string code) : base(code) { }
    }
}
