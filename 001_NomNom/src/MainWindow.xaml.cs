/*
 * Restores window position and size from Settings, starts the view model after the first render,
 * and saves the restore bounds to Settings on closing.
 */
using System.ComponentModel;
using System.Windows;
using NomNom.ViewModels;

namespace NomNom;

/// <summary>
/// Interaction logic for MainWindow.xaml
/// </summary>
public partial class MainWindow : Window
{
    public MainWindow()
    {
        StaticI18N.RegisterFrameworkElement(this);
        InitializeComponent();

        Left = Settings.WindowPosition.X;
        Top = Settings.WindowPosition.Y;
        Width = Settings.WindowSize.Width;
        Height = Settings.WindowSize.Height;

        // Skipped when DataContext is no MainWindowViewModel.
        ContentRendered += (_, _) => (DataContext as MainWindowViewModel)?.Start();
    }

    protected override void OnClosing(CancelEventArgs e)
    {
        base.OnClosing(e);

        // RestoreBounds keeps the normal-state bounds even when the window closes maximized or
        // minimized.
        Settings.WindowPosition = new System.Drawing.Point((int)RestoreBounds.Left, (int)RestoreBounds.Top);
        Settings.WindowSize = new System.Drawing.Size((int)RestoreBounds.Width, (int)RestoreBounds.Height);
    }
}
