/*
 * Walks the protection dialog of MediaProtectDialogApiController through a full cycle. It opens
 * the dialog for a folder, validates input, and saves user-name and then role protection. It then
 * edits the role lists and removes protection from a file and finally from the folder. Handlers on
 * MediaAccessEvents record every protected and removed event, and the last assertion checks that
 * sequence in order. Initialize reads the excluded-role setting and the default login and error
 * pages, so these are set first. The handlers and the excluded-role setting are removed in
 * finally.
 */
using System.Collections.Generic;
using System.Linq;
using MediaProtect.Access;
using MediaProtect.Controllers;
using MediaProtect.Core.Events;
using MediaProtect.Model;
using Umbraco.Core;
using Xunit;

namespace MediaProtect.Tests
{
    [Collection("Host")]
    public class DialogTests
    {
        [Fact]
        public void DialogProtectsByUserNameAndByRolesAndRemovesProtection()
        {
            var folder = HostFixture.CreateMedia("Dialog folder");
            var login = HostFixture.CreatePage("Dialog login");
            var noAccess = HostFixture.CreatePage("Dialog no access");
            var members = ApplicationContext.Current.Services.MemberService;
            members.AddRole("DialogGold");
            members.AddRole("DialogSilver");
            members.AddRole("DialogExcluded");
            // The excludeRoles value is an XML fragment; a role named there is kept out of the
            // dialog's role lists.
            HostFixture.SetSetting("/mediaProtect/settings/excludeRoles", "<role name=\"DialogExcluded\" />");
            HostFixture.SetSetting("/mediaProtect/defaults/loginNode", login.Id.ToString());
            HostFixture.SetSetting("/mediaProtect/defaults/errorNode", noAccess.Id.ToString());
            var controller = new MediaProtectDialogApiController();
            var events = new List<string>();
            // Each handler records the kind of event with the media id and path, so the order and
            // number of events can be compared at the end.
            MediaAccessEvents.MediaItemProtectedEventHandler protectedHandler = (s, e) => events.Add("protected " + e.MediaId + " " + e.Path);
            MediaAccessEvents.MediaItemProtectionRemovedEventHandler removedHandler = (s, e) => events.Add("removed " + e.MediaId + " " + e.Path);
            MediaAccessEvents.MediaItemProtected += protectedHandler;
            MediaAccessEvents.MediaItemProtectionRemoved += removedHandler;
            try
            {
                // For an unprotected folder the model starts with no selected roles, the
                // configured default pages, and Persisted false, and DialogExcluded is left out of
                // the offered roles.
                var model = controller.Initialize(folder.Id);
                Assert.Contains("DialogGold", model.RoleInfo.NotselectedRoles);
                Assert.DoesNotContain("DialogExcluded", model.RoleInfo.NotselectedRoles);
                Assert.Empty(model.RoleInfo.SelectedRoles);
                Assert.Equal(login.Id, model.LoginNodeId);
                Assert.Equal(noAccess.Id, model.NoRightsNodeId);
                Assert.False(model.Persisted);
                Assert.True(model.LicenseError);
                Assert.False(model.TrialMode);
                Assert.NotEmpty(model.LicenseErrorMessage);

                // An empty user-name model fails all four checks in this order; a role model with
                // both pages set fails only on the missing roles.
                Assert.Equal(new[] { "Username is not provided", "Password is not provided", "Login required", "No rights configured" },
                    controller.Validate(new DialogModel { DialogState = DialogState.UserNameProtection }).ErrorMessages);
                Assert.Equal(new[] { "No roles provided" },
                    controller.Validate(new DialogModel { DialogState = DialogState.RoleProtection, LoginNodeId = login.Id, NoRightsNodeId = noAccess.Id }).ErrorMessages);

                var userModel = new DialogModel { NodeId = folder.Id, NodePath = folder.Path, DialogState = DialogState.UserNameProtection, UserName = "dialog-anna", Password = "secret", LoginNodeId = login.Id, NoRightsNodeId = noAccess.Id };
                Assert.True(controller.Validate(userModel).IsValid);
                // Saving the same user-name model twice creates the member with the given password
                // and still yields one allowed member; each save raises a protected event.
                var status = controller.Save(userModel);
                controller.Save(userModel);
                Assert.Equal("Save success", status.Header);
                Assert.Equal("All media settings have been configured.", status.Description);
                Assert.True(members.ValidatePassword("dialog-anna", "secret"));
                Assert.Equal(new[] { "dialog-anna" }, MediaAccess.AllowedMembers(folder.Id, folder.Path));
                // Reopening the dialog finds the stored rule, reports it as persisted and names
                // the chosen pages.
                model = controller.Initialize(folder.Id);
                Assert.Equal(DialogState.UserNameProtection, model.DialogState);
                Assert.True(model.Persisted);
                Assert.Equal("Dialog login", model.LoginNodeName);
                Assert.Equal("Dialog no access", model.NoRightsNodeName);

                var roleModel = new DialogModel { NodeId = folder.Id, NodePath = folder.Path, DialogState = DialogState.RoleProtection, LoginNodeId = login.Id, NoRightsNodeId = noAccess.Id };
                roleModel.RoleInfo.SelectedRoles.Add("DialogGold");
                // Saving role protection on the same folder switches the dialog state to roles,
                // with DialogGold selected and the other roles still offered.
                controller.Save(roleModel);
                model = controller.Initialize(folder.Id);
                Assert.Equal(DialogState.RoleProtection, model.DialogState);
                Assert.Equal(new[] { "DialogGold" }, model.RoleInfo.SelectedRoles);
                Assert.Contains("DialogSilver", model.RoleInfo.NotselectedRoles);

                // AddRoles moves DialogSilver into the selection and drops NoSuchRole, which was
                // never added as a role; RemoveRoles then moves DialogGold back. Neither call
                // raises an event, as the list at the end shows.
                var roles = controller.AddRoles(new UpdateRoleRequestModel { RolesToUpdate = new List<string> { "DialogSilver", "NoSuchRole" }, Current = model.RoleInfo });
                Assert.Equal(new[] { "DialogGold", "DialogSilver" }, roles.SelectedRoles);
                Assert.DoesNotContain("DialogSilver", roles.NotselectedRoles);
                roles = controller.RemoveRoles(new UpdateRoleRequestModel { RolesToUpdate = new List<string> { "DialogGold" }, Current = roles });
                Assert.Equal(new[] { "DialogSilver" }, roles.SelectedRoles);
                Assert.Contains("DialogGold", roles.NotselectedRoles);

                var file = HostFixture.CreateMedia("Dialog file", folder.Id, "/media/9301/d.pdf");
                var fileModel = new DialogModel { NodeId = file.Id, NodePath = file.Path, DialogState = DialogState.RoleProtection, LoginNodeId = login.Id, NoRightsNodeId = noAccess.Id };
                fileModel.RoleInfo.SelectedRoles.Add("DialogGold");
                // The file gets its own role rule and loses it again, raising one event of each
                // kind for the file.
                controller.Save(fileModel);
                controller.RemoveProtection(fileModel);
                // After the file's own rule is removed, the file is still found by its path and an
                // anonymous visitor is still refused, because the folder's role rule above it
                // stays in force.
                Assert.Equal(file.Id, Helpers.Convert.FilenameToNodeId("/media/9301/d.pdf"));
                HostFixture.SignIn(null);
                Assert.False(Helpers.ValidationHelper.Validate("/media/9301/d.pdf").HasAccess);

                // A model holding only the node id and path is enough to remove the folder's
                // protection.
                status = controller.RemoveProtection(new DialogModel { NodeId = folder.Id, NodePath = folder.Path });
                Assert.Equal("Remove success", status.Header);
                Assert.False(MediaAccess.IsProtected(folder.Id));
                // The expected order is two user-name saves and one role save on the folder, then
                // the file being protected and unprotected, then the folder's removal.
                Assert.Equal(new[] { "protected " + folder.Id + " " + folder.Path, "protected " + folder.Id + " " + folder.Path, "protected " + folder.Id + " " + folder.Path, "protected " + file.Id + " " + file.Path, "removed " + file.Id + " " + file.Path, "removed " + folder.Id + " " + folder.Path }, events);
            }
            finally
            {
                MediaAccessEvents.MediaItemProtected -= protectedHandler;
                MediaAccessEvents.MediaItemProtectionRemoved -= removedHandler;
                HostFixture.SetSetting("/mediaProtect/settings/excludeRoles", string.Empty);
            }
        }
    }
}
