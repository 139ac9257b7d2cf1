/*
 * Edits a list of FTPUser objects, each holding a name, an e-mail, a connection name, a set of
 * language IDs and a startup mode. SetData takes the shared FTPUsers collection and the
 * connections page, fills the connection combo and the user list, then loads the selected user
 * into the edit panel. Whenever the selection changes, OnUserChanged writes the panel back into
 * the previous user and loads the new one. GetData flushes the panel and copies the list box order
 * into the caller's collection. The counter _nIgnoreNotification silences change handlers while
 * the code itself is setting controls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace DnFTPExportTarget
{
  public partial class PageUsers: UserControl
  {
    #region Variables
    /// <summary>
    /// Collection passed to SetData; users removed or imported are also removed from or added to it
    /// directly.
    /// </summary>
    private FTPUsers _Users;
	  /// <summary>
	  /// User whose fields are shown in panelData; null when nothing is selected.
	  /// </summary>
	  private FTPUser _CurUser;
    /// <summary>
    /// Counter rather than flag so nested suppressing calls work: each one increments on entry and
    /// decrements on exit, and handlers act only at zero.
    /// </summary>
    private int _nIgnoreNotification;
    /// <summary>
    /// Source of the connection list; stays null until SetData, so FillConnectionCombo must not run
    /// before then.
    /// </summary>
    private PageConnections _PageConnections;
    #endregion Variables

    #region Constructor
    public PageUsers()
    {
      InitializeComponent();
      _PageConnections = null;
    }
    #endregion Constructor

    #region Events
    /// <summary>
    /// Refills the connection combo each time the page is shown, so connections edited on the other
    /// page appear here.
    /// </summary>
    private void PageUsers_VisibleChanged(object sender, EventArgs e)
    {
      if (_PageConnections == null)
        return;      

      FillConnectionCombo();
    }
    #endregion Events

    #region Properties

    #endregion Properties

    #region Methods
    /// <summary>
    /// Order matters: the combo is filled first so the user's connection can be selected. Setting
    /// SelectedIndex already raises OnUserChanged through the list box event. The explicit call
    /// covers an empty list, where no event fires and the panel must be cleared and disabled.
    /// </summary>
    public void SetData(FTPUsers users, PageConnections pageConnections)
    {
      _Users = users;
      _PageConnections = pageConnections;
      FillConnectionCombo();
      FillUsersList();

      if (lstUsers.Items.Count > 0)
        lstUsers.SelectedIndex = 0;
      OnUserChanged();
    }

    /// <summary>
    /// Rebuilds the combo while keeping the current choice. A blank entry always sits at index 0. A
    /// previously chosen FTPConnection is matched by reference. If the old item is not found again,
    /// it is appended at the end so the selection is not lost.
    /// </summary>
    internal void FillConnectionCombo()
    {
      _nIgnoreNotification++;
      object selectedItem = cmbConnections.SelectedItem;
      int selectedIndex = -1;
      cmbConnections.Items.Clear();
      int nIndex = cmbConnections.Items.Add(string.Empty); //Add a blank item
      if (selectedItem is string && string.IsNullOrEmpty(selectedItem as string))
        selectedIndex = nIndex;

      FTPConnections connections = new FTPConnections();
      _PageConnections.GetData(connections);

      foreach (FTPConnection connection in connections)
      {
        nIndex = cmbConnections.Items.Add(connection);
        if (selectedItem is FTPConnection && selectedItem == connection)
          selectedIndex = nIndex;
      }
      if (selectedItem != null && selectedIndex < 0)
        selectedIndex = cmbConnections.Items.Add(selectedItem);
      if (selectedIndex >= 0)
        cmbConnections.SelectedIndex = selectedIndex;
      _nIgnoreNotification--;
    }

    /// <summary>
    /// Writes the open user's edits back first, then replaces the contents of users with the list
    /// box items in their displayed order. GetCurUserData returns true on every path, so the false
    /// branch is not reached.
    /// </summary>
    public bool GetData(FTPUsers users)
    {
      if (_CurUser != null && !GetCurUserData(_CurUser))
        return false;

      users.Clear();
      foreach (object item in lstUsers.Items)
        users.Add(item as FTPUser);

      return true;
    }

    private void FillUsersList()
    {
      lstUsers.Items.Clear();
      foreach (FTPUser user in _Users)
        lstUsers.Items.Add(user);
    }

    /// <summary>
    /// Loads a user into the controls with notifications suppressed. A null user clears the fields
    /// and selects the blank connection at index 0. A connection name missing from the combo is
    /// added so it can still be shown. The startup mode is applied only when its number falls
    /// inside the combo's item range.
    /// </summary>
    private void SetCurUserData(FTPUser user)
    {
      _nIgnoreNotification++;
      panelData.Enabled = user != null;
      lstLanguages.Items.Clear();
      if (user == null)
      {
        txtName.Text = string.Empty;
        txtEMail.Text = string.Empty;
        cmbConnections.SelectedIndex = 0;
      }
      else
      {
        txtName.Text = user.Name;
        txtEMail.Text = user.EMail;
        int nIndex = cmbConnections.FindStringExact(user.Connection);
        if(nIndex < 0)
          nIndex = cmbConnections.Items.Add(user.Connection);
        cmbConnections.SelectedIndex = nIndex;
        foreach (int nLangID in user.LanguageIDs)
          lstLanguages.Add(nLangID);
        nIndex = (int)user.StartupScriptMode;
        if (nIndex >= 0 && nIndex < cmbStartupFile.Items.Count)
          cmbStartupFile.SelectedIndex = nIndex;
      }

      _nIgnoreNotification--;
    }

    /// <summary>
    /// Copies the controls into the user. Language IDs are rebuilt from the language list box, not
    /// merged. The startup mode is kept unchanged unless the combo index is 0, 1 or 2.
    /// </summary>
    private bool GetCurUserData(FTPUser user)
    {
      if (user == null)
        return true;
      user.Name = txtName.Text;
      user.EMail = txtEMail.Text;
      user.Connection = cmbConnections.SelectedItem.ToString();
      user.LanguageIDs.Clear();
      foreach (object item in lstLanguages.Items)
      {
        QuarovioLanguage lang = item as QuarovioLanguage;
        if(lang != null)
          user.LanguageIDs.Add(lang.LangID);
      }
      if (cmbStartupFile.SelectedIndex >= 0 && cmbStartupFile.SelectedIndex < 3)
        user.StartupScriptMode = (StartupScriptMode)cmbStartupFile.SelectedIndex;

      return true;
    }
    #endregion Metods

    #region Button events
    /// <summary>
    /// The new user is added only to the list box; it reaches the FTPUsers collection through
    /// GetData.
    /// </summary>
    private void btnNew_Click(object sender, EventArgs e)
    {
      FTPUser newUser = new FTPUser();
      newUser.Name = Properties.Resources.strNewUser;
      if (lstUsers.FindStringExact(newUser.Name) != ListBox.NoMatches)
        newUser.Name = RenameUsersListBox(newUser.Name);

      lstUsers.Items.Add(newUser);
      lstUsers.ClearSelected();
      lstUsers.SelectedItem = newUser;
    }

    /// <summary>
    /// Each removal shrinks SelectedItems, so the loop always takes element 0 until none remain.
    /// </summary>
    private void btnRemove_Click(object sender, EventArgs e)
    {
      if (lstUsers.SelectedItems.Count == 0)
        return;
      if (MessageBox.Show(Properties.Resources.strRemoveUser, "", MessageBoxButtons.YesNo) != DialogResult.Yes)
        return;

      while (lstUsers.SelectedItems.Count > 0)
      {
        object selectedItem = lstUsers.SelectedItems[0];
        _Users.Remove(selectedItem as FTPUser);
        int nIndex = lstUsers.Items.IndexOf(selectedItem);
        if (nIndex >= 0)
          lstUsers.Items.RemoveAt(nIndex);
      }

      if (lstUsers.Items.Count > 0)
        lstUsers.SelectedIndex = 0;
      OnUserChanged();
    }

    /// <summary>
    /// Saves the outgoing user before switching, so edits are kept even if that user was just
    /// removed from the list.
    /// </summary>
    private void OnUserChanged()
    {
      if (_nIgnoreNotification > 0)
        return;
      if (_CurUser != null)
        GetCurUserData(_CurUser);
      _CurUser = lstUsers.SelectedItem as FTPUser;
      SetCurUserData(_CurUser);
      UpdateControls();
    }

    /// <summary>
    /// Remove and export need at least one selected user; removing a language needs at least one
    /// selected language.
    /// </summary>
    private void UpdateControls()
    {
      int nSel = lstUsers.SelectedIndices.Count;
      btnRemove.Enabled = nSel > 0;
      btnExport.Enabled = nSel > 0;

      int selLang = lstLanguages.SelectedIndices.Count;
      btnRemoveLang.Enabled = selLang > 0;
    }

    private void lstUsers_SelectedIndexChanged(object sender, EventArgs e)
    {
      OnUserChanged();
    }

    /// <summary>
    /// Reassigning the item at its own index makes the list box redraw it with the new name.
    /// </summary>
    private void txtName_TextChanged(object sender, EventArgs e)
    {
      if (_nIgnoreNotification > 0)
        return;
      _nIgnoreNotification++;
      _CurUser.Name = txtName.Text;
      lstUsers.Items[lstUsers.SelectedIndex] = _CurUser;
      _nIgnoreNotification--;
    }

    /// <summary>
    /// Moves the selection up as one block that starts just above the topmost selected item.
    /// Example: in A B C D E with C and E selected, target index 1 yields A C B D E, then A C E B
    /// D. Indices 1 and 2 are selected afterwards.
    /// </summary>
    private void btnMoveUp_Click(object sender, EventArgs e)
    {
      int[] selectedIndices = new int[lstUsers.SelectedIndices.Count];
      lstUsers.SelectedIndices.CopyTo(selectedIndices, 0);
      Array.Sort(selectedIndices);
      if (selectedIndices.Length == 0)
        return;
      // Nothing moves when the first selected item is already at the top.
      int index = selectedIndices[0] - 1;
      if (index < 0)
        return;
      for (int i = 0; i < selectedIndices.Length; i++)
      {
        int curIndex = selectedIndices[i];
        object item = lstUsers.Items[curIndex];
        lstUsers.Items.RemoveAt(curIndex);
        lstUsers.Items.Insert(index++, item);
      }
      lstUsers.ClearSelected();
      for (int i = index - selectedIndices.Length; i < index; i++)
        lstUsers.SetSelected(i, true);
    }

    /// <summary>
    /// Mirror of the move up: working from the bottom, the items form a block ending just below the
    /// lowest selected one. Example: in A B C D E with B and D selected, the result is A C E B D.
    /// Indices 3 and 4 are selected afterwards.
    /// </summary>
    private void btnMoveDown_Click(object sender, EventArgs e)
    {
      int[] selectedIndices = new int[lstUsers.SelectedIndices.Count];
      lstUsers.SelectedIndices.CopyTo(selectedIndices, 0);
      Array.Sort(selectedIndices);
      if (selectedIndices.Length == 0)
        return;
      int index = selectedIndices[selectedIndices.Length - 1] + 1;
      if (index >= lstUsers.Items.Count)
        return;
      for (int i = selectedIndices.Length - 1; i >= 0; i--)
      {
        int curIndex = selectedIndices[i];
        object item = lstUsers.Items[curIndex];
        lstUsers.Items.RemoveAt(curIndex);
        lstUsers.Items.Insert(index--, item);
      }
      lstUsers.ClearSelected();
      for (int i = index + 1; i <= index + selectedIndices.Length; i++)
        lstUsers.SetSelected(i, true);
    }

    /// <summary>
    /// Flushes the panel first so the copy includes unsaved edits, then appends the copy suffix
    /// and, on a name clash, a numeric suffix.
    /// </summary>
    private void btnCopy_Click(object sender, EventArgs e)
    {
      if (_CurUser == null)
        return;
      GetCurUserData(_CurUser);
      FTPUser newUser = new FTPUser();
      _CurUser.CopyTo(newUser);
      newUser.Name = newUser.Name + Properties.Resources.strAppendCopy;
      if (lstUsers.FindStringExact(newUser.Name) != ListBox.NoMatches)
        newUser.Name = RenameUsersListBox(newUser.Name);

      lstUsers.Items.Add(newUser);
      lstUsers.ClearSelected();
      lstUsers.SelectedItem = newUser;
    }

    /// <summary>
    /// Writes only the selected users to the chosen file. Any exception from the dialog or the save
    /// is shown as a message.
    /// </summary>
    private void btnExport_Click(object sender, EventArgs e)
    {
      if (lstUsers.SelectedIndices.Count == 0)
        return;
      try
      {
        var saveUsers = new FTPUsers();
        foreach (var user in lstUsers.SelectedItems)
        {
          FTPUser curUser = user as FTPUser;
          if (curUser != null)
            saveUsers.Add(curUser);
        }

        SaveFileDialog saveDlg = new SaveFileDialog();
        saveDlg.Filter = Properties.Resources.strDatFileFilter;
        saveDlg.OverwritePrompt = true;
        if (saveDlg.ShowDialog() != DialogResult.OK)
          return;
        saveUsers.Save(saveDlg.FileName);
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message);
      }
    }

    private void btnImport_Click(object sender, EventArgs e)
    {
      // The default import option depends on whether a temporary project folder exists.
      using (var importSettings = new FormImportSettings(Properties.Resources.strUsers, AddInComponent.AppTools.GetTempProjectFolder() != null ? ImportOptions.ImportFile : ImportOptions.ImportProject))
      {
        if (importSettings.ShowDialog() != DialogResult.OK)
          return;
        switch (importSettings.GetSelectedImportOption())
        {
          case ImportOptions.ImportLocal:
            ImportFromLocal();
            break;
          case ImportOptions.ImportFile:
            ImportFromFile();
            break;
          case ImportOptions.ImportProject:
            ImportFromProject();
            break;
        }
      }
    }

    /// <summary>
    /// XML errors while loading are ignored, so a broken file can still yield a partial or empty
    /// list. AddUsers reports the empty case.
    /// </summary>
    private void ImportFromLocal()
    {
      string dataPath = AddInComponent.AddIn.GetDataFolder();
      if (!System.IO.File.Exists(dataPath + @"\users.dat"))
      {
        MessageBox.Show(string.Format(Properties.Resources.strNoFTPstoredLocal, Properties.Resources.strUsers));
        return;
      }

      FTPUsers retUsers = new FTPUsers();
      try
      {
        retUsers.Load(dataPath + @"\users.dat", true);
      }
      catch (System.Xml.XmlException)
      {
      }
      catch (System.Exception ex)
      {
        MessageBox.Show(ex.Message);
      }
      AddUsers(retUsers, Properties.Resources.strNoFTPstoredLocal);
    }

    private void ImportFromFile()
    {
      OpenFileDialog openDlg = new OpenFileDialog();
      openDlg.Filter = Properties.Resources.strDatFileFilter;
      if (openDlg.ShowDialog() != DialogResult.OK)
        return;
      FTPUsers retUsers = new FTPUsers();
      try
      {
        retUsers.Load(openDlg.FileName, true);
      }
      catch (Exception)
      {
        MessageBox.Show(string.Format(Properties.Resources.strXmlImportStruct));
        return;
      }
      AddUsers(retUsers, Properties.Resources.strNoFTPstoredFile);
    }

    /// <summary>
    /// Once OpenTempProject has run, CloseTempProject is called on every exit path.
    /// </summary>
    private void ImportFromProject()
    {
      OpenFileDialog openDlg = new OpenFileDialog();
      openDlg.Filter = Properties.Resources.strPassoloProjFileFilter;
      if (openDlg.ShowDialog() != DialogResult.OK)
        return;

      string dataPath = AddInComponent.AppTools.OpenTempProject(openDlg.FileName);
      if (dataPath == null || dataPath == "")
      {
        AddInComponent.AppTools.CloseTempProject();
        return;
      }

      if (!System.IO.File.Exists(dataPath + @"\users.dat"))
      {
        MessageBox.Show(string.Format(Properties.Resources.strNoFTPstoredProject, Properties.Resources.strUsers));
        AddInComponent.AppTools.CloseTempProject();
        return;
      }

      FTPUsers retUsers = new FTPUsers();
      try
      {
        retUsers.Load(dataPath + @"\users.dat", true);
      }
      catch (System.Xml.XmlException)
      {
      }
      catch (System.Exception ex)
      {
        MessageBox.Show(ex.Message);
      }
      AddInComponent.AppTools.CloseTempProject();
      AddUsers(retUsers, Properties.Resources.strNoFTPstoredProject);
    }

    /// <summary>
    /// Skips incoming users that equal an existing one in all five fields. A user that clashes only
    /// by name is renamed. Each added user goes into both _Users and the list box and becomes
    /// selected in turn. One message sums up skips and renames.
    /// </summary>
    private void AddUsers(FTPUsers users, string msgFormat)
    {
      if (users.Count == 0)
      {
        MessageBox.Show(string.Format(msgFormat, Properties.Resources.strUsers));
        return;
      }

      bool bErrors = false; 
      bool bRename = false;
      foreach(FTPUser user in users)
      {
        if(_Users.Where(n =>
          n.Name == user.Name
          && n.Connection == user.Connection
          && n.EMail == user.EMail
          && n.StartupScriptMode == user.StartupScriptMode
          && SameLanguageIdsLists(n.LanguageIDs, user.LanguageIDs)
        ).Count() != 0)
        {
          bErrors = true;
          continue;
        }
       
        if (_Users.Where(n => n.Name == user.Name).Count() != 0)
        {
          user.Name = RenameUser(user.Name);
          bRename = true;          
        }
        _Users.Add(user);
        lstUsers.Items.Add(user);
        lstUsers.SelectedItem = user;
      }

      if (bErrors || bRename)
      {
        MessageBox.Show((bErrors ? Properties.Resources.strDuplicates + "\n" : "")
          + (bRename ? Properties.Resources.strRenamesUsers : ""));
      }
    }

    /// <summary>
    /// Compares the lists as sets, ignoring order and repeats; for example [1,2,2] and [2,1] count
    /// as equal.
    /// </summary>
    private bool SameLanguageIdsLists(List<int> list1, List<int> list2)
    {
      foreach (var item in list1)
      {
        if (!list2.Contains(item))
          return false;
      }
      foreach (var item in list2)
      {
        if (!list1.Contains(item))
          return false;
      }
      return true;
    }

    /// <summary>
    /// Checks names against _Users. Example: if "Bob" and "Bob_1" exist, "Bob" becomes "Bob_2".
    /// </summary>
    private string RenameUser(string name)
    {
      for (int i = 1; ; i++)
      {
        if (_Users.Where(n => n.Name == name + "_" + i.ToString()).Count() == 0)
          return name + "_" + i.ToString();
      }
    }

    /// <summary>
    /// Adds the chosen languages to the list box and to the current user's IDs. GetCurUserData
    /// later rebuilds those IDs from the list box.
    /// </summary>
    private void btnAddLang_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      using (FormAddLanguage addLanguages = new FormAddLanguage())
      {
        if(addLanguages.ShowDialog() != DialogResult.OK)
          return;
        lstLanguages.AddRange(addLanguages.GetSelectedLanguages());
        foreach (var item in addLanguages.GetSelectedLanguages())
        {
          if(item != null)
            _CurUser.LanguageIDs.Add(item.LangID);
        }
      }
    }

    /// <summary>
    /// Walks backwards so RemoveAt does not shift the indices still to be checked.
    /// </summary>
    private void btnRemoveLang_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      if (lstLanguages.SelectedItems.Count == 0)
        return;
      if (MessageBox.Show(Properties.Resources.strRemoveUserLanguage, "", MessageBoxButtons.YesNo) != DialogResult.Yes)
        return;

      for (int i = lstLanguages.Items.Count - 1; i >= 0; i--)
      {
        if (lstLanguages.GetSelected(i))
        {
          _CurUser.LanguageIDs.Remove((lstLanguages.Items[i] as QuarovioLanguage).LangID);
          lstLanguages.Items.RemoveAt(i);
        }
      }
    }

    private void lstLanguages_SelectedIndexChanged(object sender, EventArgs e)
    {
      btnRemoveLang.Enabled = lstLanguages.SelectedItems.Count > 0;
    }

    /// <summary>
    /// On a clash with another entry, warns the user and replaces the text with the first free name
    /// ending in "_n". The user is then written back and reselected.
    /// </summary>
    private void txtName_Validated(object sender, EventArgs e)
    {
      if (_nIgnoreNotification > 0)
        return;
      _nIgnoreNotification++;

      if (FindStringInListBox(txtName.Text))
      {
        _CurUser.Name = txtName.Text;
        lstUsers.Items[lstUsers.SelectedIndex] = _CurUser.Name;
        MessageBox.Show(string.Format(Properties.Resources.strNameExistsFormat, Properties.Resources.strUsers));
        txtName.Text = RenameUsersListBox(txtName.Text);
        txtName.Focus();
      }
      _CurUser.Name = txtName.Text;
      lstUsers.Items[lstUsers.SelectedIndex] = _CurUser;
      lstUsers.ClearSelected();
      lstUsers.SelectedItem = _CurUser;

      _nIgnoreNotification--;
    }

    /// <summary>
    /// Checks the list box display strings rather than _Users. Example: "New User" becomes "New
    /// User_1" unless that is taken.
    /// </summary>
    private string RenameUsersListBox(string name)
    {
      for (int i = 1; ; i++)
      {
        if (lstUsers.FindStringExact(name + "_" + i.ToString()) == ListBox.NoMatches)
          return name + "_" + i.ToString();
      }
    }

    /// <summary>
    /// Skips the selected index so a user's own entry never counts as a duplicate.
    /// </summary>
    private bool FindStringInListBox(string name)
    {
      for (int i = 0; i < lstUsers.Items.Count; i++)
      {
        if (lstUsers.Items[i].ToString() == name && i != lstUsers.SelectedIndex)
          return true;
      }
      return false;
    }

    /// <summary>
    /// Writes the e-mail straight into the current user as it is typed.
    /// </summary>
    private void txtEMail_TextChanged(object sender, EventArgs e)
    {
      if (_nIgnoreNotification > 0)
        return;
      _nIgnoreNotification++;
      _CurUser.EMail = txtEMail.Text;
      _nIgnoreNotification--;
    }

    /// <summary>
    /// The connection is stored by its display string, not by object.
    /// </summary>
    private void cmbConnections_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (_nIgnoreNotification > 0)
        return;
      _nIgnoreNotification++;
      _CurUser.Connection = cmbConnections.SelectedItem.ToString();
      _nIgnoreNotification--;
    }

    /// <summary>
    /// Same range guard as GetCurUserData: only indices 0 to 2 map to a startup mode.
    /// </summary>
    private void cmbStartupFile_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (_nIgnoreNotification > 0)
        return;
      _nIgnoreNotification++;
      if (cmbStartupFile.SelectedIndex >= 0 && cmbStartupFile.SelectedIndex < 3)
        _CurUser.StartupScriptMode = (StartupScriptMode)cmbStartupFile.SelectedIndex;
      _nIgnoreNotification--;
    }
    #endregion Button events
  }
}
