namespace TrackIt.Core.FileStorage
{
    using System.Diagnostics;

    using TrackIt.Core.Configuration;


    /// <summary>
    /// This class contains configuration information for the FileStorage component.
    /// </summary>
    [DebuggerNonUserCode()]
    public class OtherFileStorageConfiguration : TrackIt.Core.Configuration.OtherComponentConfiguration
    {
        /// <summary>
        /// Internal OtherComponentConfiguration constructor.
        /// </summary>
        internal OtherFileStorageConfiguration()
            : base("TrackIt.Core.FileStorage")
        {
        }
    }

    /// <summary>
    /// This class contains configuration settings for all the components of this kind
    /// </summary>
    [DebuggerNonUserCode()]
    public class FileStorageConfigurationManager
    {
        // attributes
        private ComponentDeploymentSpec _componentDeploymentSpec;
        /// <summary>
        /// Both settings objects are created lazily on first read and then cached for the lifetime
        /// of this manager.
        /// </summary>
        private OtherFileStorageConfiguration _otherFileStorageConfiguration;


        /// <summary>
        /// Internal FileStorageConfigurationManager constructor.
        /// </summary>
        internal FileStorageConfigurationManager()
        {
        }


        #region Public Properties

        /// <summary>
        /// Gets Deployment specification for the FileStorage
        /// </summary>
        public virtual ComponentDeploymentSpec DeploymentSpec
        {
            get
            {
                // The check and the assignment are not locked, so two threads reading at once may
                // each build an instance and one of them is kept.
                if (_componentDeploymentSpec == null)
                {
                    // The component name string must match the one used in
                    // OtherFileStorageConfiguration and SaveConfiguration, or settings load and
                    // save under different keys.
                    _componentDeploymentSpec = new ComponentDeploymentSpec("TrackIt.Core.FileStorage");
                }

                return _componentDeploymentSpec;
            }
        }

        /// <summary>
        /// Gets Other (component specific) configuration for the FileStorage
        /// </summary>
        public virtual OtherFileStorageConfiguration OtherConfiguration
        {
            get
            {
                if (_otherFileStorageConfiguration == null)
                {
                    _otherFileStorageConfiguration = new OtherFileStorageConfiguration();
                }

                return _otherFileStorageConfiguration;
            }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Save FileStorage configuration.
        /// </summary>
        /// <param name="componentRootSection">Component root section.</param>
        public void SaveConfiguration(ConfigurationSection componentRootSection)
        {
            // Saves under the same component name used when the settings are read, so a later read
            // finds what was written here.
            RampComponentConfiguration.SaveComponentConfiguration("TrackIt.Core.FileStorage", componentRootSection);
        }

        #endregion Public Methods
    }
}
