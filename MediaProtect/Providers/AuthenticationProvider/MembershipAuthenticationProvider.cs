/*
 * Implements IAuthenticationProvider on ASP.NET's Membership and Roles providers, wrapping each
 * found MembershipUser in an UmbracoMember whose roles come from the Roles provider.
 */
namespace MediaProtect.Providers.AuthenticationProvider
{
    using MediaProtect.Configuration;
    using MediaProtect.Core.Providers.Authentication;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web.Security;

    public class MembershipAuthenticationProvider : IAuthenticationProvider
    {

        public IUser GetUser()
        {
            // With no argument, Membership.GetUser returns the user of the current request, or
            // null when nobody is logged on, and that null is passed on unchanged.
            var membershipUser = Membership.GetUser();
            if (membershipUser == null)
            {
                return null;
            }
            return new UmbracoMember(membershipUser);
        }

        public IUser GetUser(string userName)
        {
            var membershipUser = Membership.GetUser(userName);
            if (membershipUser != null)
            {
                return new UmbracoMember(membershipUser);
            }
            return null;
        }

        public IUser CreateUser(string userName, string password, string email)
        {
            //CreateUser
            Membership.CreateUser(userName, password);
            // The new user is read back by name, so the returned object carries its roles from the
            // Roles provider.
            return this.GetUser(userName);
        }

        public List<string> GetAllRoles()
        {
            // Excluded roles are matched ignoring case: with roles Staff and admin and
            // ExcludeRoles ADMIN, only Staff is returned, and the result is sorted.
            var roles =
                Roles.GetAllRoles()
                    .Where(x => !Config.ExcludeRoles.Contains(x, StringComparer.InvariantCultureIgnoreCase))
                    .OrderBy(x => x);
            return roles.ToList();
        }

        public bool IsLoggedIn { get { return this.GetUser() != null; } }
        public string Alias { get { return "MembershipAuthenticationProvider"; } }
    }
}
