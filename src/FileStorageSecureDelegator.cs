/*
 * Client proxy for the file storage web service. Each public web method passes its arguments to
 * Invoke under a fixed message name, which must match the name the service publishes. The explicit
 * interface members adapt the interface to the wire format: Get deserializes the returned payload,
 * and collections are converted to arrays. OnInit must run before any call, because it builds Url
 * from Host and Port and fills in unset values from the remote configuration.
 */
namespace TrackIt.Core.FileStorage
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Web.Services;
    using System.Web.Services.Protocols;

    using TrackIt.Core.Configuration;
    using TrackIt.Core.Credential;
    using TrackIt.Framework.Component;
    using TrackIt.Utility.Common;

    /// <summary>
    /// Calls FileStorageWebService over SOAP at http://Host:Port/FileStorageWebService.asmx, each web
    /// method by its MessageName; a SOAP fault reaches the caller as a SoapException carrying the
    /// service's message.
    /// </summary>
    [WebServiceBinding(Namespace = "http://tempuri.org/")]
    public class FileStorageSecureDelegator : SoapHttpClientProtocol, IFileStorageSecureDelegator
    {
        /// <summary>
        /// A Host or Port set before OnInit takes precedence over the configuration.
        /// </summary>
        public string Host { get; set; }

        public int Port { get; set; }

        /// <summary>
        /// Whether the service answers at Url.
        /// </summary>
        public bool IsRunning
        {
            get
            {
                try
                {
                    // Any response to the WSDL request counts as running. A WebException, which
                    // also covers refused connections, timeouts and HTTP error statuses, gives
                    // false; other exceptions are not caught.
                    using (WebRequest.Create(Url + "?wsdl").GetResponse())
                    {
                        return true;
                    }
                }
                catch (WebException)
                {
                    return false;
                }
            }
        }

        public InstanceInformation GetInstanceInformation()
        {
            return new InstanceInformation(GetType().FullName, Host, Port);
        }

        [SoapDocumentMethod]
        [WebMethod(MessageName = "GetstringrepositoryNamestringpath")]
        public WebServicePayload Get(SecurityCredentials credentials, string repositoryName, string path)
        {
            // Invoke returns the web method's results as an array, and element 0 is its return
            // value; the void methods ignore it.
            return (WebServicePayload)Invoke("GetstringrepositoryNamestringpath", new object[] { credentials, repositoryName, path })[0];
        }

        /// <summary>
        /// The service packs the content with BinaryFormatter.
        /// </summary>
        FileContent IFileStorageSecureDelegator.Get(SecurityCredentials credentials, string repositoryName, string path)
        {
            // The payload bytes are read back with BinaryFormatter. A null payload makes the
            // MemoryStream constructor throw, and an object that is not a FileContent fails the
            // cast.
            using (MemoryStream stream = new MemoryStream(Get(credentials, repositoryName, path).Payload))
            {
                return (FileContent)new BinaryFormatter().Deserialize(stream);
            }
        }

        [SoapDocumentMethod]
        [WebMethod(MessageName = "CreateFileContentfileContentstringrepositoryNamestringpath")]
        public void Create(SecurityCredentials credentials, FileContent fileContent, string repositoryName, string path)
        {
            Invoke("CreateFileContentfileContentstringrepositoryNamestringpath", new object[] { credentials, fileContent, repositoryName, path });
        }

        [SoapDocumentMethod]
        [WebMethod(MessageName = "DeletestringrepositoryNamestringpath")]
        public void Delete(SecurityCredentials credentials, string repositoryName, string path)
        {
            Invoke("DeletestringrepositoryNamestringpath", new object[] { credentials, repositoryName, path });
        }

        [SoapDocumentMethod]
        [WebMethod(MessageName = "DeletestringrepositoryNameICollectionstringpaths")]
        public void Delete(SecurityCredentials credentials, string repositoryName, string[] paths)
        {
            Invoke("DeletestringrepositoryNameICollectionstringpaths", new object[] { credentials, repositoryName, paths });
        }

        void IFileStorageSecureDelegator.Delete(SecurityCredentials credentials, string repositoryName, ICollection<string> paths)
        {
            // The web method takes an array, so the collection is copied in enumeration order; an
            // empty collection sends an empty array.
            Delete(credentials, repositoryName, paths.ToArray());
        }

        [SoapDocumentMethod]
        [WebMethod(MessageName = "CopystringrepositoryNamestringsourcePathstringdestinationPath")]
        public void Copy(SecurityCredentials credentials, string repositoryName, string sourcePath, string destinationPath)
        {
            Invoke("CopystringrepositoryNamestringsourcePathstringdestinationPath", new object[] { credentials, repositoryName, sourcePath, destinationPath });
        }

        [SoapDocumentMethod]
        [WebMethod(MessageName = "CopystringrepositoryNamestringsourcePathICollectionstringdestinationPaths")]
        public void Copy(SecurityCredentials credentials, string repositoryName, string sourcePath, string[] destinationPaths)
        {
            Invoke("CopystringrepositoryNamestringsourcePathICollectionstringdestinationPaths", new object[] { credentials, repositoryName, sourcePath, destinationPaths });
        }

        void IFileStorageSecureDelegator.Copy(SecurityCredentials credentials, string repositoryName, string sourcePath, ICollection<string> destinationPaths)
        {
            // Converted to an array for the same reason as in batch deletion.
            Copy(credentials, repositoryName, sourcePath, destinationPaths.ToArray());
        }

        [SoapDocumentMethod]
        [WebMethod(MessageName = "RenamestringrepositoryNamestringsourcePathstringdestinationName")]
        public void Rename(SecurityCredentials credentials, string repositoryName, string sourcePath, string destinationName)
        {
            Invoke("RenamestringrepositoryNamestringsourcePathstringdestinationName", new object[] { credentials, repositoryName, sourcePath, destinationName });
        }

        /// <summary>
        /// Host and Port that are not set come from the component's remote configuration.
        /// </summary>
        public void OnInit(object initData)
        {
            ConfigurationSection remoteConfiguration = FileStorage.RemoteConfiguration;
            // Host is filled only when it is null or empty, and Port only when it is zero or
            // negative.
            if (ValueUtility.IsEmptyOrNullString(Host))
            {
                Host = remoteConfiguration["Host"];
            }
            if (Port <= 0)
            {
                Port = Convert.ToInt32(remoteConfiguration["Port"]);
            }

            Url = string.Format("http://{0}:{1}/FileStorageWebService.asmx", Host, Port);
        }

        public void OnReinit(object initData)
        {
            // Host and Port are already filled after the first OnInit, so a reinit rebuilds Url
            // from the same values rather than reading them from the configuration again.
            OnInit(initData);
        }

        public void OnRegister()
        {
        }

        public void OnDispose()
        {
            Dispose();
        }

        public void OnRelease()
        {
        }
    }
}
