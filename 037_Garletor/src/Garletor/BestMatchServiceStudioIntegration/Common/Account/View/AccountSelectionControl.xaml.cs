/*
 * Two handlers keep the account list usable from the keyboard: one gives AccountsListBox focus,
 * and the other scrolls it so that the selected account, or the first one when nothing is
 * selected, stays in view.
 */
namespace Garletor.BestMatchServiceStudioIntegration.Common.Account.View
{
  using Garletor.BestMatchServiceStudioIntegration.Common.Account.ViewModel;
  using System.Windows;
  using System.Windows.Controls;

  public partial class AccountSelectionControl : UserControl, IAuthentificationViewModel
  {
    public AccountSelectionControl()
    {
      InitializeComponent();
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      AccountsListBox.Focus();
    }

    private void ScrollToAccount(object sender, SelectionChangedEventArgs selectionChangedEventArgs)
    {
      if (AccountsListBox.Items.Count == 0)
        return;
      // SelectedIndex is -1 when nothing is selected, so the first item is scrolled to instead.
      var element = AccountsListBox.SelectedIndex == -1
                ? AccountsListBox.Items[0]
                : AccountsListBox.Items[AccountsListBox.SelectedIndex];
      AccountsListBox.ScrollIntoView(element);
    }
  }
}
