/*
 * Hosts a page that stores the injected view model before building its XAML controls.
 */
using VRLauncher.ViewModels;
using Wpf.Ui.Common.Interfaces;
using VRLauncher.Helpers;
using System.Windows;

namespace VRLauncher.Views.Pages
{
    public partial class DataPage : INavigableView<DataViewModel>
    {
        public DataViewModel ViewModel { get; }
        public DataPage(DataViewModel viewModel)
        {
            ViewModel = viewModel;

            InitializeComponent();
        }

        private void SendLogs(object sender, RoutedEventArgs e)
        {
        }

    }
}
