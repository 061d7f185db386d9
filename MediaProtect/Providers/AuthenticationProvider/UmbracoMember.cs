/*
 * Adapts either an ASP.NET MembershipUser or an Umbraco IMember into IUser, copying the user name,
 * email and roles at construction. Password is always an empty string.
 */
namespace MediaProtect.Providers.AuthenticationProvider
{
    using MediaProtect.Core.Providers.Authentication;
    using System.Collections.Generic;
    using System.Web;
    using System.Web.Security;
    using global::Umbraco.Core.Models;

    public class UmbracoMember : IUser
    {
        public UmbracoMember(MembershipUser user)
        {
            this.UserName = user.UserName;
            this.Password = string.Empty;
            this.EmailAddress = user.Email;
            this.Roles = new List<string>();
            // Roles are read from the Roles provider once, here, so later role changes are not
            // reflected in this object.
            this.Roles.AddRange(System.Web.Security.Roles.GetRolesForUser(this.UserName));
        }
        public UmbracoMember(global::Umbraco.Core.Models.IMember user, IEnumerable<string> roles)
        {
            this.UserName = user.Username;
            this.Password = string.Empty;
            this.EmailAddress = user.Email;
            this.Roles = new List<string>();
            // Roles come from the caller; UmbracoAuthenticationProvider passes them in from
            // MemberService.
            this.Roles.AddRange(roles);
        }

        public string UserName { get; private set; }
        public string Password { get; private set; }
        public string EmailAddress { get; private set; }
        public List<string> Roles { get; private set; }
    }
}
