/*
 * After the base startup, opens the launcher's main window.
 */
using System.Windows;
using VRLauncher.Views.Windows;

namespace VRLauncher
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            new MainWindow().Show();
        }
    }
}
