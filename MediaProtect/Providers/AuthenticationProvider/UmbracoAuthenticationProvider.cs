/*
 * Implements IAuthenticationProvider on Umbraco's member services. A user is looked up by user
 * name, the member's roles are fetched in a separate call, and both are wrapped in an
 * UmbracoMember.
 */
namespace MediaProtect.Providers.AuthenticationProvider
{
    using MediaProtect.Configuration;
    using MediaProtect.Core.Helpers;
    using MediaProtect.Core.Providers.Authentication;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class UmbracoAuthenticationProvider : IAuthenticationProvider
    {
        public IUser GetUser()
        {
            //Current User
            return GetUser(ContextHelper.MemberShipHelper.CurrentUserName);
        }

        /// <summary>
        /// A missing member returns null before any roles are queried, so callers test the result
        /// for null.
        /// </summary>
        public IUser GetUser(string userName)
        {
            var member = ContextHelper.Services.MemberService.GetByUsername(userName);
            if (member == null)
            {
                return null;
            }
            var roles = ContextHelper.Services.MemberService.GetAllRoles(userName);
            return new UmbracoMember(member, roles);
        }

        public IUser CreateUser(string userName, string password, string email)
        {
            // Get member type which is defaulted
            var memberType = ContextHelper.Services.MemberTypeService.GetAll().FirstOrDefault();

            //CreateUser
            var user = ContextHelper.Services.MemberService.CreateMemberWithIdentity(userName, userName, userName, memberType);

            // The member is created under the first member type found, with the user name used as
            // its user name, email and name. Its password is then set in a second call.
            ContextHelper.Services.MemberService.SavePassword(user, password);

            // Re-reading through GetUser returns the member together with its roles.
            return this.GetUser(userName);
        }

        public List<string> GetAllRoles()
        {
            var roles =
                ContextHelper.Services.MemberService.GetAllRoles()
                    .Where(x => !Config.ExcludeRoles.Contains(x, StringComparer.InvariantCultureIgnoreCase))
                    .OrderBy(x => x);
            return roles.ToList();
        }

        /// <summary>
        /// Each read performs a full member and role lookup for the current user name.
        /// </summary>
        public bool IsLoggedIn { get { return this.GetUser() != null; } }
        public string Alias { get { return "UmbracoAuthenticationProvider"; } }
    }
}
