/*
 * Lets the user edit the shared list of users, by name and email, in a grid bound directly to the
 * settings list, so grid edits change that list. Each finished row stays in edit until both cells
 * pass validation. The remove button is enabled only while the list has entries, and closing the
 * form deduplicates and prunes the list.
 */
using DnGroupShareExportTool;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DnBoxExportTarget.BoxUI
{
    public partial class UsersForm : Form
    {
        public UsersForm()
        {
            this.InitializeComponent();
            UsersGridView.AutoGenerateColumns = false;
            UsersGridView.Columns["UserName"].DataPropertyName = "Name";
            UsersGridView.Columns["EmailColumn"].DataPropertyName = "Email";
            UsersGridView.DataSource = AddInComponent.BoxAddinSettings.Users;
        }

        /// <summary>
        /// Removing the last user disables the remove button, and RowsAdded re-enables it once the
        /// list is non-empty.
        /// </summary>
        private void UsersGridView_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            if (AddInComponent.BoxAddinSettings.Users.Count == 0)
            {
                removeButton.Enabled = false;
            }
        }

        private void UsersGridView_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            if (AddInComponent.BoxAddinSettings.Users.Count > 0)
            {
                removeButton.Enabled = true;
            }
        }

        /// <summary>
        /// Like the setup form's cleanup: duplicates go first, then entries with an empty name or
        /// email, or with the logged-in account's own email.
        /// </summary>
        private void UsersForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            List<User> removableUsers = new List<User>();
            SortableBindingList<User> usersWithoutDuplicates = new SortableBindingList<User>(AddInComponent.BoxAddinSettings.Users.Distinct().ToList<User>());
            AddInComponent.BoxAddinSettings.Users = usersWithoutDuplicates;
            foreach (User user in AddInComponent.BoxAddinSettings.Users)
            {
                if (string.IsNullOrEmpty(user.Name) || string.IsNullOrEmpty(user.Email) || emailIsCurrentUsersEmail(user.Email))
                    removableUsers.Add(user);
            }
            foreach (User user in removableUsers)
            {
                AddInComponent.BoxAddinSettings.Users.Remove(user);
            }
        }

        private void UsersGridView_RowValidating(object sender, DataGridViewCellCancelEventArgs e)
        {
            if (e.RowIndex == UsersGridView.RowCount - 1) //skip last row, cannot be validated
            {
                return;
            }
            DataGridViewRow row = UsersGridView.Rows[e.RowIndex];
            DataGridViewCell userNameCell = row.Cells[UsersGridView.Columns["UserName"].Index];
            DataGridViewCell emailAddressCell = row.Cells[UsersGridView.Columns["EmailColumn"].Index];
            // Setting Cancel keeps focus on the row. The || short-circuits, so when the name is
            // invalid the email check and its error text are skipped.
            e.Cancel = !IsUserNameValid(userNameCell) || !isEmailValid(emailAddressCell);
        }

        /// <summary>
        /// Checks run in the order empty, duplicate, logged-in account's email. The first failure
        /// sets its message as the cell's error text, and success clears it.
        /// </summary>
        private bool isEmailValid(DataGridViewCell emailAddressCell)
        {
            string emailAddress = emailAddressCell.FormattedValue.ToString();
            if (string.IsNullOrEmpty(emailAddress))
            {
                emailAddressCell.ErrorText = BoxResources.EmptyUserOrEmailError;
                return false;
            }
            if (emailExists(emailAddress))
            {
                emailAddressCell.ErrorText = BoxResources.DuplicateEmailError;
                return false;
            }
            if (emailIsCurrentUsersEmail(emailAddress))
            {
                emailAddressCell.ErrorText = BoxResources.EmailEqualsCurrentUserEmail;
                return false;
            }
            emailAddressCell.ErrorText = string.Empty;
            return true;
        }

        /// <summary>
        /// string.Equals is ordinal and case-sensitive, so a difference in letter case counts as a
        /// different email.
        /// </summary>
        private bool emailIsCurrentUsersEmail(string email)
        {
            return email.Equals(AddInComponent.BoxAddinSettings.BoxAccount.UserEmailAddress);
        }

        /// <summary>
        /// One match is allowed, because the row being checked may itself be in the list. Two users
        /// with the same email give a count of 2 and so a duplicate.
        /// </summary>
        private bool emailExists(string email)
        {
            int emailCounter = 0;
            foreach (User user in AddInComponent.BoxAddinSettings.Users)
            {
                if (email.Equals(user.Email))
                {
                    emailCounter++;
                }
            }
            if (emailCounter > 1)
            {
                return true;
            }
            return false;
        }

        private bool IsUserNameValid(DataGridViewCell userNameCell)
        {
            if (string.IsNullOrEmpty(userNameCell.FormattedValue.ToString()))
            {
                userNameCell.ErrorText = BoxResources.EmptyUserOrEmailError;
                return false;
            }
            userNameCell.ErrorText = string.Empty;
            return true;
        }

        /// <summary>
        /// Paints the last row's header white and draws a 16x16 pencil icon. With a header 40 wide
        /// and a row 22 high, the icon sits 15 pixels right of the row's left edge and 2 below its
        /// top.
        /// </summary>
        private void UsersGridView_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            if (e.RowIndex == UsersGridView.RowCount - 1)
            {
                Graphics g = e.Graphics;
                int iconWidth = 16;
                int iconHeight = 16;
                int iconX = e.RowBounds.X - 5 + UsersGridView.RowHeadersWidth / 2;
                int iconY = e.RowBounds.Y - 4 + (UsersGridView.Rows[e.RowIndex].Height - iconHeight) ;
                SolidBrush bgBrush = new SolidBrush(Color.White);
                g.FillRectangle(bgBrush, e.RowBounds.X + 1, e.RowBounds.Y + 1, UsersGridView.RowHeadersWidth - 2, UsersGridView.Rows[e.RowIndex].Height - 2);
                Rectangle iconRectangle = new Rectangle(iconX, iconY, iconWidth, iconHeight);
                g.DrawImage(BoxResources.pencil16, iconRectangle);
            }
        }

        private void RemoveButton_Clicked(object sender, EventArgs e)
        {
            // Removing a bound row also removes its user from the settings list. Exceptions, such
            // as the one for the uncommitted new row, are swallowed so the other selected rows
            // still go.
            foreach (DataGridViewRow row in UsersGridView.SelectedRows)
            {
                try
                {
                    UsersGridView.Rows.Remove(row);
                }
                catch (Exception) { }
            }
        }
    }
}
