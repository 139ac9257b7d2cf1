/*
 * Drives the sign-in dialog. It starts on the Auth0 page, builds that page's authorization request
 * at once and subscribes to two aggregator events. Browser navigation events toggle
 * IsLoginInProgress. The first successful code-extraction event loads the user's business
 * accounts. Depending on how many there are, it then executes CloseCommand, applies the only
 * account, or switches CurrentPage to the account-selection page. The chosen account and the
 * loaded list are written to the shared LanguageCloudCredentialCache.Credential, and Dispose
 * releases both subscriptions.
 */
namespace Garletor.BestMatchServiceStudioIntegration.Common.Account.ViewModel
{
  using Garletor.BestMatchService.Contracts.Identity;
  using Garletor.BestMatchServiceStudioIntegration.Common.Account.Helpers;
  using Garletor.BestMatchServiceStudioIntegration.Common.Account.Model;
  using Garletor.BestMatchServiceStudioIntegration.Common.UI.Utils;
  using Garletor.Desktop.Platform.Services;
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Security.Authentication;
  using System.Windows;
  using System.Windows.Input;
  using DCommon = global::WelroVex.LC.Base;
  using DConfiguration = global::WelroVex.Configuration.UrlsConfig;
  using DLocalization = global::WelroVex.LC.Base.StringResources;
  using LCCommon = global::Garletor.BestMatchService.Common;

  public class LoginViewModel : ViewModelValidationBase, IDisposable
  {
    private string _userName;

    private string _password;

    private string _accessToken;

    private bool _isLoginInProgress;

    private IAuthentificationViewModel _currentPage;

    /// <summary>
    /// Set only when GetAccounts finishes without a caught exception. It is checked together with
    /// _hasStartedTask so that ShowTenants loads accounts once.
    /// </summary>
    private bool _finishedLoadingTenants;

    /// <summary>
    /// Set after the first successful extraction event has run GetAccounts, even when GetAccounts
    /// caught an error. Later events are then ignored.
    /// </summary>
    private bool _hasStartedTask;

    private readonly LanguageCloudCredentialHelper _credentialHelper;

    private readonly IDisposable _extractAuthorizationCodeEvent;

    private readonly IDisposable _webBrowserStartedNavigatingEvent;

    public LoginViewModel(LanguageCloudCredentialHelper credentialHelper, IEventAggregator eventAggregator, ICommand closeCommand)
    {
      SucccessfullLogin = false;

      _credentialHelper = credentialHelper;

      var credentials = LanguageCloudCredentialCache.Credential;
      var command = new RelayCommand(() => CurrentPage = Auth0Login);
      Auth0Login = new Auth0LoginViewModel(credentialHelper, eventAggregator, null);
      AccountsLogin = new AccountsLoginViewModel();

      CurrentPage = Auth0Login;
      SelectAccountCommand = new RelayCommand(SetWorkingAccount);

      HavingTroubleSigningInCommand = new RelayCommand(HavingTroubleSigningIn);

      ViewUserAccountCommand = new RelayCommand(OpenLanguageCloudAccount);

      CloseCommand = closeCommand;

      // The user name is taken from the cached credential, and the password always starts empty.
      UserName = credentials.UserName;
      Password = string.Empty;

      // Generated during construction so that the state and verifier exist before any redirect
      // reaches ExtractAuthorizationCode.
      Auth0Login.GenerateAuthorizationRequest();

      // Both subscriptions are kept as IDisposable handles so that Dispose can detach this
      // instance from the aggregator.
      _extractAuthorizationCodeEvent = eventAggregator
                                .GetEvent<ExtractedAuthorizationCodeEvent>()
                                .Subscribe(ShowTenants);

      _webBrowserStartedNavigatingEvent = eventAggregator
                                .GetEvent<WebBrowserStartedNavigating>()
                                .Subscribe(SetBusyIndicatorWhenStartedNavigating);
    }

    public Auth0LoginViewModel Auth0Login { get; set; }

    public AccountsLoginViewModel AccountsLogin { get; set; }

    public IAuthentificationViewModel CurrentPage
    {
      get => _currentPage;
      set => SetField(ref _currentPage, value, nameof(CurrentPage));
    }

    public string UserName
    {
      get
      {
        return _userName;
      }

      set
      {
        SetField(ref _userName, value, nameof(UserName));
      }
    }

    public string Password
    {
      get
      {
        return _password;
      }

      set
      {
        SetField(ref _password, value, nameof(Password));
      }
    }

    public string AccessToken
    {
      get
      {
        return _accessToken;
      }

      set
      {
        SetField(ref _accessToken, value, nameof(AccessToken));
      }
    }

    public bool IsLoginInProgress
    {
      get
      {
        return _isLoginInProgress;
      }

      set
      {
        SetField(ref _isLoginInProgress, value, nameof(IsLoginInProgress));
      }
    }

    public bool SucccessfullLogin { get; private set; }

    public ICommand ViewUserAccountCommand { get; }

    public ICommand HavingTroubleSigningInCommand { get; }

    public ICommand LoginCommand { get; }

    public ICommand SelectAccountCommand { get; }

    public ICommand CloseCommand { get; }

    public void ShowAccountSelection(IList<IAccount> accounts)
    {
      CurrentPage = AccountsLogin;
      AccountsLogin.ShowAccountSelection(accounts);
    }

