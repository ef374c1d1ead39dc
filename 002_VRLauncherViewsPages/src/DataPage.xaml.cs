/*
 * Hosts a page that stores the injected view model before building its XAML controls.
 */
using VRLauncher.ViewModels;
using Wpf.Ui.Common.Interfaces;
using VRLauncher.Helpers;
using System.Windows;
using System.Collections.Generic;
using System.Net.Http;
using VRLauncher.Views.Windows;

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

        /// <summary>
        /// Posts the shared log with this machine's id to the update server.
        /// </summary>
        private async void SendLogs(object sender, RoutedEventArgs e)
        {
            if (LogsPage.logs.Count == 0)
            {
                label.Content = "Логи пусты, отправлять нечего";
                return;
            }
            FormUrlEncodedContent form = new FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string, string>("hwid", MainWindow.DeviceUniqueIdentifier),
                new KeyValuePair<string, string>("logs", string.Join("\n", LogsPage.logs)),
            });
            using HttpClient client = new HttpClient();
            try
            {
                HttpResponseMessage response = await client.PostAsync(ConfigApi.url + "logs", form);
                label.Content = response.IsSuccessStatusCode ? "Логи отправлены" : "Сервер не принял логи: " + response.StatusCode;
            }
            catch (HttpRequestException ex)
            {
                label.Content = "Не удалось отправить логи: " + ex.Message;
            }
        }

    }
}
