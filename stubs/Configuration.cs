// Stand-in for the framework's configuration (TrackIt.Core.Configuration), which is not available.
// Each component's configuration is one XML file, "<component name>.config", in the configuration
// folder: the TRACKIT_CONFIGURATION_FOLDER environment variable, else the application's base folder.
// Its root holds the sections deployment, local, remote, default and other, each a list of
// <add name="..." value="..." />.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using TrackIt.Framework.ErrorHandling;

namespace TrackIt.Core.Configuration
{
    /// <summary>
    /// Named values of one section; a name that is not set reads as null.
    /// </summary>
    public class ConfigurationSection
    {
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        public string this[string name]
        {
            get
            {
                string value;
                _values.TryGetValue(name, out value);
                return value;
            }
            set
            {
                _values[name] = value;
            }
        }

        internal ICollection<string> Names
        {
            get { return _values.Keys; }
        }
    }

    public static class RampComponentConfiguration
    {
        public static string ConfigurationFolder
        {
            get { return Environment.GetEnvironmentVariable("TRACKIT_CONFIGURATION_FOLDER") ?? AppDomain.CurrentDomain.BaseDirectory; }
        }

        public static ConfigurationSection GetComponentConfiguration(string componentName)
        {
            return Load(componentName, "local", new ConfigurationSection());
        }

        public static ConfigurationSection GetComponentRemoteConfiguration(string componentName)
        {
            return Load(componentName, "remote", new ConfigurationSection());
        }

        public static ConfigurationSection GetComponentConfigurationDefault(string componentName)
        {
            return Load(componentName, "default", new ConfigurationSection());
        }

        public static void SaveComponentConfiguration(string componentName, ConfigurationSection section)
        {
            Save(componentName, "local", section);
        }

        public static void SaveComponentRemoteConfiguration(string componentName, ConfigurationSection section)
        {
            Save(componentName, "remote", section);
        }

        internal static T Load<T>(string componentName, string sectionName, T section) where T : ConfigurationSection
        {
            string filePath = GetFilePath(componentName);
            XElement element = File.Exists(filePath) ? XDocument.Load(filePath).Root.Element(sectionName) : null;
            if (element != null)
            {
                foreach (XElement value in element.Elements("add"))
                {
                    section[(string)value.Attribute("name")] = (string)value.Attribute("value");
                }
            }

            return section;
        }

        private static void Save(string componentName, string sectionName, ConfigurationSection section)
        {
            string filePath = GetFilePath(componentName);
            XDocument document = File.Exists(filePath) ? XDocument.Load(filePath) : new XDocument(new XElement("configuration"));
            document.Root.Elements(sectionName).Remove();
            document.Root.Add(new XElement(sectionName, section.Names.Select(name => new XElement("add", new XAttribute("name", name), new XAttribute("value", section[name])))));
            document.Save(filePath);
        }

        private static string GetFilePath(string componentName)
        {
            return Path.Combine(ConfigurationFolder, componentName + ".config");
        }
    }

    /// <summary>
    /// The component's own settings, from the section "other".
    /// </summary>
    public class OtherComponentConfiguration : ConfigurationSection
    {
        public OtherComponentConfiguration(string componentName)
        {
            RampComponentConfiguration.Load(componentName, "other", this);
        }
    }

    /// <summary>
    /// How the component is deployed, from the section "deployment".
    /// </summary>
    public class ComponentDeploymentSpec : ConfigurationSection
    {
        public ComponentDeploymentSpec(string componentName)
        {
            RampComponentConfiguration.Load(componentName, "deployment", this);
        }

        public string ImplementationClass
        {
            get { return this["ImplementationClass"]; }
        }

        public string ObserverClass
        {
            get { return this["ObserverClass"]; }
        }

        public string InstanceType
        {
            get { return this["InstanceType"]; }
        }
    }

    public static class CacheConfigurationValues
    {
        /// <summary>
        /// ClientDataCacheRootPath of the local section of "TrackIt.Core.Cache", relative to the
        /// configuration folder; the folder ClientDataCache there when it is not set.
        /// </summary>
        public static string ClientDataCacheRootPath
        {
            get
            {
                string rootPath = RampComponentConfiguration.GetComponentConfiguration("TrackIt.Core.Cache")["ClientDataCacheRootPath"];
                return Path.Combine(RampComponentConfiguration.ConfigurationFolder, rootPath ?? "ClientDataCache");
            }
        }
    }

    [Serializable]
    public sealed class ConfigurationErrorCode : ErrorCode
    {
        [DefaultErrorMessage("The configuration could not be loaded. {0}")]
        public static readonly ConfigurationErrorCode ConfigurationBoostrapError = new ConfigurationErrorCode("Core.Configuration.001");

        private ConfigurationErrorCode(string code) : base(code) { }
    }

    public class ConfigurationException : BaseException
    {
        public ConfigurationException(ConfigurationErrorCode code, string message) : base(code, message) { }
    }
}