    /// <summary>
    /// Reached from SelectAccountCommand on the selection page, or directly from GetAccounts when
    /// only one account exists. It validates the Auth0 page's token response, stores the selected
    /// account in the shared credential and executes CloseCommand with true.
    /// </summary>
    public void SetWorkingAccount()
    {
      AccessTokenValidationService tokenValidation = new AccessTokenValidationService();
      tokenValidation.Validate(Auth0Login.TokenResponse);

      LanguageCloudCredentialCache.Credential.SetWorkingAccount(AccountsLogin.SelectedAccount);

      CloseCommand.Execute(true);
    }

    public bool CanExecuteLogin(Window window)
    {
      return false;
    }

    /// <summary>
    /// Syncs the profile, then branches on the number of business accounts. With 0 it informs the
    /// user and closes. With 3 it clears the busy flag and shows those 3 for selection. With
    /// exactly 1 it selects it and calls SetWorkingAccount.
    /// </summary>
    private void GetAccounts()
    {
      try
      {
        _credentialHelper.SyncUserProfile();

        IList<IAccount> businessAccounts = _credentialHelper.GetBusinessAccounts();

        if (businessAccounts.Count == 0)
        {
          DCommon.GlobalServices.ShowInformation(DLocalization.LC_Authentication_Registration_Not_Complete);
          IsLoginInProgress = false;
          CloseCommand.Execute(true);
        }
        else if (businessAccounts.Count > 1)
        {
          // The busy flag is cleared before the selection page is shown so that the user can pick
          // an account.
          IsLoginInProgress = false;
          AccountsLogin.Accounts = businessAccounts;
          ShowAccountSelection(AccountsLogin.Accounts);
        }
        else
        {
          AccountsLogin.Accounts = businessAccounts;
          AccountsLogin.SelectedAccount = AccountsLogin.Accounts.First();
          SucccessfullLogin = true;
          SetWorkingAccount();
        }

        // Reached only when nothing above threw an exception.
        _finishedLoadingTenants = true;
      }
      catch (LCCommon.Exceptions.LanguageCloudException lcException)
      {
        // Unlike the authentication branches below, this branch does not execute CloseCommand.
        DCommon.GlobalServices.ShowError(lcException);
      }
      catch (AuthenticationException authException)
      {
        // Known messages are matched to localized texts; any other message is shown as it is.
        // Every branch executes CloseCommand.
        if (authException.Message == LCCommon.Constants.Error_LC_Auth_User_Not_Linked_To_OOS)
        {
          DCommon.GlobalServices.ShowInformation(DLocalization.LC_Authentication_User_Not_Linked_To_OOS);
          CloseCommand.Execute(true);
        }
        else if (authException.Message == LCCommon.Constants.Error_LC_Auth_User_Not_Linked_To_Multiple_OOS)
        {
          DCommon.GlobalServices.ShowInformation(DLocalization.LC_Authentication_User_Not_Linked_To_Multiple_OOS);
          CloseCommand.Execute(true);
        }
        else
        {
          DCommon.GlobalServices.ShowInformation(authException.Message);
          CloseCommand.Execute(true);
        }
      }

      // Runs after success and after a caught error alike. If an exception came before the
      // assignment above, the list stored is whatever AccountsLogin already held.
      LanguageCloudCredentialCache.Credential.Accounts = AccountsLogin.Accounts;
      IsLoginInProgress = false;
    }

    private void OpenLanguageCloudAccount()
    {
      var languageCloudAccountUrl = DConfiguration.Config.TranslationToolkit.GetLanguageCloudUnsecureAccountPage();
      var url = LanguageCloudUriHelper.GetSecureUrl(languageCloudAccountUrl.Item1, languageCloudAccountUrl.Item2);
      ProcessStart(url, DLocalization.FailedToOpenWebPage);
    }

    private void HavingTroubleSigningIn()
    {
      ProcessStart(DConfiguration.GetUISpecificUrl(DConfiguration.Config.HavingTroubleSigningInUrl), DLocalization.FailedToOpenWebPage);
    }

    /// <summary>
    /// Any exception from starting the URL is turned into a message box showing the given text.
    /// </summary>
    private void ProcessStart(string url, string errorMessage)
    {
      try
      {
        System.Diagnostics.Process.Start(url);
      }
      catch (Exception)
      {
        MessageBox.Show(errorMessage, DLocalization.FailedToStartVideo_Title, MessageBoxButton.OK, MessageBoxImage.Asterisk);
      }
    }

    private void SetBusyIndicatorWhenStartedNavigating(WebBrowserStartedNavigating hasStartedNavigating)
    {
      if (hasStartedNavigating.HasStartedNavigating)
      {
        IsLoginInProgress = true;
        return;
      }

      IsLoginInProgress = false;
    }

    /// <summary>
    /// Ignores events once accounts have loaded or loading has started. A failure event sets
    /// neither flag, so a later successful extraction still loads the accounts.
    /// </summary>
    private void ShowTenants(ExtractedAuthorizationCodeEvent hasExtractedAuthorizationCode)
    {
      if (_finishedLoadingTenants || _hasStartedTask)
      {
        return;
      }

      if (hasExtractedAuthorizationCode.HasExtractedAuth)
      {
        GetAccounts();
        _hasStartedTask = true;
      }
    }

    /// <summary>
    /// The null-conditional calls allow Dispose to be called even if a subscription handle is null.
    /// </summary>
    public void Dispose()
    {
      _extractAuthorizationCodeEvent?.Dispose();
      _webBrowserStartedNavigatingEvent?.Dispose();
    }
  }
}
