/*
 * Shows a project-member picker as a tree grid of user groups and users, where each user row has a
 * check box and a role column. A caller sets Context, calls PopulateUsers to build the tree from
 * its groups and root users, and places the control returned by GetControl on a form. Search shows
 * or hides user rows by the flags in Context.UserViewStates. ValidateAndGetUsers reads the checked
 * rows back, writes each chosen role onto its User, and returns null after showing a message if
 * the selection breaks any rule.
 */
using C1.Win.C1FlexGrid;
using Galtetro.DTO;
using Galtetro.Model;
using Galtetro.UI.Controls;
using Galtetro.UI.Platform.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MessageBox = Galtetro.UI.Controls.MessageBox;
using Row = C1.Win.C1FlexGrid.Row;

namespace Galtetro.UI.Platform
{
    public class ProjectUsersListSelector
    {
        /// <summary>
        /// The one grid this selector owns. Its column positions must match the IDX_ constants.
        /// </summary>
        C1FlexGridEx _grid;

        /// <summary>
        /// These must follow the order in which the constructor adds the columns.
        /// </summary>
        const int IDX_NAME = 0;
        const int IDX_CHECK = 1;
        const int IDX_USERROLE = 2;

        const string CN_NAME = "UserName";
        const string CN_CHECK = "Check";
        const string CN_USERROLE = "UserRole";

        #region Constructor
        public ProjectUsersListSelector()
        {
            _grid = new C1FlexGridEx
            {
                Dock = DockStyle.Fill,
                BorderStyle = C1.Win.C1FlexGrid.Util.BaseControls.BorderStyleEnum.None,
                DrawMode = DrawModeEnum.OwnerDraw,
                AllowSorting = AllowSortingEnum.None,
            };
            _grid.OwnerDrawCell += _grid_OwnerDrawCell;
            _grid.Paint += (s1, e1) => Theme.DrawFormBorder(_grid, e1.Graphics);

            _grid.MouseClick += _grid_MouseClick;

            _grid.Font = new Font("微软雅黑", (float)9);
            _grid.ExtendLastCol = true;
            _grid.Resize += _grid_Resize;

            // The tree is drawn in the name column, so the expand and collapse toggle in the click
            // handler targets column 0.
            _grid.Tree.Column = 0;
            // Leaves only the single fixed header row, so body rows start at index 1.
            _grid.Rows.Count = 1;
            _grid.Rows.Fixed = 1;

            // Clears all columns so the three added below get indexes 0, 1 and 2.
            _grid.Cols.Count = 0;
            _grid.Cols.Fixed = 0;
            _grid.Rows.DefaultSize = 30;

            var column = _grid.Cols.Add();
            {
                column.Name = CN_NAME;
                column.Caption = "用户姓名";
                column.DataType = typeof(string);
            }

            column = _grid.Cols.Add();
            {
                column.Name = CN_CHECK;
                column.TextAlign = TextAlignEnum.CenterCenter;
                column.Width = 50;
                column.Caption = "选择";
                column.DataType = typeof(bool);
            }

            column = _grid.Cols.Add();
            {
                column.Name = CN_USERROLE;
                column.Caption = "角色";
                column.DataType = typeof(UserRole);

                // The DataMap turns stored UserRole values into display text and limits the roles
                // that can be chosen in this column. Reviewer is offered only when the current
                // edition is not AppEditionGeneral.
                var userRoleMap = new Dictionary<UserRole, string>
                {
                    {UserRole.Manager, StringConstBase.Current.Manager },
                    {UserRole.Assistant, StringConstBase.Current.Assistant }
                };
                if (!(Program.MainForm.CurrentEdition is AppEditionGeneral)) {
                    userRoleMap.Add(UserRole.Reviewer, "复核人");
                }
                column.DataMap = userRoleMap;
            }
        }

