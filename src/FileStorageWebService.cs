/*
 * Exposes file storage operations (get, create, delete, copy and rename) as SOAP web methods. Each
 * method gets a FileStorage component for the caller's credentials from FileStorageFactory,
 * forwards the call to it and disposes it before returning. Every call is wrapped in trace-in and
 * trace-out logging under the service logging category. Framework BaseException errors pass
 * through unchanged, and any other failure becomes a FileStorageException. Only Get returns data:
 * its FileContent is binary-serialized into a byte-array payload by GetPayload.
 */
namespace TrackIt.Core.FileStorage
{
    using System;
    using System.Collections.Generic;
    using System.Web;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.IO;
    using System.Runtime.Serialization.Formatters.Binary;
    
    using TrackIt.Core.Credential;
    using TrackIt.Utility.Common;
    using TrackIt.Utility.Common.Logging;
	
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Web.Services.WebServiceAttribute(Namespace = "http://tempuri.org/")]
    [System.Web.Services.WebServiceBindingAttribute(ConformsTo = System.Web.Services.WsiProfiles.None)]
    public class FileStorageWebService : System.Web.Services.WebService
    {
        public FileStorageWebService()
        {
        }

        /// <summary>
        /// Serializes the whole object graph with BinaryFormatter into an in-memory stream, so the
        /// object and everything it references must be serializable. The receiver needs the same
        /// types and a compatible formatter to turn the bytes back into an object.
        /// </summary>
        private WebServicePayload GetPayload(Object o)
        {
            WebServicePayload payload = new WebServicePayload();

            BinaryFormatter formatter = new BinaryFormatter();
            MemoryStream stream = new MemoryStream();

            formatter.Serialize(stream, o);
            // ToArray copies only the bytes written, not the stream's spare buffer capacity, so
            // the payload length equals the serialized size.
            payload.Payload = stream.ToArray();

            return payload;
        }

        /// <summary>
        /// ASMX cannot publish two web methods under one name, so each overload gets its own
        /// MessageName built from its signature. Changing a MessageName changes the SOAP operation
        /// that clients call.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(MessageName = "GetstringrepositoryNamestringpath")]
        public WebServicePayload Get(SecurityCredentials credentials, string repositoryName, string path)
        {
            WebServicePayload result = null;

            try
            {
                // TraceIn returns the stopwatch that TraceOut uses to log elapsed time. If any
                // later step throws, TraceOut is skipped and only the exception leaves the method.
                Stopwatch sw = Log.TraceIn(TrackIt.Core.FileStorage.FileStorage.ServiceLoggingCategory);

                FileContent content;
                // A new component is created for each request from the caller's credentials and
                // disposed when the using block ends. Serialization happens after disposal, so the
                // returned content must not depend on the component still being alive.
                using (FileStorage component = FileStorageFactory.GetInstance(credentials))
                {
                    content = component.Get(repositoryName, path);
                }

                result = GetPayload(content);

                Log.TraceOut(TrackIt.Core.FileStorage.FileStorage.ServiceLoggingCategory, sw);
            }
            catch (TrackIt.Framework.ErrorHandling.BaseException)
            {
                // Errors that are already framework BaseException types are rethrown with their
                // original stack trace and error information, not wrapped a second time.
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure, such as an I/O or serialization error, is wrapped so callers
                // always receive a FileStorageException carrying the original as its inner cause.
                throw new TrackIt.Core.FileStorage.FileStorageException(ex);
            }

            return result;
        }

        /// <summary>
        /// Unlike Get's binary result, fileContent arrives as an ordinary XML-serialized SOAP
        /// parameter and goes to the component unchanged.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(MessageName = "CreateFileContentfileContentstringrepositoryNamestringpath")]
        public void Create(SecurityCredentials credentials, FileContent fileContent, string repositoryName, string path)
        {
            try
            {
                Stopwatch sw = Log.TraceIn(TrackIt.Core.FileStorage.FileStorage.ServiceLoggingCategory);
				
				using (FileStorage component = FileStorageFactory.GetInstance(credentials))
				{
                    component.Create(fileContent, repositoryName, path);
				}
				
				Log.TraceOut(TrackIt.Core.FileStorage.FileStorage.ServiceLoggingCategory, sw);
            }
            catch (TrackIt.Framework.ErrorHandling.BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new TrackIt.Core.FileStorage.FileStorageException(ex);
            }
        }

        [System.Web.Services.WebMethodAttribute(MessageName = "DeletestringrepositoryNamestringpath")]
        public void Delete(SecurityCredentials credentials, string repositoryName, string path)
        {
            try
            {
                Stopwatch sw = Log.TraceIn(TrackIt.Core.FileStorage.FileStorage.ServiceLoggingCategory);
				
				using (FileStorage component = FileStorageFactory.GetInstance(credentials))
				{
                    component.Delete(repositoryName, path);
				}
				
				Log.TraceOut(TrackIt.Core.FileStorage.FileStorage.ServiceLoggingCategory, sw);
            }
            catch (TrackIt.Framework.ErrorHandling.BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new TrackIt.Core.FileStorage.FileStorageException(ex);
            }
        }

        /// <summary>
        /// The service takes string[] rather than a collection interface because the SOAP XML
        /// serializer cannot serialize interface types. The whole array goes to the component in
        /// one call on a single component instance.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(MessageName="DeletestringrepositoryNameICollectionstringpaths")]
        public void Delete(SecurityCredentials credentials, string repositoryName, string[] paths)
        {
            try
            {
                Stopwatch sw = Log.TraceIn(TrackIt.Core.FileStorage.FileStorage.ServiceLoggingCategory);
				
				using (FileStorage component = FileStorageFactory.GetInstance(credentials))
				{
                    component.Delete(repositoryName, paths);
				}
				
				Log.TraceOut(TrackIt.Core.FileStorage.FileStorage.ServiceLoggingCategory, sw);
            }
            catch (TrackIt.Framework.ErrorHandling.BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new TrackIt.Core.FileStorage.FileStorageException(ex);
            }
        }
  
        [System.Web.Services.WebMethodAttribute(MessageName = "CopystringrepositoryNamestringsourcePathstringdestinationPath")]
        public void Copy(SecurityCredentials credentials, string repositoryName, string sourcePath, string destinationPath)
        {
            try
            {
                Stopwatch sw = Log.TraceIn(TrackIt.Core.FileStorage.FileStorage.ServiceLoggingCategory);
				
				using (FileStorage component = FileStorageFactory.GetInstance(credentials))
				{
                    component.Copy(repositoryName, sourcePath, destinationPath);
				}
				
				Log.TraceOut(TrackIt.Core.FileStorage.FileStorage.ServiceLoggingCategory, sw);
            }
            catch (TrackIt.Framework.ErrorHandling.BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new TrackIt.Core.FileStorage.FileStorageException(ex);
            }
        }

        /// <summary>
        /// Copies one source to every path in destinationPaths with a single component call, using
        /// the same logging and exception wrapping as the single-destination overload.
        /// </summary>
        [System.Web.Services.WebMethodAttribute(MessageName = "CopystringrepositoryNamestringsourcePathICollectionstringdestinationPaths")]
        public void Copy(SecurityCredentials credentials, string repositoryName, string sourcePath, string[] destinationPaths)
        {
            try
            {
                Stopwatch sw = Log.TraceIn(TrackIt.Core.FileStorage.FileStorage.ServiceLoggingCategory);
				
				using (FileStorage component = FileStorageFactory.GetInstance(credentials))
				{
                    component.Copy(repositoryName, sourcePath, destinationPaths);
				}
				
				Log.TraceOut(TrackIt.Core.FileStorage.FileStorage.ServiceLoggingCategory, sw);
            }
            catch (TrackIt.Framework.ErrorHandling.BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new TrackIt.Core.FileStorage.FileStorageException(ex);
            }
        }
        [System.Web.Services.WebMethodAttribute(MessageName = "RenamestringrepositoryNamestringsourcePathstringdestinationName")]
        public void Rename(SecurityCredentials credentials, string repositoryName, string sourcePath, string destinationName)
        {
            try
            {
                Stopwatch sw = Log.TraceIn(TrackIt.Core.FileStorage.FileStorage.ServiceLoggingCategory);

                using (FileStorage component = FileStorageFactory.GetInstance(credentials))
                {
                    component.Rename(repositoryName, sourcePath, destinationName);
                }

                Log.TraceOut(TrackIt.Core.FileStorage.FileStorage.ServiceLoggingCategory, sw);
            }
            catch (TrackIt.Framework.ErrorHandling.BaseException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new TrackIt.Core.FileStorage.FileStorageException(ex);
            }
        }

    }
}
