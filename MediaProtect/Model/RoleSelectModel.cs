namespace MediaProtect.Model
{
    using System.Collections.Generic;
    using Newtonsoft.Json;

    /// <summary>
    /// The role select model.
    /// </summary>
    public class RoleSelectModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RoleSelectModel"/> class.
        /// </summary>
        public RoleSelectModel()
        {
            // Both lists start empty so callers can add without null checks.
            this.NotselectedRoles = new List<string>();
            this.SelectedRoles = new List<string>();
        }

        /// <summary>
        /// The JSON name keeps the lowercase "s" of NotselectedRoles.
        /// </summary>
        [JsonProperty("notselectedRoles")]
        public List<string> NotselectedRoles { get; set; }

        [JsonProperty("selectedRoles")]
        public List<string> SelectedRoles { get; set; }
    }
}
