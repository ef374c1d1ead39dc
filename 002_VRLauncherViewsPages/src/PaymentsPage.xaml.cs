/*
 * Lets the user pick a payment amount by clicking one of four tiles, then pay either for this
 * device or for another identifier typed into a dialog. Both purchase paths hash the identifier
 * plus a Unix timestamp into an operation id and post payment fields to a redirect endpoint. They
 * open the returned web address in the default browser, start polling through RefreshPayment, and
 * then register the operation with a second endpoint. Polling reads shared fields: OperationID and
 * friendHWID say which operation and identifier to check, and remainingTime drives a 60-second
 * on-screen countdown. Tile highlighting depends on borderPairs, which PageLoaded fills.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using VRLauncher.ViewModels;
using VRLauncher.Views.Windows;
using Wpf.Ui.Common;
using Wpf.Ui.Common.Interfaces;
using Wpf.Ui.Controls;
using DiscordRPC;

namespace VRLauncher.Views.Pages
{
    public partial class PaymentsPage : UiPage, INavigableView<DashboardViewModel>
    {

        public DiscordRpcClient client;
        /// <summary>
        /// Amount sent as both "sum" and "money". The constructor sets it to 100, matching border1,
        /// and Border_MouseDown switches it among 100, 300, 500 and 1000.
        /// </summary>
        public int selectedValue { get; set; }
        public List<Helpers.FileData> local_files = new();
        public List<Helpers.FileData> server_files = new();
        public List<Helpers.FileData> delete_files = new();
        public List<Helpers.FileData> update_files = new();
        /// <summary>
        /// Holds the identifier typed into the dialog, and is empty for an own-device purchase.
        /// Both purchase paths reset it first, and CheckStatusTimer_Tick uses it to choose both the
        /// identifier it polls with and the success message.
        /// </summary>
        public string friendHWID = "";
        /// <summary>
        /// Maps each clickable tile to its top and bottom strips so they can be recoloured
        /// together. Until PageLoaded fills it, clicks change only selectedValue.
        /// </summary>
        private Dictionary<Border, BorderPair> borderPairs = new Dictionary<Border, BorderPair>();

        /// <summary>
        /// Overwritten by every purchase attempt, so polling always asks about the most recent
        /// operation.
        /// </summary>
        public string OperationID = "";
        /// <summary>
        /// Remembers the highlighted tile so the next click on a different tile can turn it back to
        /// black.
        /// </summary>
        private Border lastClickedBorder;


        public PaymentsPage(DashboardViewModel viewModel)
        {
            ViewModel = viewModel;
            InitializeComponent();

            // Shows the same identifier that copyUid puts on the clipboard and that userBuy pays
            // for.
            userDiscordUid.Content = "ID: " + MainWindow.DeviceUniqueIdentifier;
            selectedValue = 100;
        }

        public DashboardViewModel ViewModel { get; }
        /// <summary>
        /// Returns true when at least one process with this exact name exists. GetProcessesByName
        /// matches the name without the ".exe" extension.
        /// </summary>
        public static bool IsDiscordRunning()
        {
            Process[] pname = Process.GetProcessesByName("Discord");
            if (pname.Length == 0)
                return false;
            return true;
        }
        /// <summary>
        /// Purchase path for another user: the dialog's text replaces this device's identifier in
        /// the label, the registration and later polling.
        /// </summary>
        private async void OpenDialog_Click(object sender, RoutedEventArgs e)
        {

            InputDialog inputDialog = new InputDialog();
            inputDialog.Width = 150;
            inputDialog.Height = 80;
            // Dims the page while the dialog is open. Dialog_Closed hides the overlay again.
            hider.Visibility = Visibility.Visible;
            inputDialog.Closed += Dialog_Closed;
            inputDialog.Closing += Dialog_Closed;
            // Cleared before showing the dialog so that a cancelled dialog does not leave an
            // earlier friend's identifier behind.
            friendHWID = "";
            if (inputDialog.ShowDialog() == true)
            {
                // Получение введенного текста
                string userInput = inputDialog.UserInput;
                friendHWID = userInput;
                DateTime utcNow = DateTime.UtcNow;
                // The seconds value is appended to the input before hashing. For example, input
                // "ABC" at second 1000 hashes "ABC1000", so two clicks for the same identifier
                // within one second produce the same OperationID.
                long timestamp = ((DateTimeOffset)utcNow).ToUnixTimeSeconds();
                OperationID = getOperationId(userInput + timestamp.ToString());
                List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("receiver", "RECEIVER_WALLET_ID"),
                new KeyValuePair<string, string>("quickpay-form", "button"),
                new KeyValuePair<string, string>("paymentType", "AC"),
                new KeyValuePair<string, string>("sum", selectedValue.ToString()),
                new KeyValuePair<string, string>("label", userInput + ";" + OperationID),
            };
                string apiUrl = "https://api.payments.example/redirect.php";
                using (HttpClient client = new HttpClient())
                {
                    try
                    {
                        // Отправка POST-запроса с параметрами
                        HttpResponseMessage response = await client.PostAsync(apiUrl, new FormUrlEncodedContent(parameters));

                        if (response.IsSuccessStatusCode)
                        {
                            // Получение строки
                            string redirectUrl = await response.Content.ReadAsStringAsync();

                            // Отображение результата
                            Console.WriteLine("URL редиректа:");
                            Console.WriteLine(redirectUrl);

                            // Only an absolute http or https address reaches the shell. On
                            // anything else the method returns before any polling or registration
                            // starts.
                            Uri? redirectUri = GetWebUri(redirectUrl);
                            if (redirectUri == null)
                            {
                                Console.WriteLine("Получен некорректный URL редиректа");
                                return;
                            }

                            // UseShellExecute lets the system's default handler open the address,
                            // normally the browser, instead of treating it as an executable path.
                            ProcessStartInfo startInfo = new ProcessStartInfo
                            {
                                FileName = redirectUri.AbsoluteUri,
                                UseShellExecute = true
                            };
                            Process.Start(startInfo);
                            // Polling starts before the registration post below. If that post
                            // throws, the catch shows an error but the timers that were just
                            // started keep running.
                            RefreshPayment();

                            // A second request registers the operation ("adduser") with the same
                            // OperationID and amount that were sent in the payment label.
                            using var httpClient = new HttpClient();
                            // URL вашего сервера PHP
                            string serverUrl = "https://api.payments.example/check_valheim.php";

                            // Создайте объект формы с параметрами
                            var formContent = new FormUrlEncodedContent(new[]
                            {
                                new KeyValuePair<string, string>("action", "adduser"),
                                new KeyValuePair<string, string>("user_id", MainWindow.user_id),
                                new KeyValuePair<string, string>("user_name", MainWindow.username),
                                new KeyValuePair<string, string>("hwuid", userInput),
                                new KeyValuePair<string, string>("money", selectedValue.ToString()),
                                new KeyValuePair<string, string>("operation_id", OperationID)
                        });

                            // Отправьте POST-запрос
                            HttpResponseMessage ServerResponse = await httpClient.PostAsync(serverUrl, formContent);
                            // A non-success status throws here, which sends control to the catch
                            // and shows the exception text in the snackbar.
                            ServerResponse.EnsureSuccessStatusCode();
                            Debug.WriteLine("Ид операции: " + OperationID);


                        }
                        else
                        {
                            // A failed redirect request is only logged. No snackbar is shown and
                            // no polling starts.
                            Console.WriteLine($"Получен некорректный статус код: {response.StatusCode}");
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine($"Ошибка при отправке запроса: {ex.Message}");
                        RootSnackbar.Title = "Ошибка!";
                        RootSnackbar.Message = "Произошла ошибка: " + ex.Message;
                        RootSnackbar.Appearance = Wpf.Ui.Common.ControlAppearance.Danger;
                        RootSnackbar.Show();
                    }
                }

            }
        }

        /// <summary>
        /// Subscribed to both Closing and Closed, so it runs twice per dialog. Setting Hidden twice
        /// has the same result as setting it once.
        /// </summary>
        private void Dialog_Closed(object? sender, EventArgs e)
        {
            hider.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Example: with border1 highlighted, clicking border3 turns border1's strips black, turns
        /// border3's strips DimGray and sets selectedValue to 500. Clicking the highlighted tile
        /// again skips the reset and keeps it highlighted.
        /// </summary>
        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Проверяем, была ли уже нажата другая Border

            if (lastClickedBorder != null && lastClickedBorder != sender)
            {
                ResetBordersColor(lastClickedBorder);
            }
            // The handler must only be attached to Border elements, because any other sender makes
            // this cast throw.
            Border clickedBorder = (Border)sender;

            if (borderPairs.TryGetValue(clickedBorder, out var borderPair))
            {
                // Изменяем цвет обеих Border в паре
                borderPair.TopBorder.Background = Brushes.DimGray;
                borderPair.BottomBorder.Background = Brushes.DimGray;
            }
            // Определяем, какая Border была нажата, и присваиваем соответствующее значение
            if (clickedBorder == this.border1)
            {
                selectedValue = 100;
            }
            else if (clickedBorder == this.border2)
            {
                selectedValue = 300;
            }
            else if (clickedBorder == this.border3)
            {
                selectedValue = 500;
            }
            else if (clickedBorder == this.border4)
            {
                selectedValue = 1000;
            }

            Debug.WriteLine(selectedValue);
            // Запоминаем нажимаемую Border для последующей обработки
            lastClickedBorder = clickedBorder;
            // The three higher tiers show a warning when the process is absent, but the selection
            // still goes through and nothing blocks the purchase.
            if (lastClickedBorder == border2 || lastClickedBorder == border3 || lastClickedBorder == border4)
            {
                if (!IsDiscordRunning())
                {
                    RootSnackbar.Title = "Не запущен дискорд!";
                    RootSnackbar.Message = "Для получения уникальной роли в указанных пакетах необходим запущенный дискорд!Запустите его и перезапустите лаунчер!";
                    RootSnackbar.Appearance = Wpf.Ui.Common.ControlAppearance.Danger;
                    RootSnackbar.Timeout = 1500;
                    RootSnackbar.Show();
                }
            }

        }
        /// <summary>
        /// Depth-first search of the visual tree that returns the first descendant of type T whose
        /// Name equals childName, or null if none is found. Each node is tested before its
        /// children, so a match nearer the top wins over a deeper one.
        /// </summary>
        private T? FindChild<T>(DependencyObject parent, string childName) where T : DependencyObject
        {
            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T childT && child.GetValue(FrameworkElement.NameProperty).ToString() == childName)
                {
                    return childT;
                }

                T? foundChild = FindChild<T>(child, childName);
                if (foundChild != null)
                    return foundChild;
            }

            return null;
        }
        /// <summary>
        /// Does nothing for a border that is not registered in borderPairs.
        /// </summary>
        private void ResetBordersColor(Border clickedBorder)
        {
            if (borderPairs.TryGetValue(clickedBorder, out var borderPair))
            {
                borderPair.TopBorder.Background = Brushes.Black;
                borderPair.BottomBorder.Background = Brushes.Black;
            }
        }

        /// <summary>
        /// Loaded can fire more than once, for example after navigating back. AddBorderPair's key
        /// check keeps the second run from throwing on a duplicate key.
        /// </summary>
        private void PageLoaded(object sender, RoutedEventArgs e)
        {
            AddBorderPair(border1, topBorder1, bottomBorder1);
            AddBorderPair(border2, topBorder2, bottomBorder2);
            AddBorderPair(border3, topBorder3, bottomBorder3);
            AddBorderPair(border4, topBorder4, bottomBorder4);
        }

        private void AddBorderPair(Border border, Border topBorder, Border bottomBorder)
        {
            if (!borderPairs.ContainsKey(border))
            {
                borderPairs.Add(border, new BorderPair { TopBorder = topBorder, BottomBorder = bottomBorder });
            }
        }

        /// <summary>
        /// Purchase path for this device: it uses DeviceUniqueIdentifier throughout and fills in
        /// placeholders when the user fields are empty. Otherwise it follows the same steps as
        /// OpenDialog_Click.
        /// </summary>
        private async void userBuy(object sender, RoutedEventArgs e)
        {
            friendHWID = "";
            DateTime utcNow = DateTime.UtcNow;
            long timestamp = ((DateTimeOffset)utcNow).ToUnixTimeSeconds();
            // friendHWID was just cleared, so polling later uses this same device identifier.
            OperationID = getOperationId(MainWindow.DeviceUniqueIdentifier + timestamp.ToString());
            List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>
        {
            new KeyValuePair<string, string>("receiver", "RECEIVER_WALLET_ID"),
            new KeyValuePair<string, string>("quickpay-form", "button"),
            new KeyValuePair<string, string>("paymentType", "AC"),
            new KeyValuePair<string, string>("sum", selectedValue.ToString()),
            new KeyValuePair<string, string>("label", MainWindow.DeviceUniqueIdentifier+ ";" + OperationID),
        };
            string apiUrl = "https://api.payments.example/redirect.php";
            // Создайте объект HttpClient
            using (HttpClient client = new HttpClient())
            {
                try
                {
                    // Отправьте POST-запрос с параметрами
                    HttpResponseMessage response = await client.PostAsync(apiUrl, new FormUrlEncodedContent(parameters));

                    if (response.IsSuccessStatusCode)
                    {
                        // Получение строки
                        string redirectUrl = await response.Content.ReadAsStringAsync();

                        // Отображение результата
                        Console.WriteLine("URL редиректа:");
                        Console.WriteLine(redirectUrl);

                        Uri? redirectUri = GetWebUri(redirectUrl);
                        if (redirectUri == null)
                        {
                            Console.WriteLine("Получен некорректный URL редиректа");
                            return;
                        }

                        ProcessStartInfo startInfo = new ProcessStartInfo
                        {
                            FileName = redirectUri.AbsoluteUri,
                            UseShellExecute = true
                        };
                        Process.Start(startInfo);
                        RefreshPayment();

                        using var httpClient = new HttpClient();
                        // URL вашего сервера PHP
                        string serverUrl = "https://api.payments.example/check_valheim.php";

                        // Создайте объект формы с параметрами
                        var formContent = new FormUrlEncodedContent(new[]
                        {
                            new KeyValuePair<string, string>("action", "adduser"),
                            new KeyValuePair<string, string>("user_id",  MainWindow.user_id == "" ? "0000" : MainWindow.user_id),
                            new KeyValuePair<string, string>("user_name",MainWindow.username == "" ? Environment.MachineName : MainWindow.username),
                            new KeyValuePair<string, string>("hwuid", MainWindow.DeviceUniqueIdentifier),
                            new KeyValuePair<string, string>("money", selectedValue.ToString()),
                            new KeyValuePair<string, string>("operation_id", OperationID)
                        });

                        // Отправьте POST-запрос
                        HttpResponseMessage ServerResponse = await httpClient.PostAsync(serverUrl, formContent);
                        ServerResponse.EnsureSuccessStatusCode();
                        Debug.WriteLine("Ид операции: " + OperationID);


                    }
                    else
                    {
                        Console.WriteLine($"Получен некорректный статус код: {response.StatusCode}");
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"Ошибка при отправке запроса: {ex.Message}");
                    RootSnackbar.Title = "Ошибка!";
                    RootSnackbar.Message = "Произошла ошибка: " + ex.Message;
                    RootSnackbar.Appearance = Wpf.Ui.Common.ControlAppearance.Danger;
                    RootSnackbar.Show();
                }
            }
        }
        /// <summary>
        /// Trims surrounding whitespace first, so a body ending in a newline still parses. A
        /// relative path or a non-web scheme such as file returns null.
        /// </summary>
        private static Uri? GetWebUri(string value)
        {
            if (Uri.TryCreate(value.Trim(), UriKind.Absolute, out Uri? uri)
                && (uri.Scheme == Uri.UriSchemeHttps || uri.Scheme == Uri.UriSchemeHttp))
            {
                return uri;
            }
            return null;
        }
        /// <summary>
        /// Computes the MD5 of the UTF-8 bytes and writes it as 32 lowercase hex characters (for
        /// example, bytes AB 01 become "AB-01" and then "ab01"), then keeps the first 15
        /// characters.
        /// </summary>
        public string getOperationId(string input)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] inputBytes = Encoding.UTF8.GetBytes(input);
                byte[] hashBytes = md5.ComputeHash(inputBytes);
                string hash = BitConverter.ToString(hashBytes).Replace("-", "").ToLower();

                // Возвращаем только первые 15 символов хеша
                return hash.Substring(0, 15);
            }
        }
        /// <summary>
        /// The struct is copied out of the dictionary on lookup. Its properties are references to
        /// the same Border objects, so changing Background through the copy still recolours the
        /// page.
        /// </summary>
        public struct BorderPair
        {
            public Border TopBorder { get; set; }
            public Border BottomBorder { get; set; }
        }
        DispatcherTimer countdownTimer;
        /// <summary>
        /// Seconds left in the visible countdown. RefreshPayment resets it to 60 for each new
        /// payment.
        /// </summary>
        private int remainingTime = 60;
        DispatcherTimer checkStatusTimer;

        /// <summary>
        /// Creates fresh timers on each call and attaches the handlers only to the new instances.
        /// </summary>
        private void RefreshPayment()
        {
            // Timers of an earlier payment would keep ticking on the shared counter.
            countdownTimer?.Stop();
            checkStatusTimer?.Stop();
            remainingTime = 60;

            this.payment.Visibility = Visibility.Visible;
            // Инициализация таймера обратного отсчета
            countdownTimer = new DispatcherTimer();
            countdownTimer.Interval = TimeSpan.FromSeconds(1);
            countdownTimer.Tick += CountdownTimer_Tick;
            countdownTimer.Start();
            checkStatusTimer = new DispatcherTimer();
            checkStatusTimer.Interval = TimeSpan.FromSeconds(10);
            checkStatusTimer.Tick += CheckStatusTimer_Tick;
            checkStatusTimer.Start();
        }

        /// <summary>
        /// The first tick shows 59. At zero the method hides the panel, stops only the countdown
        /// timer and reports that no payment was found.
        /// </summary>
        private void CountdownTimer_Tick(object sender, EventArgs e)
        {
            remainingTime--;
            timer.Content = $"Проверка платежа,осталось: {remainingTime} секунд...";

            if (remainingTime <= 0)
            {
                payment.Visibility = Visibility.Collapsed;
                countdownTimer.Stop();
                RootSnackbar.Title = "Ошибка!";
                RootSnackbar.Message = "Не найден успешно проведенный платеж,попробуйте еще раз или напишите администрации.";
                RootSnackbar.Appearance = Wpf.Ui.Common.ControlAppearance.Danger;
                RootSnackbar.Show();
            }
        }
        /// <summary>
        /// Runs every 10 seconds, which gives about six checks within the 60-second countdown. It
        /// asks the server whether the current OperationID has been paid for the chosen identifier.
        /// </summary>
        private async void CheckStatusTimer_Tick(object sender, EventArgs e)
        {

            try
            {
                Debug.WriteLine("Ид операции: " + OperationID);

                String userIdentify = "";
                if (friendHWID.Length > 0)
                {
                    userIdentify = friendHWID;
                }
                else
                {
                    userIdentify = MainWindow.DeviceUniqueIdentifier;
                }
                string apiUrl = "https://api.payments.example/check_valheim.php";
                using (var client = new HttpClient())
                {
                    var formContent = new FormUrlEncodedContent(new[]
                    {
                            new KeyValuePair<string, string>("action", "checkoperation"),
                            new KeyValuePair<string, string>("hwuid", userIdentify),
                            new KeyValuePair<string, string>("operation_id", OperationID)
                        });

                    HttpResponseMessage response = await client.PostAsync(apiUrl, formContent);
                    String resolve = await response.Content.ReadAsStringAsync();
                    Debug.WriteLine(resolve + "|" + response.IsSuccessStatusCode + "");

                    if (response.IsSuccessStatusCode)
                    {
                        string responseString = await response.Content.ReadAsStringAsync();
                        // Only the exact body "true" counts as paid. Any other text, including
                        // "true" with trailing whitespace, leaves both timers running so the next
                        // tick checks again.
                        if (responseString == "true")
                        {
                            // Stops the countdown before showing the result, so the failure
                            // message cannot appear after a success.
                            countdownTimer.Stop();
                            payment.Visibility = Visibility.Collapsed;
                            if (friendHWID.Length > 0)
                            {
                                RootSnackbar.Title = "Успешно!";
                                RootSnackbar.Message = "Платеж успешно оформлен, доступ вашему другу выдан! Приятной игры!";
                                RootSnackbar.Appearance = ControlAppearance.Success;
                            }
                            else
                            {
                                RootSnackbar.Title = "Успешно!";
                                RootSnackbar.Message = "Платеж успешно оформлен, доступ выдан! Приятной игры!";
                                RootSnackbar.Appearance = ControlAppearance.Success;
                            }
                            RootSnackbar.Show();
                            countdownTimer.Stop();
                            checkStatusTimer.Stop();

                        }

                    }
                }
            }
            catch (Exception ex)
            {
                RootSnackbar.Title = "Ошибка!";
                RootSnackbar.Message = "Произошла ошибка: " + ex.Message;
                RootSnackbar.Appearance = Wpf.Ui.Common.ControlAppearance.Info;
                RootSnackbar.Show();
            }

        }

        /// <summary>
        /// Copies the same identifier that the page label shows and that an own-device purchase
        /// sends as "hwuid".
        /// </summary>
        private void copyUid(object sender, MouseButtonEventArgs e)
        {
            Clipboard.SetText(MainWindow.DeviceUniqueIdentifier);
            RootSnackbar.Title = "Скопировано!";
            RootSnackbar.Message = "Ваш UID: " + MainWindow.DeviceUniqueIdentifier + " успешно скопирован в буфер обмена!";
            RootSnackbar.Appearance = Wpf.Ui.Common.ControlAppearance.Info;
            RootSnackbar.Timeout = 1500;
            RootSnackbar.Show();
        }
    }
}
