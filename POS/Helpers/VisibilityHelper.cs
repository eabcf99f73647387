using System.Windows;

using CommunityToolkit.Mvvm.ComponentModel;

using MahApps.Metro.Controls;

namespace POS.Helpers;

/// <summary>
/// Shell state shared by every page: the loading indicator, the menu mode and the text direction.
/// </summary>
public class VisibilityHelper : ObservableObject
{
    private Visibility showloading = Visibility.Collapsed;
    public Visibility Showloading { get => showloading; set => SetProperty(ref showloading, value); }

    private SplitViewDisplayMode displayMode;
    public SplitViewDisplayMode DisplayMode { get => displayMode; set => SetProperty(ref displayMode, value); }

    private FlowDirection flowDirection;
    public FlowDirection FlowDirection { get => flowDirection; set => SetProperty(ref flowDirection, value); }
}
