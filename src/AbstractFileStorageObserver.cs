/*
 * Declares a Pre and a Post hook for each FileStorage operation, including the overloads that take
 * several paths, and each hook receives that operation's arguments. When an observer class is
 * configured, FileStorageFactory creates one instance of it and assigns that same instance to
 * every storage it builds.
 */
using System.Collections.Generic;

namespace TrackIt.Core.FileStorage
{
    [System.Diagnostics.DebuggerNonUserCode()]
    public abstract class AbstractFileStorageObserver
    {
        public abstract void PreGet(string repositoryName, string path);
        public abstract void PostGet(string repositoryName, string path);

        /// <summary>
        /// The content is passed along with the target repository and path, so a create hook can
        /// see the bytes being stored.
        /// </summary>
        public abstract void PreCreate(FileContent fileContent, string repositoryName, string path);
        public abstract void PostCreate(FileContent fileContent, string repositoryName, string path);

        public abstract void PreDelete(string repositoryName, string path);
        public abstract void PostDelete(string repositoryName, string path);

        /// <summary>
        /// These overloads mirror the multi-path Delete and Copy, so a hook gets the whole
        /// collection in one call.
        /// </summary>
        public abstract void PreDelete(string repositoryName, ICollection<string> paths);
        public abstract void PostDelete(string repositoryName, ICollection<string> paths);

        public abstract void PreCopy(string repositoryName, string sourcePath, string destinationPath);
        public abstract void PostCopy(string repositoryName, string sourcePath, string destinationPath);

        public abstract void PreCopy(string repositoryName, string sourcePath, ICollection<string> destinationPaths);
        public abstract void PostCopy(string repositoryName, string sourcePath, ICollection<string> destinationPaths);

        public abstract void PreRename(string repositoryName, string sourcePath, string destinationName);
        public abstract void PostRename(string repositoryName, string sourcePath, string destinationName);
    }
}
