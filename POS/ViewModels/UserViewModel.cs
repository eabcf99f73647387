using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Api.Models;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using Draveza.ClassLib;

using MahApps.Metro.Controls;

using POS.Contracts.Services;
using POS.Helpers;

namespace POS.ViewModels;

public class UserViewModel : ObservableObject
{
    private readonly INavigationService navigation;

    public UserViewModel(INavigationService navigation)
    {
        this.navigation = navigation;
        uid = App.Config.Uid;
        SavedPassword = string.IsNullOrEmpty(App.Config.Password) ? null : EncryptionHelper.Decrypt(App.Config.Password);
    }

    /// <summary>
    /// The last password that signed in, decrypted from the config; the page copies it into its
    /// password box.
    /// </summary>
    public string SavedPassword { get; }

    private string uid;
    public string Uid { get => uid; set => SetProperty(ref uid, value); }

    public ICommand LoginClickCommand => new AsyncRelayCommand<PasswordBox>(o => LoginBtn(o));

    /// <summary>
    /// A refused sign-in shows the server's message and stays on this page. A good one is saved,
    /// connects the store's hub and opens the boards with nothing to go back to.
    /// </summary>
    private async Task LoginBtn(PasswordBox passwordBox)
    {
        App.Helper.Showloading = Visibility.Visible;
        var response = await EndPoints.UserLogin(App.Config.Langauge, Uid, passwordBox.Password);
        App.Helper.Showloading = Visibility.Collapsed;
        if (response.Success != 1)
        {
            App.ShowMessage(response.Message);
            return;
        }
        App.User = response.Data["User"].ToObject<UserModel>();
        App.UserPrivilege = response.Data["Privilege"].ToObject<UserPrivilegeModel>();
        App.Config.Uid = Uid;
        App.Config.Password = EncryptionHelper.Encrypt(passwordBox.Password);
        ConfigrationHelper.Write(App.Config);
        await App.SignalRService.Connect(App.User.StoreId);
        App.Helper.DisplayMode = SplitViewDisplayMode.CompactInline;
        navigation.NavigateTo(typeof(BoardViewModel).FullName, null, true);
    }
}
