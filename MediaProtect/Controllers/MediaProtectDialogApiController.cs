/*
 * Backoffice API behind the MediaProtect protection dialog. Initialize builds a DialogModel from
 * the node's current protection and role state. Validate reports missing fields for the chosen
 * DialogState, and Save then applies either user-name or role protection, reindexes the node and
 * raises a protected event. AddRoles and RemoveRoles move names between the selected and
 * not-selected lists, and each then rebuilds the not-selected list from all known roles.
 */
using System.Collections.Generic;
using System.Linq;
using MediaProtect.Access;
using MediaProtect.Configuration;
using MediaProtect.Core;
using MediaProtect.Core.Events;
using MediaProtect.Core.Helpers;
using MediaProtect.DAL.Helpers;
using MediaProtect.Model;
using MediaProtect.Repository.Authentication;
using MediaProtect.Resources.Helpers;
using Umbraco.Web.Mvc;
using Umbraco.Web.WebApi;

namespace MediaProtect.Controllers
{
    /// <summary>
    /// PluginController places the routes under the MediaProtect area;
    /// UmbracoAuthorizedApiController requires an authenticated backoffice user.
    /// </summary>
    [PluginController("MediaProtect")]
    public class MediaProtectDialogApiController : UmbracoAuthorizedApiController
    {
        [System.Web.Http.HttpGet]
        public DialogModel Initialize(int nodeId)
        {
            return InitializeDialogModel(nodeId);
        }

        [System.Web.Http.HttpPost]
        public ValidationResult Validate(DialogModel model)
        {
            // Collects every error rather than stopping at the first; an empty ErrorMessages list
            // means the model is valid.
            var result = new ValidationResult();

            if (model.DialogState == DialogState.UserNameProtection)
            {
                if (string.IsNullOrWhiteSpace(model.UserName))
                {
                    result.ErrorMessages.Add(ResourceHelper.Current.GetStringResource("DialogErrorUserNameRequired"));
                }
                if (string.IsNullOrWhiteSpace(model.Password))
                {
                    result.ErrorMessages.Add(ResourceHelper.Current.GetStringResource("DialogErrorPasswordRequired"));
                }
            }
            if (model.DialogState == DialogState.RoleProtection)
            {
                if (!model.RoleInfo.SelectedRoles.AnyAndNotNull())
                {
                    result.ErrorMessages.Add(ResourceHelper.Current.GetStringResource("DailogErrorRolesRequired"));
                }
            }

            // These page checks apply in every state; for example, RoleProtection with no roles
            // and LoginNodeId 0 yields two messages.
            if (model.LoginNodeId < 1)
            {
                result.ErrorMessages.Add(ResourceHelper.Current.GetStringResource("DailogErrorLoginRequired"));
            }
            if (model.NoRightsNodeId < 1)
            {
                result.ErrorMessages.Add(ResourceHelper.Current.GetStringResource("DailogErrorNoRightsRequired"));
            }


            return result;
        }

        [System.Web.Http.HttpPost]
        public StatusMessage Save(DialogModel model)
        {
            // Save does not call Validate itself, so the client is expected to validate first.
            if (model.DialogState == DialogState.UserNameProtection)
            {
                // An existing user is reused as is and the submitted password is ignored; only a
                // new user is created with it, with the user name passed again as the third
                // argument.
                var user = SingleTon<AuthenticationRepository>.Instance.GetUser(model.UserName) ?? SingleTon<AuthenticationRepository>.Instance.CreateUser(model.UserName, model.Password, model.UserName);

                // The first argument is true here and false in the role branch, matching the
                // protection kind.
                MediaAccess.ProtectMedia(true, model.NodeId, model.LoginNodeId, model.NoRightsNodeId);
                MediaAccess.AddMembershipUserToMedia(model.NodeId, user.UserName);
            }
            else
            {
                MediaAccess.ProtectMedia(false, model.NodeId, model.LoginNodeId, model.NoRightsNodeId);

                // Removing every known role and then adding the selection makes the stored set
                // equal the selection: stored {A, B} with selected {B, C} becomes {B, C}.
                foreach (var role in SingleTon<AuthenticationRepository>.Instance.GetAllRoles())
                {
                    MediaAccess.RemoveMembershipRoleFromMedia(model.NodeId, role);
                }

                foreach (var role in model.RoleInfo.SelectedRoles)
                {
                    MediaAccess.AddMembershipRoleToMedia(model.NodeId, role);
                }
            }

            // The node is reindexed before the protected event is raised.
            IndexHelper.IndexNode(model.NodeId);
            new MediaAccessEvents().RaiseMediaItemProtected(model.NodeId, model.NodePath);

            return new StatusMessage
            {
                Header = ResourceHelper.Current.GetStringResource("DialogSavedHeader"),
                Description = string.Format(ResourceHelper.Current.GetStringResource("DialogSaved"), NodeHelper.GetNode(model.NodeId).Name)
            };
        }

