// Stand-in for the framework's component library (TrackIt.Framework.Component), which is not available:
// only the members this project uses.
using System;

namespace TrackIt.Framework.Component
{
    /// <summary>
    /// A component that the framework can initialize, register, release and dispose.
    /// </summary>
    public interface IService : IDisposable
    {
    }

    /// <summary>
    /// How a component is deployed; Mixed takes the configured instance type.
    /// </summary>
    public enum ComponentInstanceType
    {
        Mixed,
        Embedded
    }

    /// <summary>
    /// Which implementation a component instance is and where it runs.
    /// </summary>
    [Serializable]
    public class InstanceInformation
    {
        public InstanceInformation(string implementationClass, string host, int port)
        {
            ImplementationClass = implementationClass;
            Host = host;
            Port = port;
        }

        public string ImplementationClass { get; private set; }

        public string Host { get; private set; }

        public int Port { get; private set; }
    }
}
