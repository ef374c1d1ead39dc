/*
 * Drives the launcher's main page. One click checks the game path, the game version and the
 * server, then syncs the mod files and starts the game. The sync runs in a fixed order over four
 * shared lists. First it collects the local files under the mod folders and reads the server's
 * "name;hash" list. Then it deletes local files the server lacks, and queues server files that are
 * missing or fail the SHA1 check. Queued files are downloaded one at a time while two progress
 * bars update. When the game process exits, the UI and all lists are reset, so the next click
 * starts from empty.
 */
using VRLauncher.ViewModels;
using Wpf.Ui.Common.Interfaces;
using System.Diagnostics;
using System.IO;
using System.Windows;
using VRLauncher.Helpers;
using VRLauncher.Properties;
using System.Net;
using System.ComponentModel;
using System;
using System.Threading.Tasks;
using System.Threading;
using System.Linq;
using System.IO.Compression;
using System.Windows.Threading;
using System.Windows.Controls;
using VRLauncher.Views.Windows;
using System.Collections.Generic;
using System.ComponentModel.Design;

namespace VRLauncher.Views.Pages
{
    public partial class DashboardPage : INavigableView<DashboardViewModel>
    {
        public DashboardViewModel ViewModel { get; }

        /// <summary>
        /// Number of entries the server reports. It is the denominator of the check progress and is
        /// sent with each download request; it is reset to 0 when the game exits.
        /// </summary>
        private int totalCount = 0;
        /// <summary>
        /// These lists carry data between the steps of one sync run: each step reads what earlier
        /// steps filled. Only the game's exit handler clears them, so running the steps again
        /// without that reset would add duplicate entries.
        /// </summary>
        public List<FileData> local_files = new List<FileData>();
        public List<FileData> server_files = new List<FileData>();
        public List<FileData> delete_files = new List<FileData>();
        public List<FileData> update_files = new List<FileData>();

        public DashboardPage(DashboardViewModel viewModel)
        {
            ViewModel = viewModel;
            InitializeComponent();

            // Checked once at construction, so the play button starts disabled while the server
            // cannot be reached.
            if (!Utils.CheckServer())
            {
                FileProgress.Content = "Обновление недоступно. Временные проблемы с сервером";
                play.IsEnabled = false;
            }
        }
        private void checkAndUPD(object sender, RoutedEventArgs e)
        {
            // проверка путей к игре
            if (Settings.Default.ValheimPath.Length < 1) {
                FileProgress.Content = "Пожалуйста укажите путь к игре в настройках";
                return;
            }
            if (!Directory.Exists(Settings.Default.ValheimPath))
            {
                FileProgress.Content = "Некорректный путь к игре!";
                return;
            }

            if (!Utils.CheckGameVersion())
            {
                FileProgress.Content = "Сборка несовместима с текущей версией игры. Пожалуйста установите " + ConfigApi.valheim_dll_ver;
                return;
            }

            // If the server is down after the path and version checks pass, the game is launched
            // with whatever mods are installed and the sync is skipped.
            if (!Utils.CheckServer())
            {
                FileProgress.Content = "Обновление недоступно. Временные проблемы с сервером";
                Utils.Unlocked();
                StartGame();
                return;
            }

            // Проверка файлов
            GetLocalFiles();
            // GetDeletedFiles compares the local and server lists, so GetLocalFiles and
            // GetServerFiles must both have run before it.
            GetServerFiles();
            GetDeletedFiles();
            DeleteFiles();
            GetUpdatedFiles();

            LoadingFile.Value = 100;

            // Анализ изменений
            if (local_files.Count == 0) SumProgress.Content = "Будет скачено файлов: " + update_files.Count;
            else if (update_files.Count == 0) SumProgress.Content = "Все файлы обновлены!";
            else SumProgress.Content = $"Будет скачено файлов: {update_files.Count}";

            // UpdateFiles is async void and returns at its first await, so this handler finishes
            // while the downloads go on; UpdateFiles disables the play button to block a second
            // run.
            UpdateFiles();
        }

