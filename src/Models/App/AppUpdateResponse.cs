using Newtonsoft.Json;

namespace PogoLT.Models.App
{
    /// <summary>
    /// Represents a JSON response from the updater cloud services.
    /// </summary>
    public class AppUpdateResponse
    {
        /// <summary>
        /// Gets or sets the current version available. This uses the 4-part dot delimited versioning system.
        /// </summary>
        [JsonProperty("version")]
        public string version { get; set; }

        /// <summary>
        /// Gets or sets the uri/url to the ClickOnce installer file. This file has an extension of '.application' and defines how to deploy the 
        /// application. NOTE: ClickOnce relies on the setup.exe installer to run first to install the application on the client computer before
        /// ClickOnce will take over management of that installation.
        /// </summary>
        [JsonProperty("uri")]
        public string uri { get; set; }

        /// <summary>
        /// Gets or sets the response code.
        /// Code | Summary
        /// 311  | Operation Successful; there's a new version available to download.
        /// 412  | Operation unsuccessful; server sent no response other than an 'OK'.
        /// </summary>
        [JsonProperty("responseCode")]
        public string responseCode { get; set; }
    }
}
