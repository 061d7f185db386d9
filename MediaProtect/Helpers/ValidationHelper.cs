using System.Web;
using MediaProtect.Access;
using MediaProtect.Configuration;
using MediaProtect.Core;
using MediaProtect.Core.Helpers;
using MediaProtect.HttpModules;
using MediaProtect.Repository.Authentication;

namespace MediaProtect.Helpers
{
    /// <summary>
    /// Decides whether the current visitor may open a media file
    /// </summary>
    public static class ValidationHelper
    {
        /// <summary>
        /// Validates a request for a media file against the nearest rule. A visitor who is not
        /// signed in is sent to the rule's login page, with the path as ReturnUrl unless that is
        /// disabled; a member without rights is sent to the rule's no-access page.
        /// </summary>
        /// <param name="path">The requested path, e.g. "/media/1051/photo.jpg"</param>
        public static ValidationResult Validate(string path)
        {
            var nodeId = Convert.FilenameToNodeId(path);
            var result = new ValidationResult { HasAccess = true, IsProtected = MediaAccess.IsProtected(nodeId) };
            if (!result.IsProtected)
            {
                return result;
            }
            if (Config.AllowAccessForUmbracoUsers && ContextHelper.EnsuredContext().Security.CurrentUser != null)
            {
                return result;
            }
            var member = SingleTon<AuthenticationRepository>.Instance.GetUser();
            if (MediaAccess.HasAccess(nodeId, member))
            {
                return result;
            }
            result.HasAccess = false;
            if (member == null)
            {
                result.RedirectPage = MediaAccess.GetUrlForSimpleProtectInternal(nodeId);
                if (!Config.DisableReturnUrl && !Config.DisableMediaprotectReturnUrl)
                {
                    result.RedirectPage += "?ReturnUrl=" + HttpUtility.UrlEncode(path);
                }
            }
            else
            {
                result.RedirectPage = MediaAccess.GetUrlForLegacyMediaProtectInternal(nodeId);
            }
            return result;
        }
    }
}