        /// <summary>
        /// UseShellExecute lets the system hand the configured value to its default handler;
        /// failures are only written to the console.
        /// </summary>
        private void OpenYoutube(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start(new ProcessStartInfo { FileName = ConfigApi.youtube, UseShellExecute = true });
            }
            catch (Exception ex)
            {
                Console.WriteLine("Ошибка при открытии браузера: " + ex.Message);
            }
        }
        private void OpenDiscord(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start(new ProcessStartInfo { FileName = ConfigApi.discord, UseShellExecute = true });
            }
            catch (Exception ex)
            {
                Console.WriteLine("Ошибка при открытии браузера: " + ex.Message);
            }
        }
        private void OpenVK(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start(new ProcessStartInfo { FileName = ConfigApi.vk, UseShellExecute = true });
            }
            catch (Exception ex)
            {
                Console.WriteLine("Ошибка при открытии браузера: " + ex.Message);
            }
        }


        /// <summary>
        /// Expects ValheimPath to end with a directory separator, because the names are appended to
        /// it directly. Folders are walked recursively, single files are added if they exist, and
        /// missing entries are skipped.
        /// </summary>
        public void GetLocalFiles()
        {
            // Список папок для проверки
            List<string> pathList = new List<string>
            {
                Settings.Default.ValheimPath + @"BepInEx\",
                Settings.Default.ValheimPath + @"doorstop_libs\",
                Settings.Default.ValheimPath + @"unstripped_corlib\",
                Settings.Default.ValheimPath + @"doorstop_config.ini",
                Settings.Default.ValheimPath + @"start_game_bepinex.sh",
                Settings.Default.ValheimPath + @"start_server_bepinex.sh",
                Settings.Default.ValheimPath + @"winhttp.dll",
            };

            pathList.ForEach(path => { GetLocalFiles(path); });
        }

        public void GetLocalFiles(string path)
        {
            if (File.Exists(path))
            {
                // Splitting on the game path and taking the second part gives the text after its
                // first occurrence, e.g. ValheimPath "D:\V\" and "D:\V\BepInEx\a.dll" give
                // "BepInEx\a.dll".
                string rel_path = path.Split(Settings.Default.ValheimPath)[1];
                local_files.Add(new FileData(rel_path));
            }
            else if (Directory.Exists(path))
            {
                foreach (string filePath in Directory.GetFiles(path))
                {
                    string rel_path = filePath.Split(Settings.Default.ValheimPath)[1];

                    local_files.Add(new FileData(rel_path));

                }
                foreach (string directoryPath in Directory.GetDirectories(path))
                {
                    GetLocalFiles(directoryPath);
                }
            }
        }

        public void GetServerFiles()
        {
            int fileCounter = 0;
            totalCount = int.Parse(Utils.GetModsCount());
            using (StreamReader reader = new StreamReader(Utils.GetModsList()))
            {
                using (StringReader sr = new StringReader(reader.ReadToEnd()))
                {
                    string line;

                    while ((line = sr.ReadLine()) != null)
                    {
                        // Each line of the server list has the form "name;hash", with the hash in
                        // the second field.
                        string[] fields = line.Split(';');
                        string fileName = fields[0];
                        string hash = fields[1];
                        var file = new FileData(fileName, hash);

                        // Entries whose resolved path lands outside the game folder are logged and
                        // skipped, but they still count toward progress.
                        if (!IsInsideGameFolder(file.GetFullPath()))
                        {
                            Utils.LogMessage("Пропущен файл " + fileName);
                            fileCounter++;
                            continue;
                        }

                        // Integer percentage of entries handled so far, e.g. 3 of 12 gives 300 /
                        // 12 = 25.
                        int launcherPercent = (100 * fileCounter) / totalCount;
                        SumProgress.Dispatcher.Invoke(() => SumProgress.Content = "Получание файлов с сервера: " + file.GetName() + " - " + launcherPercent + "%", DispatcherPriority.Background);
                        LoadingFile.Dispatcher.Invoke(() => LoadingFile.Value = launcherPercent, DispatcherPriority.Background);

                        server_files.Add(new FileData(fileName, hash));

                        fileCounter++;
                    }
                }
            }
            Utils.Unlocked();
        }

        /// <summary>
        /// The separator added to the base stops a sibling folder from matching by prefix: with
        /// base "C:\Games\V\", "C:\Games\V2\x.dll" fails. GetFullPath resolves ".." segments first,
        /// so "BepInEx\..\..\x" is rejected too. The comparison ignores case.
        /// </summary>
        private static bool IsInsideGameFolder(string fullPath)
        {
            string basePath = Path.GetFullPath(Settings.Default.ValheimPath);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                basePath += Path.DirectorySeparatorChar;
            return Path.GetFullPath(fullPath).StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        public void GetDeletedFiles()
        {
            // Local and server entries are matched by their GetRelativePath value; local entries
            // with no server match are marked for deletion.
            delete_files = local_files.ExceptByProperty(server_files, x => x.GetRelativePath()).ToList();
                
        }

        public void DeleteFiles()
        {
            foreach (FileData file in delete_files)
            {
                file.Delete();
                Utils.LogMessage("Удален файл " + file.GetRelativePath()); 
            }
        }
        /// <summary>
        /// Queues a server entry when its file is missing or its SHA1 differs from the listed hash.
        /// A differing file is kept as it is when it is a config and the saveConfigs setting is on,
        /// so local config edits survive updates. Queued entries are rebuilt from the relative path
        /// alone.
        /// </summary>
        public void GetUpdatedFiles()
        {
            int fileCounter = 0;
            foreach (FileData file in server_files) 
            {
                // Same progress math as in GetServerFiles, counted over the server entries.
                int launcherPercent = (100 * fileCounter) / totalCount;
                SumProgress.Dispatcher.Invoke(() => SumProgress.Content = "Проверка файлов: " + file.GetName() + " - " + launcherPercent + "%", DispatcherPriority.Background);
                LoadingFile.Dispatcher.Invoke(() => LoadingFile.Value = launcherPercent, DispatcherPriority.Background);
                fileCounter++;

                // Проверка пути + доб в массив + уточнение возможных индивидуальных настроек
                if (!File.Exists(file.GetFullPath())) 
                { 
                    update_files.Add(new FileData(file.GetRelativePath())); 
                }

                else 
                {
                    // проверка hashsum
                    if (file.GetHash() != Utils.GetSHA1HashFromFile(file.GetFullPath()))
                    {
                        if (Settings.Default.saveConfigs && file.IsConfig())
                        {
                            continue;
                        }
                        else update_files.Add(new FileData(file.GetRelativePath()));
                    }
                    else
                    {
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// Downloads run strictly one at a time. Each existing file is deleted first, and for a
        /// missing file its folder is created so DownloadFileAsync has a target.
        /// </summary>
        public async void UpdateFiles() 
        {
            int amountUpdated = 0;
            play.IsEnabled = false;
            foreach (FileData file in update_files)
            {
                String output = null;
                Exception error = null;
                string path = file.GetFullPath();
                
                
                
                // Проверка корректности папки
                if (!File.Exists(path))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                }
                else
                {
                    File.Delete(file.GetFullPath());
                }

                using (WebClient client = new WebClient())
                {
                    // нам надо было скачать файл, поэтому юзаем downloadfileasync
                    // заодно покажем размер скачиваемого файла
                    client.DownloadFileCompleted += new AsyncCompletedEventHandler((sender, e) =>
                    {
                        error = e.Error;
                        output = e.ToString();
                    });
                    // WebClient appends these values to the request, and DownloadProgressChanged
                    // reads them back to label the file and place the bar.
                    client.QueryString.Add("fileName", file.GetName());
                    client.QueryString.Add("fileCurrent", amountUpdated.ToString());
                    client.QueryString.Add("fileTotal", totalCount.ToString());
                    client.DownloadProgressChanged += DownloadProgressChanged;
                    client.DownloadFileAsync(new Uri(file.GetUrl()), path);
                    
                    // Awaiting a short delay keeps the UI thread free to handle progress events
                    // until the completion handler sets output.
                    while (output == null)
                    {
                        await Task.Delay(1);
                    }


                }
                // A failed or cancelled download ends the sync without starting the game; the reset
                // re-enables the play button for another try.
                if (error != null)
                {
                    Utils.LogMessage("Ошибка скачивания файла " + file.GetRelativePath() + ": " + error.Message);
                    ResetPage(this, EventArgs.Empty);
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => FileProgress.Content = "Не удалось скачать файл " + file.GetName()));
                    return;
                }
                Utils.LogMessage("Скачен файл " + file.GetRelativePath());
                amountUpdated++;
            }
            // These ModsData folders are created after every sync whose downloads all succeed,
            // even when nothing was downloaded.
            Directory.CreateDirectory(Path.Combine(Settings.Default.ValheimPath, "ModsData"));
            Directory.CreateDirectory(Path.Combine(Settings.Default.ValheimPath, "ModsData", "QuickStack"));
            Directory.CreateDirectory(Path.Combine(Settings.Default.ValheimPath, "ModsData", "ServerSideMap"));
            Directory.CreateDirectory(Path.Combine(Settings.Default.ValheimPath, "ModsData", "VL"));
            FileProgress.Content = "Сборка успешно скачана!";
            FCheck.Value = 100;

            StartGame();

        }


        /// <summary>
        /// Integer division truncates, e.g. (100 * 2) / 3 gives 66.
        /// </summary>
        public int GetBarPercentage(int current, int total)
        {
            // 100 * current / total
            return (100 * current) / total;
        }


        /// <summary>
        /// FCheck counts files, not bytes: it shows how many files came before this one out of the
        /// queued count, so the 2nd of 4 files (fileCurrent 1) shows 25. Sizes are converted from
        /// bytes to megabytes, so 5,242,880 bytes reads "5.00 МБ".
        /// </summary>
        public void DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            string fileName = ((WebClient)sender).QueryString["fileName"];
            string fileCurrent = ((WebClient)sender).QueryString["fileCurrent"];
            // Takes the total from the queued list, not from the fileTotal query value.
            string fileTotal = update_files.Count.ToString();
            int barPercentage = GetBarPercentage(int.Parse(fileCurrent), int.Parse(fileTotal));
            FCheck.Value = barPercentage;
            string fileSize = (Convert.ToDouble(e.BytesReceived) / 1024 / 1024).ToString("0.00") + " МБ" + "  /  " +
                              (Convert.ToDouble(e.TotalBytesToReceive) / 1024 / 1024).ToString("0.00") + " МБ";                       
            FileProgress.Content = $"Файл: {fileName}    ({fileSize})";
        }
        /// <summary>
        /// Runs on the UI thread, so each two-second sleep freezes the window before valheim.exe in
        /// the game folder is started.
        /// </summary>
        public void StartGame()
        {
            Utils.Unlocked();
            Thread.Sleep(2000);
            // Получаем путь к папке с игрой
            string valheimPath = Settings.Default.ValheimPath;

            // Указываем имя файла, который нужно запустить
            string fileName = "valheim.exe";

            // Получаем полный путь к файлу
            string filePath = Path.Combine(valheimPath, fileName);

            // Создаем новый объект ProcessStartInfo и настраиваем его параметры
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.FileName = filePath;
            startInfo.WindowStyle = ProcessWindowStyle.Normal;
            // The Process is created with EnableRaisingEvents so that Exited fires. That event
            // comes on a worker thread, so the reset goes through the dispatcher before it touches
            // controls.
            startInfo.CreateNoWindow = false;

            // Создаем новый объект Process и назначаем ему настроенный объект ProcessStartInfo
            Process process = new Process { StartInfo = startInfo, EnableRaisingEvents = true };

            // Добавляем обработчик события, который будет выполняться после закрытия процесса
            process.Exited += (sender, e) =>
            {
                // Обновляем пользовательский интерфейс
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                {
                    // Включаем кнопку
                    play.IsEnabled = true;
                    // Обновляем пользовательский интерфейс
                    FileProgress.Content = "";
                    SumProgress.Content = "";
                    FCheck.Value = 0;
                    LoadingFile.Value = 0;

                    // Clearing matters because the next click appends to these lists; stale
                    // entries would otherwise be compared and downloaded again.
                    totalCount = 0;
                    local_files.Clear();
                    server_files.Clear();
                    delete_files.Clear();
                    update_files.Clear();
                }));
            };
            // Запускаем процесс
            Utils.Unlocked();
            Thread.Sleep(2000);
            process.Start();
        }
        /// <summary>
        /// Does the same UI and list reset as the game's Exited handler, with a signature that fits
        /// an EventHandler.
        /// </summary>
        private void ResetPage(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                // Включаем кнопку
                play.IsEnabled = true;
                // Обновляем пользовательский интерфейс
                FileProgress.Content = "";
                SumProgress.Content = "";
                FCheck.Value = 0;
                LoadingFile.Value = 0;

                totalCount = 0;
                local_files.Clear();
                server_files.Clear();
                delete_files.Clear();
                update_files.Clear();
            }));
        }
    }
}
