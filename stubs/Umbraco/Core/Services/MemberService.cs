// Stand-in for Umbraco 7's member, member type and user services over the host's member tables.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Umbraco.Core.Models;
using Umbraco.Core.Models.Membership;
using Umbraco.Core.Persistence;

namespace Umbraco.Core.Services
{
    public interface IMemberService
    {
        IMember GetByUsername(string username);
        IMember CreateMemberWithIdentity(string username, string email, string name, IMemberType memberType);
        void SavePassword(IMember member, string password);
        bool ValidatePassword(string username, string password);
        IEnumerable<string> GetAllRoles();
        IEnumerable<string> GetAllRoles(string username);
        void AddRole(string roleName);
        void AssignRole(string username, string roleName);
    }

    public interface IMemberTypeService
    {
        IEnumerable<IMemberType> GetAll();
    }

    public class MemberService : IMemberService, IMemberTypeService
    {
        private readonly UmbracoDatabase _database;

        public MemberService(UmbracoDatabase database)
        {
            _database = database;
        }

        public IMember GetByUsername(string username)
        {
            return _database.FirstOrDefault<Member>("SELECT id, loginName AS Username, email, name, memberType FROM hostMember WHERE loginName = @0", username);
        }

        public IMember CreateMemberWithIdentity(string username, string email, string name, IMemberType memberType)
        {
            _database.Execute("INSERT INTO hostMember (loginName, email, name, memberType) VALUES (@0, @1, @2, @3)", username, email, name, memberType.Alias);
            return GetByUsername(username);
        }

        public void SavePassword(IMember member, string password)
        {
            // The password is stored as the Base64 SHA-256 of its UTF-8 bytes, whereas Umbraco 7
            // leaves the encoding to the configured membership provider, so the stored values do
            // not match those of a real site.
            _database.Execute("UPDATE hostMember SET password = @0 WHERE id = @1", Hash(password), member.Id);
        }

        public bool ValidatePassword(string username, string password)
        {
            return _database.ExecuteScalar<int>("SELECT COUNT(*) FROM hostMember WHERE loginName = @0 AND password = @1", username, Hash(password)) == 1;
        }

        public IEnumerable<string> GetAllRoles()
        {
            return _database.Fetch<string>("SELECT name FROM hostRole ORDER BY name");
        }

        public IEnumerable<string> GetAllRoles(string username)
        {
            return _database.Fetch<string>("SELECT r.role FROM hostMemberRole r JOIN hostMember m ON m.id = r.memberId WHERE m.loginName = @0 ORDER BY r.role", username);
        }

        public void AddRole(string roleName)
        {
            _database.Execute("INSERT IGNORE INTO hostRole (name) VALUES (@0)", roleName);
        }

        /// <summary>The role is made when it does not exist yet.</summary>
        public void AssignRole(string username, string roleName)
        {
            AddRole(roleName);
            _database.Execute("INSERT IGNORE INTO hostMemberRole (memberId, role) SELECT id, @1 FROM hostMember WHERE loginName = @0", username, roleName);
        }

        public IEnumerable<IMemberType> GetAll()
        {
            return _database.Fetch<MemberType>("SELECT alias FROM hostMemberType ORDER BY alias");
        }

        /// <summary>A back-office user by login, or null.</summary>
        public IUser GetUser(string login)
        {
            return _database.FirstOrDefault<User>("SELECT id, userLogin AS Username, userLanguage AS Language FROM umbracoUser WHERE userLogin = @0", login);
        }

        public bool ValidateUser(string login, string password)
        {
            return _database.ExecuteScalar<int>("SELECT COUNT(*) FROM umbracoUser WHERE userLogin = @0 AND userPassword = @1", login, Hash(password)) == 1;
        }

        public void CreateUser(string login, string password, string language)
        {
            _database.Execute("INSERT INTO umbracoUser (userLogin, userPassword, userLanguage) VALUES (@0, @1, @2)", login, Hash(password), language);
        }

        internal static string Hash(string password)
        {
            using (var sha = SHA256.Create())
            {
                return System.Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(password ?? string.Empty)));
            }
        }
    }
}
