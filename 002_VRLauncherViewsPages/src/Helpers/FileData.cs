/*
 * One file of the pack, by its path relative to the game folder as the update server lists it
 * ("BepInEx\plugins\x.dll"), with its SHA1 hash when it came from the server's list.
 */
using System;
using System.IO;
using System.Linq;
using VRLauncher.Properties;

namespace VRLauncher.Helpers
{
    public class FileData
    {
        private readonly string relativePath;
        private readonly string hash;

        public FileData(string relativePath, string hash = "")
        {
            this.relativePath = relativePath;
            this.hash = hash;
        }

        public string GetRelativePath() => relativePath;

        public string GetHash() => hash;

        public string GetName() => relativePath.Substring(relativePath.LastIndexOf('\\') + 1);

        public string GetFullPath() => Settings.Default.ValheimPath + relativePath;

        public string GetUrl() => ConfigApi.url + "files/" + string.Join("/", relativePath.Split('\\').Select(Uri.EscapeDataString));

        public bool IsConfig() => relativePath.StartsWith(@"BepInEx\config\", StringComparison.OrdinalIgnoreCase);

        public void Delete() => File.Delete(GetFullPath());
    }
}
