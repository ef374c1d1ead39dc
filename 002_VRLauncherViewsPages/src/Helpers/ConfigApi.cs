namespace VRLauncher.Helpers
{
    public static class ConfigApi
    {
        /// <summary>
        /// The update server. By default this machine, where the stand-in in stubs/UpdateServer listens.
        /// </summary>
        public static string url = "http://localhost:5080/";

        /// <summary>
        /// The game version the pack is built for; the mod's start menu requires the same one.
        /// </summary>
        public const string valheim_dll_ver = "0.217.14";

        public const string youtube = "https://www.youtube.com/channel/EXAMPLE_CHANNEL_ID";
        public const string discord = "https://modpack-site.example/";
        public const string vk = "https://github.com/example-user/example-modpack";

        /// <summary>
        /// The pack's Discord application, whose rich presence client reports the user.
        /// </summary>
        public const string discord_app_id = "EXAMPLE_DISCORD_APP_ID";
    }
}
