/*
 * The login page is bound to its injected UserViewModel. A saved password is copied into the
 * password box in code.
 */
using System.Windows;

using POS.Helpers;
using POS.ViewModels;

namespace POS.Views;

public partial class UserPage
{
    public UserPage(UserViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;

        if (DataContext is UserViewModel vm && !string.IsNullOrEmpty(vm.SavedPassword))
        {
            txtPassword.Password = vm.SavedPassword;
        }
        // On one fixed machine code, Uid and password are prefilled, replacing any saved password.
        if (Device.MachineCode== "6479_A76C_6000_017F.BFEBFBFF00090675")
        {
            viewModel.Uid = "0500000000";
            txtPassword.Password = "YOUR_DEV_PASSWORD";
        }
    }

}
