namespace PogoLT.Models.App
{
    /// <summary> 
    /// Represents a container for all the the version info around this application.
    /// </summary>
    public class ProductInfo
    {
        /// <summary>
        /// <inheritdoc cref="ProductInfo"/>
        /// <param name="updatedVersionUri">The link to the RALRORA installer file.</param>
        /// </summary>
        public ProductInfo(string version, string name, string updatedVersion, string updatedVersionUri)
        {
            Name = name;
            Version = version;
            DisplayVersion = name + " v" + version;
            if (updatedVersion != null)
            {
                UpdateVersion = updatedVersion;
                DisplayUpdateVersion = "Version " + updatedVersion + " is available.";
            }
            if (updatedVersionUri != null)
            {
                UpdateUri = updatedVersionUri;
            }
        }

        /// <summary>
        /// Gets or sets the RALRORA application name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the RALRORA application version.
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Gets or sets the RALRORA application version and name with a display format in mind.
        /// To be used with GUI apps.
        /// </summary>
        public string DisplayVersion { get; set; }

        /// <summary>
        /// Gets or sets the RALRORA application update available value.
        /// </summary>
        public string UpdateVersion { get; set; }

        /// <summary>
        /// Gets or sets the RALRORA application update uri.
        /// </summary>
        public string UpdateUri { get; set; }

        /// <summary>
        /// Gets or sets the RALRORA application update value with a display format in mind.
        /// To be used with GUI apps.
        /// </summary>
        public string DisplayUpdateVersion { get; set; }
    }
}
