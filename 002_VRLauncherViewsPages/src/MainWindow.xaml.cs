/*
 * The launcher's window: hosts the pages and the settings view, knows this machine's id and, once
 * Discord answers, the Discord user.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using DiscordRPC;
using Microsoft.Win32;
using VRLauncher.Helpers;
using VRLauncher.Properties;
using VRLauncher.ViewModels;
using VRLauncher.Views.Pages;

namespace VRLauncher.Views.Windows
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Computed once at start from the machine's own id, so it stays the same between runs.
        /// </summary>
        public static readonly string DeviceUniqueIdentifier = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(
            Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Cryptography", "MachineGuid", null) as string ?? Environment.MachineName))).Substring(0, 16);

        /// <summary>
        /// Empty until the Discord client reports the user.
        /// </summary>
        public static string user_id = "";
        public static string username = "";

        private readonly DiscordRpcClient discord = new DiscordRpcClient(ConfigApi.discord_app_id);

        public MainWindow()
        {
            InitializeComponent();
            DashboardViewModel dashboardViewModel = new DashboardViewModel();
            DashboardFrame.Content = new DashboardPage(dashboardViewModel);
            LogsFrame.Content = new LogsPage(dashboardViewModel);
            DataFrame.Content = new DataPage(new DataViewModel());
            PaymentsFrame.Content = new PaymentsPage(dashboardViewModel);
            ValheimPathBox.Text = Settings.Default.ValheimPath;
            SaveConfigsBox.IsChecked = Settings.Default.saveConfigs;

            discord.OnReady += (sender, e) =>
            {
                user_id = e.User.ID.ToString();
                username = e.User.Username;
            };
            discord.Initialize();
            Closed += (sender, e) => discord.Dispose();
        }

        /// <summary>
        /// The folder is kept with its trailing separator, as the sync appends paths to it directly.
        /// </summary>
        private void PickGameFolder(object sender, RoutedEventArgs e)
        {
            OpenFolderDialog dialog = new OpenFolderDialog { Title = "Папка с игрой" };
            if (dialog.ShowDialog(this) != true)
                return;
            Settings.Default.ValheimPath = dialog.FolderName.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            Settings.Default.Save();
            ValheimPathBox.Text = Settings.Default.ValheimPath;
        }

        private void SaveConfigsChanged(object sender, RoutedEventArgs e)
        {
            Settings.Default.saveConfigs = SaveConfigsBox.IsChecked == true;
            Settings.Default.Save();
        }
    }
}
