/*
 * The update server's calls, file hashes, the shared log and the game folder checks that the
 * dashboard's sync rests on.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using VRLauncher.Properties;
using VRLauncher.Views.Pages;

namespace VRLauncher.Helpers
{
    public static class Utils
    {
        private static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        /// <summary>
        /// Called while the window opens, so an unreachable server gives up after a few seconds.
        /// </summary>
        public static bool CheckServer()
        {
            try
            {
                return client.GetAsync(ConfigApi.url + "status", new CancellationTokenSource(TimeSpan.FromSeconds(3)).Token).GetAwaiter().GetResult().IsSuccessStatusCode;
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException)
            {
                return false;
            }
        }

        public static bool CheckGameVersion()
        {
            string exe = Path.Combine(Settings.Default.ValheimPath, "valheim.exe");
            return File.Exists(exe) && FileVersionInfo.GetVersionInfo(exe).ProductVersion == ConfigApi.valheim_dll_ver;
        }

        public static string GetModsCount() => client.GetStringAsync(ConfigApi.url + "count").GetAwaiter().GetResult();

        /// <summary>
        /// One "relative\path;SHA1" a line.
        /// </summary>
        public static Stream GetModsList() => new MemoryStream(client.GetByteArrayAsync(ConfigApi.url + "list").GetAwaiter().GetResult());

        public static string GetSHA1HashFromFile(string path)
        {
            using FileStream stream = File.OpenRead(path);
            return Convert.ToHexString(SHA1.HashData(stream));
        }

        public static void LogMessage(string message) => LogsPage.logs.Add($"[{DateTime.Now:HH:mm:ss}] {message}");

        /// <summary>
        /// Clears the read-only flag of every file under the game's BepInEx folder, so that the sync
        /// can delete and replace them.
        /// </summary>
        public static void Unlocked()
        {
            string bepInEx = Path.Combine(Settings.Default.ValheimPath, "BepInEx");
            if (!Directory.Exists(bepInEx))
                return;
            foreach (string file in Directory.EnumerateFiles(bepInEx, "*", SearchOption.AllDirectories))
                File.SetAttributes(file, File.GetAttributes(file) & ~FileAttributes.ReadOnly);
        }
    }
}