        void _grid_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                var hti = _grid.HitTest(e.Location);
                switch (hti.Type)
                {
                    case HitTestTypeEnum.Cell:
                        // A left click on a body cell in the name column toggles its node. Clicks
                        // on header rows and other columns are ignored.
                        if (hti.Column == IDX_NAME && hti.Row >= _grid.Rows.Fixed)
                        {
                            _grid.Rows[hti.Row].Node.Expanded = !_grid.Rows[hti.Row].Node.Expanded;
                        }
                        break;
                }
            }
        }
        #endregion Constructor

        #region Event handlers
        void _grid_Resize(object sender, EventArgs e)
        {
            Resize();
        }
        #endregion Event handlers

        #region Public properties
        public ProjectUsersSelectorContext Context { get; set; }
        #endregion Public properties

        /// <summary>
        /// Gives the name and role columns equal halves of the width left after the check column.
        /// For example, a 450-pixel grid with a 50-pixel check column gives (450 - 50) / 2 = 200
        /// each. Integer division drops any odd pixel.
        /// </summary>
        void Resize()
        {
            if (_grid.Cols.Contains(CN_NAME) && _grid.Cols.Contains(CN_USERROLE))
            {
                int extend = 0;
                if (_grid.Cols.Contains(CN_CHECK))
                {
                    extend += _grid.Cols[CN_CHECK].Width;
                }

                var halfWidth = (_grid.Width - extend) / 2;

                _grid.Cols[CN_NAME].Width = halfWidth;
                _grid.Cols[CN_USERROLE].Width = halfWidth;
            }
        }

        void _grid_OwnerDrawCell(object sender, OwnerDrawCellEventArgs e)
        {

        }

        #region Internal methods

        public Control GetControl()
        {
            return _grid;
        }

        /// <summary>
        /// Context must be set first. Groups are added before root-level users, so loose users
        /// appear after all group subtrees. The rows are added to whatever the grid already holds.
        /// </summary>
        public void PopulateUsers()
        {
            _grid.BeginUpdate();
            try
            {
                foreach (var userGroup in Context.UserGroups)
                {
                    AppendGroupNode(userGroup, null);
                }
                foreach (var user in Context.RootUsers)
                {
                    AppendUserNode(user, null);
                }
                Resize();
            }
            finally
            {
                // In finally, so painting resumes even if building the tree throws.
                _grid.EndUpdate();
            }
        }

        /// <summary>
        /// Only rows whose UserData is a User are changed, so group rows stay visible. Each user
        /// row takes its visibility from the second item of the UserViewStates entry whose first
        /// item has the same Id.
        /// </summary>
        public void Search()
        {
            for (int i = 0; i < _grid.BodyRowsCount; i++)
            {
                var row = _grid.BodyGetRow(i);

                var userData = row.UserData;
                var user = userData as User;
                if(user != null)
                {
                    row.Visible = Context.UserViewStates.Find(tup => tup.Item1.Id == user.Id).Item2;
                }
            }
        }

        void AppendUserNode(User user, Node parentNode)
        {
            // With no parent the row is a top-level node. Otherwise it becomes the last child of
            // the given group node.
            Row row = (parentNode == null) ? _grid.Rows.AddNode(0).Row : parentNode.AddNode(NodeTypeEnum.LastChild, string.Empty).Row;

            row.UserData = user;
            row[CN_NAME] = user.UserName;

            var headPic = Util.GetHeadPic(user, 16, true);
            _grid.SetCellImage(row.Index, CN_NAME, headPic);

            row[CN_NAME] = user.Name;

            // A user already in the project starts checked with its current role. Otherwise the
            // row starts unchecked with no role. Column 1 here is the check column.
            var existingUser = Context.Project.Users.FirstOrDefault(u => u.Id == user.Id);
            if (existingUser != null)
            {
                row[CN_USERROLE] = existingUser.Role;
                _grid.SetCellCheck(row.Index, 1, CheckEnum.Checked);
            }
            else
            {
                _grid.SetCellCheck(row.Index, 1, CheckEnum.Unchecked);
            }
        }

        /// <summary>
        /// Recursively builds a group's subtree, with subgroups first and then the group's own
        /// users. Group rows are made read-only, so only user rows take a check or a role.
        /// </summary>
        void AppendGroupNode(UserGroup userGroup, Node parentNode)
        {
            Row row = (parentNode == null) ? _grid.Rows.AddNode(0).Row : parentNode.AddNode(NodeTypeEnum.LastChild, string.Empty).Row;

            row.UserData = userGroup;
            row[CN_NAME] = userGroup.Name;

            _grid.SetCellImage(row.Index, CN_NAME, Util.StandardImage(Resources.imgUserGroup, 16));
            row.AllowEditing = false;

            foreach (var child in userGroup.Children)
            {
                AppendGroupNode(child, row.Node);
            }

            foreach (var u in userGroup.Users)
            {
                AppendUserNode(u, row.Node);
            }
        }

        public void SetTheme()
        {
            Theme.SetCurrentObject(_grid);
        }

        /// <summary>
        /// Scans every body row, including hidden ones. A checked user row with no role stops the
        /// scan and returns null. Roles are written onto User objects as rows are read, so users
        /// before a failing row keep their new role even when null is returned.
        /// </summary>
        public IEnumerable<User> ValidateAndGetUsers()
        {
            var users = new List<User>();
            for (int r = _grid.Rows.Fixed; r < _grid.Rows.Count; r++)
            {
                var row = _grid.Rows[r];
                if (_grid.GetCellCheck(r, IDX_CHECK) == CheckEnum.Checked)
                {
                    var user = row.UserData as User;
                    if (user != null)
                    {
                        var role = (UserRole?)_grid[r, CN_USERROLE];
                        if (role.HasValue)
                        {
                            user.Role = role.Value;
                        }
                        else
                        {
                            MessageBox.Show(MessageBoxIcon.None, "用户角色不能为空", MessageBoxButtons.OK, "", false);
                            return null;
                        }

                        users.Add(user);
                    }
                }
            }

            // Duplicate UserName values make the distinct count smaller than the list count. For
            // example, three users with two distinct names give 2 ≠ 3, so the method fails.
            var noDupName = users
                .Select(u => u.UserName)
                .Distinct()
                .Count() == users.Count;

            if(!noDupName)
            {
                MessageBox.Show(MessageBoxIcon.None, "用户名不允许重复", MessageBoxButtons.OK, "", false);
                return null;
            }

            // An empty selection also fails here, because Any returns false when there are no
            // users.
            var oneManager = users.Any(u => u.Role == UserRole.Manager);
            if(!oneManager)
            {
                MessageBox.Show(MessageBoxIcon.None, $"成员至少要包含一名{StringConstBase.Current.Manager}", MessageBoxButtons.OK, "", false);
                return null;
            }

            return users;
        }
        #endregion Internal methods
    }
}
