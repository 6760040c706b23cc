/*
 * Runs one storage scenario for each of two repository names, using a single set of credentials.
 * For each repository it gets a storage from the factory and writes a text file for entity 42. It
 * reads that file twice, copies it to entity 43 and renames the copy. It then deletes the original
 * and both entities' paths, printing each step's result to the console.
 */
using System;
using System.Text;
using TrackIt.Core.Credential;
using TrackIt.Core.FileStorage;

namespace Example
{
    /// <summary>
    /// Stores, reads, copies, renames and deletes a file in each repository of the started service.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            SecurityCredentials credentials = new SecurityCredentials { UserName = "example" };
            foreach (string repositoryName in new[] { "ImageRepository", "DocumentRepository" })
            {
                // The factory chooses the implementation, and the using block disposes each
                // storage before the next repository starts.
                using (FileStorage storage = FileStorageFactory.GetInstance(credentials))
                {
                    string path = FileStoragePath.GetFileStoragePath(42, "hello.txt");
                    storage.Create(new FileContent(Encoding.UTF8.GetBytes("Hello from " + repositoryName)), repositoryName, path);
                    Console.WriteLine("{0}: created {1}", repositoryName, FileStoragePath.GetUri(repositoryName, 42, "hello.txt"));
                    Console.WriteLine("{0}: first get: {1}", repositoryName, Encoding.UTF8.GetString(storage.Get(repositoryName, path).RawBytes));
                    Console.WriteLine("{0}: second get: {1}", repositoryName, Encoding.UTF8.GetString(storage.Get(repositoryName, path).RawBytes));

                    string copyPath = FileStoragePath.GetFileStoragePath(43, "hello.txt");
                    storage.Copy(repositoryName, path, copyPath);
                    Console.WriteLine("{0}: copied to {1}: {2}", repositoryName, copyPath, Encoding.UTF8.GetString(storage.Get(repositoryName, copyPath).RawBytes));

                    // Rename takes a bare file name, not a storage path, so the path used to read
                    // the result back is built separately from entity 43 and the new name.
                    storage.Rename(repositoryName, copyPath, "renamed.txt");
                    string renamedPath = FileStoragePath.GetFileStoragePath(43, "renamed.txt");
                    Console.WriteLine("{0}: renamed to {1}: {2}", repositoryName, renamedPath, Encoding.UTF8.GetString(storage.Get(repositoryName, renamedPath).RawBytes));

                    // The original file is deleted by its path. Then the paths for entities 42 and
                    // 43 go in one batch call; with the embedded storage, a path that names a
                    // folder is removed together with its contents.
                    storage.Delete(repositoryName, path);
                    storage.Delete(repositoryName, FileStoragePath.GetFileStoragePaths(new[] { 42, 43 }));
                    Console.WriteLine("{0}: deleted entities 42 and 43", repositoryName);
                }
            }
        }
    }
}
