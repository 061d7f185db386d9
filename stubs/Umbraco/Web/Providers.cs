// Stand-in for Umbraco 7's member Membership and Role providers, over the host's member tables
// (through the member service). Only what the plug-in calls is supported.
using System;
using System.Linq;
using System.Web.Security;
using Umbraco.Core;
using Umbraco.Core.Models;
using Umbraco.Core.Services;

namespace Umbraco.Web.Security.Providers
{
    public class MembersMembershipProvider : MembershipProvider
    {
        private static IMemberService Members
        {
            get { return ApplicationContext.Current.Services.MemberService; }
        }

        public override string ApplicationName { get; set; }
        /// <summary>
        /// These settings are fixed in this stub. Umbraco's member provider reads them from its
        /// configuration when it is initialized.
        /// </summary>
        public override bool EnablePasswordReset { get { return false; } }
        public override bool EnablePasswordRetrieval { get { return false; } }
        public override int MaxInvalidPasswordAttempts { get { return int.MaxValue; } }
        public override int MinRequiredNonAlphanumericCharacters { get { return 0; } }
        public override int MinRequiredPasswordLength { get { return 1; } }
        public override int PasswordAttemptWindow { get { return 0; } }
        public override MembershipPasswordFormat PasswordFormat { get { return MembershipPasswordFormat.Hashed; } }
        public override string PasswordStrengthRegularExpression { get { return string.Empty; } }
        public override bool RequiresQuestionAndAnswer { get { return false; } }
        public override bool RequiresUniqueEmail { get { return false; } }

        /// <summary>
        /// The password, e-mail and approval arguments go unchecked here, and the first member type
        /// is taken. Umbraco's provider checks the password against its rules and uses its
        /// configured default member type.
        /// </summary>
        public override MembershipUser CreateUser(string username, string password, string email, string passwordQuestion, string passwordAnswer,
            bool isApproved, object providerUserKey, out MembershipCreateStatus status)
        {
            if (Members.GetByUsername(username) != null)
            {
                status = MembershipCreateStatus.DuplicateUserName;
                return null;
            }
            var memberType = ApplicationContext.Current.Services.MemberTypeService.GetAll().First();
            var member = Members.CreateMemberWithIdentity(username, email ?? username, username, memberType);
            Members.SavePassword(member, password);
            status = MembershipCreateStatus.Success;
            return ToMembershipUser(member);
        }

        public override MembershipUser GetUser(string username, bool userIsOnline)
        {
            return ToMembershipUser(Members.GetByUsername(username));
        }

        private MembershipUser ToMembershipUser(IMember member)
        {
            // Approval, lock-out and dates are fixed here, while Umbraco's provider takes them
            // from the member.
            return member == null ? null : new MembershipUser(Name, member.Username, member.Id, member.Email, null, null, true, false, DateTime.Now, DateTime.Now, DateTime.Now, DateTime.Now, DateTime.MinValue);
        }

        /// <summary>
        /// Umbraco's provider validates the password here, but this stub throws, as every method
        /// below does.
        /// </summary>
        public override bool ValidateUser(string username, string password) { throw new NotSupportedException(); }
        public override MembershipUser GetUser(object providerUserKey, bool userIsOnline) { throw new NotSupportedException(); }
        public override bool ChangePassword(string username, string oldPassword, string newPassword) { throw new NotSupportedException(); }
        public override bool ChangePasswordQuestionAndAnswer(string username, string password, string newPasswordQuestion, string newPasswordAnswer) { throw new NotSupportedException(); }
        public override bool DeleteUser(string username, bool deleteAllRelatedData) { throw new NotSupportedException(); }
        public override MembershipUserCollection FindUsersByEmail(string emailToMatch, int pageIndex, int pageSize, out int totalRecords) { throw new NotSupportedException(); }
        public override MembershipUserCollection FindUsersByName(string usernameToMatch, int pageIndex, int pageSize, out int totalRecords) { throw new NotSupportedException(); }
        public override MembershipUserCollection GetAllUsers(int pageIndex, int pageSize, out int totalRecords) { throw new NotSupportedException(); }
        public override int GetNumberOfUsersOnline() { throw new NotSupportedException(); }
        public override string GetPassword(string username, string answer) { throw new NotSupportedException(); }
        public override string GetUserNameByEmail(string email) { throw new NotSupportedException(); }
        public override string ResetPassword(string username, string answer) { throw new NotSupportedException(); }
        public override bool UnlockUser(string userName) { throw new NotSupportedException(); }
        public override void UpdateUser(MembershipUser user) { throw new NotSupportedException(); }
    }

    public class MembersRoleProvider : RoleProvider
    {
        private static IMemberService Members
        {
            get { return ApplicationContext.Current.Services.MemberService; }
        }

        public override string ApplicationName { get; set; }

        public override string[] GetAllRoles()
        {
            return Members.GetAllRoles().ToArray();
        }

        public override string[] GetRolesForUser(string username)
        {
            return Members.GetAllRoles(username).ToArray();
        }

        /// <summary>
        /// Umbraco's role provider supports these, but this stub throws.
        /// </summary>
        public override bool IsUserInRole(string username, string roleName) { throw new NotSupportedException(); }
        public override bool RoleExists(string roleName) { throw new NotSupportedException(); }
        public override void CreateRole(string roleName) { throw new NotSupportedException(); }
        public override void AddUsersToRoles(string[] usernames, string[] roleNames) { throw new NotSupportedException(); }
        public override bool DeleteRole(string roleName, bool throwOnPopulatedRole) { throw new NotSupportedException(); }
        public override string[] FindUsersInRole(string roleName, string usernameToMatch) { throw new NotSupportedException(); }
        public override string[] GetUsersInRole(string roleName) { throw new NotSupportedException(); }
        public override void RemoveUsersFromRoles(string[] usernames, string[] roleNames) { throw new NotSupportedException(); }
    }
}