        [System.Web.Http.HttpPost]
        public StatusMessage RemoveProtection(DialogModel model)
        {
            // Protection is removed before the index entry is updated, and the event fires last.
            MediaAccess.RemoveProtection(model.NodeId);
            IndexHelper.IndexNode(model.NodeId);
            new MediaAccessEvents().RaiseMediaItemRemovedProtection(model.NodeId, model.NodePath);

            return new StatusMessage
            {

                Header = ResourceHelper.Current.GetStringResource("DialogRemovedHeader"),
                Description = string.Format(ResourceHelper.Current.GetStringResource("DialogRemoved"), NodeHelper.GetNode(model.NodeId).Name)
            };
        }

        [System.Web.Http.HttpPost]
        public RoleSelectModel AddRoles(UpdateRoleRequestModel model)
        {
            // Only names currently in NotselectedRoles are added, so unknown names are ignored.
            foreach (var roleName in model.RolesToUpdate.Where(x => model.Current.NotselectedRoles.Contains(x)))
            {
                model.Current.SelectedRoles.Add(roleName);
            }
            // Rebuilds NotselectedRoles so that a role appears in only one list.
            InitializeRoleModel(model);
            return model.Current;
        }

        [System.Web.Http.HttpPost]
        public RoleSelectModel RemoveRoles(UpdateRoleRequestModel model)
        {
            // Only names currently selected are removed; InitializeRoleModel then lists them as
            // not selected again.
            foreach (var roleName in model.RolesToUpdate.Where(x => model.Current.SelectedRoles.Contains(x)))
            {
                model.Current.SelectedRoles.Remove(roleName);
            }
            InitializeRoleModel(model);
            return model.Current;
        }

        private static DialogModel InitializeDialogModel(int nodeId)
        {
            var node = NodeHelper.GetNode(nodeId);
            // License state is copied onto the model so the dialog can show trial or error
            // messages.
            var model = new DialogModel
            {
                NodeId = nodeId,
                NodePath = node.Path,
                TrialMode = ProductLicense.Instance.IsTrial(),
                LicenseError = !ProductLicense.Instance.IsValid(),
                LicenseErrorMessage = ProductLicense.Instance.GetInvalidLicenseMessage()
            };

            foreach (var roleName in SingleTon<AuthenticationRepository>.Instance.GetAllRoles())
            {
                // Each known role is sorted into the selected or not-selected list by whether it
                // already protects this node.
                if (MediaAccess.IsProtectedBySimpleProtectionInternal(nodeId, roleName))
                {
                    model.RoleInfo.SelectedRoles.Add(roleName);
                }
                else
                {
                    model.RoleInfo.NotselectedRoles.Add(roleName);
                }
            }
            if (MediaAccess.IsProtectedBySimpleProtectionInternal(nodeId))
            {
                // Existing protection picks the dialog state: IsProtectedBySimpleProtection true
                // means user-name protection, otherwise role protection.
                model.DialogState = MediaAccess.IsProtectedBySimpleProtection(nodeId) ? DialogState.UserNameProtection : DialogState.RoleProtection;
                InitializeLoginSelectModel(nodeId, model);
                InitializeErrorSelectModel(nodeId, model);
            }
            else
            {
                // Unprotected nodes start with the configured defaults, which are 0 when the
                // config does not set them.
                model.LoginNodeId = Config.DefaultLoginNode;
                model.NoRightsNodeId = Config.DefaultErrorNode;
            }

            // Persisted is set with IsProtected, a different call from IsProtectedBySimpleProtectionInternal above.
            model.Persisted = MediaAccess.IsProtected(nodeId);

            return model;
        }

        /// <summary>
        /// The not-selected list follows GetAllRoles order and excludes every selected name;
        /// SelectedRoles itself is left unchanged.
        /// </summary>
        private static void InitializeRoleModel(UpdateRoleRequestModel model)
        {
            model.Current.NotselectedRoles.Clear();
            foreach (var roleName in SingleTon<AuthenticationRepository>.Instance.GetAllRoles().Where(x => model.Current.SelectedRoles.Contains(x) == false))
            {
                model.Current.NotselectedRoles.Add(roleName);
            }
        }

        private static void InitializeLoginSelectModel(int mediaItemId, DialogModel model)
        {
            // Any failure is swallowed, so the login fields keep whatever values the model already
            // held.
            try
            {
                var node = NodeHelper.GetNode(MediaAccess.GetSimpleProtectNodeIdInternal(mediaItemId));
                model.LoginNodeId = node.Id;
                model.LoginNodeName = node.Name;
            }
            catch
            {
                //Ignore
            }
        }

        private static void InitializeErrorSelectModel(int mediaItemId, DialogModel model)
        {
            try
            {
                // The no-rights page comes from GetLegacyMediaProtectNodeIdInternal; failures are
                // swallowed the same way.
                var node = NodeHelper.GetNode(MediaAccess.GetLegacyMediaProtectNodeIdInternal(mediaItemId));
                model.NoRightsNodeId = node.Id;
                model.NoRightsNodeName = node.Name;
            }
            catch
            {
                //Ignore
            }
        }
    }

}
