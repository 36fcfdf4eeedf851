/*
 * Builds a selector context by hand. It holds a group with two users, one root user, and a project
 * whose only member is the first user, as manager. After PopulateUsers, ValidateAndGetUsers
 * returns the ticked users and sets each one's Role. The test then ticks the second user in the
 * grid, picks a role in the UserRole column, and expects both users back with their roles.
 */
using System.Linq;
using C1.Win.C1FlexGrid;
using Galtetro.DTO;
using Galtetro.Model;
using Galtetro.UI.Controls;
using Galtetro.UI.Platform;
using Xunit;

namespace Galtetro.Tests
{
    public class ProjectUsersListSelectorTests
    {
        [Fact]
        public void MembersAreTickedWithTheirRolesAndATickedUserJoinsWithTheRoleChosen()
        {
            // Reuses a main window left by an earlier test, or makes one.
            Program.MainForm = Program.MainForm ?? new MainForm();
            var manager = new User { Id = new Id64(11), UserName = "wang", Name = "王" };
            var helper = new User { Id = new Id64(12), UserName = "li", Name = "李" };
            var context = new ProjectUsersSelectorContext();
            var group = new UserGroup { Name = "审计一部" };
            group.Users.Add(manager);
            group.Users.Add(helper);
            context.UserGroups.Add(group);
            context.RootUsers.Add(new User { Id = new Id64(13), UserName = "zhao", Name = "赵" });
            // The member is a separate User object sharing only the Id. The check below shows it
            // is matched to the group's user by Id, and that user is the object returned.
            context.Project.Users.Add(new User { Id = manager.Id, Role = UserRole.Manager });
            var selector = new ProjectUsersListSelector { Context = context };
            selector.PopulateUsers();

            // At first only the project member is ticked; 李 and the root user 赵 are not.
            Assert.Equal(new[] { manager }, selector.ValidateAndGetUsers());
            Assert.Equal(UserRole.Manager, manager.Role);

            var grid = (C1FlexGridEx)selector.GetControl();
            // Each row keeps its User in UserData, which is how the helper's row is found.
            int row = Enumerable.Range(0, grid.Rows.Count).Single(r => grid.Rows[r].UserData == helper);
            // Column 1 holds the tick box; the role is chosen in the UserRole column of the same
            // row.
            grid.SetCellCheck(row, 1, CheckEnum.Checked);
            grid[row, "UserRole"] = UserRole.Assistant;

            Assert.Equal(new[] { manager, helper }, selector.ValidateAndGetUsers());
            Assert.Equal(UserRole.Assistant, helper.Role);
        }
    }
}
