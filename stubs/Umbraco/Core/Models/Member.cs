// Stand-in for Umbraco 7's member, member type, public access, published content and back-office user models.
using System.Collections.Generic;

namespace Umbraco.Core.Models
{
    public interface IMember
    {
        int Id { get; }
        string Username { get; }
        string Email { get; }
        string Name { get; }
    }

    public interface IMemberType
    {
        string Alias { get; }
    }

    /// <summary>A row of hostMember.</summary>
    public class Member : IMember
    {
        public int Id { get; set; }
        public string Username { get; set; }
        public string Email { get; set; }
        public string Name { get; set; }
        public string MemberType { get; set; }
    }

    public class MemberType : IMemberType
    {
        public string Alias { get; set; }
    }

    /// <summary>The public access of a content node: its pages and the rules that let members in.</summary>
    public class PublicAccessEntry
    {
        public int ProtectedNodeId { get; set; }
        public int LoginNodeId { get; set; }
        public int NoAccessNodeId { get; set; }
        public IEnumerable<PublicAccessRule> Rules { get; set; }
    }

    /// <summary>RuleType is "RoleName" or "MemberUsername".</summary>
    public class PublicAccessRule
    {
        public string RuleType { get; set; }
        public string RuleValue { get; set; }
    }

    public interface IPublishedContent
    {
        int Id { get; }
        string Path { get; }
    }
}

namespace Umbraco.Core.Models.Membership
{
    /// <summary>A back-office user (a row of umbracoUser).</summary>
    public interface IUser
    {
        int Id { get; }
        string Username { get; }
        string Language { get; }
    }

    public class User : IUser
    {
        public int Id { get; set; }
        public string Username { get; set; }
        public string Language { get; set; }
    }
}
