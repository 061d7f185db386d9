/*
 * Holds the state exchanged with the protection dialog as JSON: the node being protected, its
 * login and no-rights pages, the chosen roles, a user name and password, and the license and trial
 * flags. Property names are serialized in camelCase through JsonProperty.
 */
namespace MediaProtect.Model
{
    using Newtonsoft.Json;

    public class DialogModel
    {
        /// <summary>
        /// RoleInfo has a private setter, so it is created here, and both of its role lists start
        /// empty rather than null.
        /// </summary>
        public DialogModel()
        {
            RoleInfo = new RoleSelectModel();
        }

        [JsonProperty("trialMode")]
        public bool TrialMode { get; set; }

        [JsonProperty("persisted")]
        public bool Persisted { get; set; }

        [JsonProperty("licenseError")]
        public bool LicenseError { get; set; }

        [JsonProperty("licenseErrorMessage")]
        public string LicenseErrorMessage { get; set; }

        [JsonProperty("nodeId")]
        public int NodeId { get; set; }

        [JsonProperty("nodePath")]
        public string NodePath { get; set; }

        [JsonProperty("loginNodeId")]
        public int LoginNodeId { get; set; }

        [JsonProperty("loginNodeName")]
        public string LoginNodeName { get; set; }

        [JsonProperty("noRightsNodeId")]
        public int NoRightsNodeId { get; set; }

        [JsonProperty("noRightsNodeName")]
        public string NoRightsNodeName { get; set; }

        [JsonProperty("dialogState")]
        public DialogState DialogState { get; set; }

        [JsonProperty("roleInfo")]
        public RoleSelectModel RoleInfo { get; private set; }

        [JsonProperty("userName")]
        public string UserName { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }
    }
}
