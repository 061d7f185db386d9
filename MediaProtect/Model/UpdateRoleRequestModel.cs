/*
 * Request body naming the roles to update and the current role selection. Neither property is
 * initialized, so any property missing from the JSON stays null.
 */
namespace MediaProtect.Model
{
    using System.Collections.Generic;
    using Newtonsoft.Json;

    public class UpdateRoleRequestModel
    {
        [JsonProperty("rolesToUpdate")]
        public List<string> RolesToUpdate { get; set; }

        [JsonProperty("current")]
        public RoleSelectModel Current { get; set; }
    }
}
