/*
 * Shows the shared logs list in a list box when the page loads, and copies every shown line to the
 * clipboard as one text block.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using VRLauncher.ViewModels;
using VRLauncher.Helpers;
using VRLauncher.Properties;
using Wpf.Ui.Common.Interfaces;

namespace VRLauncher.Views.Pages
{
    /// <summary>
    /// Interaction logic for LogsPage.xaml
    /// </summary>
    public partial class LogsPage : INavigableView<DashboardViewModel>
    {
        public DashboardViewModel ViewModel { get; }

        /// <summary>
        /// Static, so entries outlive any single page instance; the list box gets whatever the list
        /// holds each time Loaded fires.
        /// </summary>
        public static List<String> logs = new();
        public LogsPage(DashboardViewModel viewModel)
        {
            ViewModel = viewModel;
            InitializeComponent();
            Loaded += OnLoaded;
        }
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            logsListBox.Items.Clear();
            logs.ForEach(log => logsListBox.Items.Add(log));
        }

        private void copyLogsBtn_Click(object sender, RoutedEventArgs e)
        {
            StringBuilder sb = new StringBuilder(256);
            foreach (var item in logsListBox.Items)
            {
                // Each entry becomes one line ending in the platform newline.
                sb.AppendLine(item.ToString());
            }
            // Копируем значения ListBox в буфер обмена
            Clipboard.SetText(sb.ToString());
        }
    }
}
