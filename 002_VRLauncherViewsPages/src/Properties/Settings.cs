/*
 * The user's settings, kept between runs in a file of the user's own application data.
 */
using System;
using System.IO;
using System.Text.Json;

namespace VRLauncher.Properties
{
    public sealed class Settings
    {
        private static readonly string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "VRLauncher", "settings.json");

        public static Settings Default { get; } = File.Exists(file) ? JsonSerializer.Deserialize<Settings>(File.ReadAllText(file)) : new Settings();

        /// <summary>
        /// The game folder, with its trailing separator.
        /// </summary>
        public string ValheimPath { get; set; } = "";

        /// <summary>
        /// Keeps the user's own edits of mod configs when the sync finds them changed.
        /// </summary>
        public bool saveConfigs { get; set; }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, JsonSerializer.Serialize(this));
        }
    }
}
