// Stand-in for the framework's credentials (TrackIt.Core.Credential), which are not available: the
// sign-in service is not rebuilt, so the credentials are only carried along.
using System;

namespace TrackIt.Core.Credential
{
    /// <summary>
    /// Who calls; a web method parameter, so it serializes with XmlSerializer.
    /// </summary>
    [Serializable]
    public class SecurityCredentials
    {
        public string UserName { get; set; }
    }
}
