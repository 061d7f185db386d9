/*
 * Serves the test site through a real web host on a loopback port and sends it plain HTTP
 * requests, so protection is checked end to end through the installed module. The test lays the
 * site's bin and media files out on disk, puts a rule on a folder, switches on logging and the
 * Membership provider, then compares status codes, redirect targets and log rows. The finally
 * block puts the changed settings back because the host and config file are shared across the
 * collection.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using MediaProtect.Access;
using MediaProtect.Providers.AuthenticationProvider;
using Umbraco.Core;
using Xunit;
using Logging = MediaProtect.DAL.Logging;

namespace MediaProtect.Tests
{
    /// <summary>Media requests over HTTP, through the web host and ASP.NET's pipeline with the installed module.</summary>
    [Collection("Host")]
    public class HostedSiteTests
    {
        [Fact]
        public void MediaRequestsAreGuardedByTheNearestRuleAndLogged()
        {
            var siteBin = Path.Combine(HostFixture.SiteFolder, "bin");
            Directory.CreateDirectory(siteBin);
            foreach (var file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory).Where(f => f.EndsWith(".dll") || f.EndsWith(".exe")))
            {
                var name = Path.GetFileName(file);
                // Test runner and test assemblies are left out; everything else the build produced
                // goes into the site's bin so the hosted site can load the plug-in and its
                // dependencies.
                if (!new[] { "xunit", "Microsoft.TestPlatform", "Microsoft.VisualStudio", "testhost", "MediaProtect.Tests" }.Any(name.StartsWith))
                {
                    File.Copy(file, Path.Combine(siteBin, name), true);
                }
            }
            // Each file's content is its own relative path, so a response body shows which file
            // was served.
            foreach (var file in new[] { "9901/inherit.txt", "9902/open.txt" })
            {
                Directory.CreateDirectory(Path.Combine(HostFixture.SiteFolder, "media", file.Split('/')[0]));
                File.WriteAllText(Path.Combine(HostFixture.SiteFolder, "media", file), file);
            }
            var folder = HostFixture.CreateMedia("Hosted folder");
            var sub = HostFixture.CreateMedia("Hosted sub", folder.Id);
            var protectedFile = HostFixture.CreateMedia("Hosted inherit", sub.Id, "/media/9901/inherit.txt");
            HostFixture.CreateMedia("Hosted open", file: "/media/9902/open.txt");
            // The rule sits on the top folder while the protected file is two levels down, so
            // access to it depends on the rule reaching it through the sub folder.
            MediaAccess.ProtectMedia(false, folder.Id, HostFixture.CreatePage("Hosted login").Id, HostFixture.CreatePage("Hosted no access").Id);
            MediaAccess.AddMembershipRoleToMedia(folder.Id, "HostedGold");
            var members = ApplicationContext.Current.Services.MemberService;
            foreach (var name in new[] { "hosted-gold", "hosted-silver" })
            {
                members.SavePassword(members.CreateMemberWithIdentity(name, name, name, ApplicationContext.Current.Services.MemberTypeService.GetAll().First()), "secret");
            }
            members.AssignRole("hosted-gold", "HostedGold");
            Logging.DeleteALL();
            HostFixture.SetSetting("/mediaProtect/settings/log", "True");
            HostFixture.SetSetting("/mediaProtect/authenticationProvider/@name", typeof(MembershipAuthenticationProvider).FullName);
            // Binding to port 0 lets the OS pick a free port; the listener stops straight away so
            // the web host can take that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            try
            {
                using (var server = new WebHost.Server(HostFixture.SiteFolder, port))
                using (var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { BaseAddress = new Uri(server.Address) })
                {
                    server.Start();
                    HttpResponseMessage Get(string url, string member)
                    {
                        var request = new HttpRequestMessage(HttpMethod.Get, url);
                        if (member != null)
                        {
                            // Basic credentials pair the member name with the password saved for
                            // both members above.
                            request.Headers.Authorization = new AuthenticationHeaderValue("Basic", System.Convert.ToBase64String(Encoding.UTF8.GetBytes(member + ":secret")));
                        }
                        return client.SendAsync(request).Result;
                    }

                    var open = Get("media/9902/open.txt", null);
                    Assert.Equal(HttpStatusCode.OK, open.StatusCode);
                    Assert.Equal("9902/open.txt", open.Content.ReadAsStringAsync().Result);
                    var visitor = Get("media/9901/inherit.txt", null);
                    Assert.Equal(HttpStatusCode.Found, visitor.StatusCode);
                    // An anonymous visitor goes to the login page with the requested path
                    // url-encoded as ReturnUrl; a signed-in member without the role goes to the
                    // no-access page with no ReturnUrl.
                    Assert.Equal("/hosted-login/?ReturnUrl=%2fmedia%2f9901%2finherit.txt", visitor.Headers.Location.OriginalString);
                    var silver = Get("media/9901/inherit.txt", "hosted-silver");
                    Assert.Equal(HttpStatusCode.Found, silver.StatusCode);
                    Assert.Equal("/hosted-no-access/", silver.Headers.Location.OriginalString);
                    var gold = Get("media/9901/inherit.txt", "hosted-gold");
                    Assert.Equal(HttpStatusCode.OK, gold.StatusCode);
                    Assert.Equal("9901/inherit.txt", gold.Content.ReadAsStringAsync().Result);
                }
                // Exactly one row is expected, the gold member's served request with the file's
                // media id and the member's name; the open file and the two redirected requests
                // add none.
                var row = Logging.GetAll(null).Single();
                Assert.Equal(new object[] { protectedFile.Id, "/media/9901/inherit.txt", true, "hosted-gold" }, new object[] { row.MediaId, row.Path, row.Protected, row.UserName });
            }
            finally
            {
                HostFixture.SetSetting("/mediaProtect/settings/log", "False");
                HostFixture.SetSetting("/mediaProtect/authenticationProvider/@name", typeof(UmbracoAuthenticationProvider).FullName);
                Logging.DeleteALL();
            }
        }
    }
}
