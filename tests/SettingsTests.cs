/*
 * Checks how settings from mediaprotect.config are read: values are cached as strings keyed by
 * their XPath, a change to the file on disk is picked up within a time limit, and each setting
 * checked has a default when the file is missing. It also checks the default Umbraco member source
 * against the member service, including excluded roles, and that naming a provider that doesn't
 * exist fails once the repository is used.
 */
using System;
using System.IO;
using System.Threading;
using MediaProtect.Configuration;
using MediaProtect.Core.Providers.Authentication;
using MediaProtect.Helpers;
using MediaProtect.Providers.AuthenticationProvider;
using MediaProtect.Repository.Authentication;
using Umbraco.Core;
using Xunit;

namespace MediaProtect.Tests
{
    [Collection("Host")]
    public class SettingsTests
    {
        [Fact]
        public void SettingsAreReadCachedReReadAfterTheFileChangesAndDefaultWhenAbsent()
        {
            Assert.Equal("/media", Config.MediaFolder);
            Assert.False(Config.EnableLogging);
            // The cache key is the setting's XPath and the value is the raw element text.
            Assert.Equal("False", CachingHelper.GetFromCache<string>("/mediaProtect/settings/log"));

            // The file is edited on disk without clearing the cache, and the loop waits up to 20
            // seconds for the new value, so the change must be noticed by the settings code
            // itself.
            File.WriteAllText(HostFixture.ConfigFile, File.ReadAllText(HostFixture.ConfigFile).Replace("csvStringIndicator=\"&quot;\">False</log>", "csvStringIndicator=\"&quot;\">True</log>"));
            var until = DateTime.Now.AddSeconds(20);
            while (!Config.EnableLogging && DateTime.Now < until)
            {
                Thread.Sleep(100);
            }
            Assert.True(Config.EnableLogging);
            HostFixture.SetSetting("/mediaProtect/settings/log", "False");

            var moved = HostFixture.ConfigFile + ".moved";
            File.Move(HostFixture.ConfigFile, moved);
            try
            {
                // With the file moved away and the cache cleared, each setting below falls back to
                // its default.
                CachingHelper.ClearCache(true);
                Assert.Equal("/media", Config.MediaFolder);
                Assert.False(Config.EnableLogging);
                Assert.False(Config.AllowAccessForUmbracoUsers);
                Assert.Equal(",", Config.CsvDelimiter);
                Assert.Equal("\"", Config.CsvStringIndicator);
                Assert.Equal(0, Config.DefaultLoginNode);
                Assert.Empty(Config.ExcludeRoles);
                Assert.Equal(typeof(UmbracoAuthenticationProvider).FullName, Config.ConfiguredAuthenticationProvider);
                Assert.False(Config.DisableMediaprotectReturnUrl);
                // A default is cached in the same string form as a value read from the file.
                Assert.Equal("False", CachingHelper.GetFromCache<string>("/mediaProtect/various/disableMediaprotectReturnUrl"));
            }
            finally
            {
                File.Move(moved, HostFixture.ConfigFile);
                CachingHelper.ClearCache(true);
            }
        }

        [Fact]
        public void MemberSourceFindsCreatesAndListsMembersAndRolesAndAnUnknownOneFails()
        {
            var members = ApplicationContext.Current.Services.MemberService;
            members.AddRole("SourcesExcluded");
            // The excludeRoles element's content becomes one role entry, and the finally block
            // empties it again.
            HostFixture.SetSetting("/mediaProtect/settings/excludeRoles", "<role name=\"SourcesExcluded\" />");
            try
            {
                // The Membership source needs ASP.NET's configuration: it is tested on the hosted site.
                var provider = new UmbracoAuthenticationProvider();
                // Member names are prefixed with the provider's Alias, which the repository call
                // below shows to be UmbracoAuthenticationProvider.
                var name = provider.Alias + "-bob";
                Assert.Equal(name, provider.CreateUser(name, "secret", "bob@example.com").UserName);
                members.AssignRole(name, "SourcesGold");
                Assert.Equal(new[] { "SourcesGold" }, provider.GetUser(name).Roles);
                Assert.Null(provider.GetUser("sources-nobody"));
                Assert.Contains("SourcesGold", provider.GetAllRoles());
                // GetAllRoles leaves out roles listed under excludeRoles.
                Assert.DoesNotContain("SourcesExcluded", provider.GetAllRoles());
                HostFixture.SignIn(name);
                Assert.Equal(name, provider.GetUser().UserName);
                HostFixture.SignIn(null);
                Assert.False(provider.IsLoggedIn);

                Assert.Equal("UmbracoAuthenticationProvider-bob", new AuthenticationRepository().GetUser("UmbracoAuthenticationProvider-bob").UserName);
                HostFixture.SetSetting("/mediaProtect/authenticationProvider/@name", "MediaProtect.NoSuchProvider");
                // Setting an unknown provider name does not throw by itself; the repository throws
                // AuthenticationProviderException when it is used.
                Assert.Throws<AuthenticationProviderException>(() => new AuthenticationRepository().GetAllRoles());
            }
            finally
            {
                HostFixture.SetSetting("/mediaProtect/authenticationProvider/@name", typeof(UmbracoAuthenticationProvider).FullName);
                HostFixture.SetSetting("/mediaProtect/settings/excludeRoles", string.Empty);
            }
        }
    }
}
