/*
 * These tests check the launcher's sync helpers against a real ModServer that serves a temporary
 * folder holding one plugin and one config file. Each SyncTests instance builds that folder,
 * starts the server on a fixed localhost port, points ConfigApi.url at it, and removes the folder
 * in Dispose. FileDataTests cover path handling and ExceptByProperty without a server. Static
 * settings and the fixed port are shared, so test parallelization is disabled.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using UpdateServer;
using VRLauncher.Helpers;
using VRLauncher.Properties;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VRLauncher.Tests;

public class SyncTests : IDisposable {
  /// <summary>
  /// xUnit creates a new instance for each test, so every test gets its own fresh folder.
  /// </summary>
  private readonly string folder = Directory.CreateTempSubdirectory("pack").FullName;
  private readonly ModServer server;

  public SyncTests() {
    Directory.CreateDirectory(Path.Combine(folder, "BepInEx", "plugins"));
    Directory.CreateDirectory(Path.Combine(folder, "BepInEx", "config"));
    File.WriteAllText(Path.Combine(folder, "BepInEx", "plugins", "Better UI.dll"), "mod");
    File.WriteAllText(Path.Combine(folder, "BepInEx", "config", "betterui.cfg"), "showItemStars = true");
    server = new ModServer(folder, folder + ".logs");
    server.Start("http://localhost:5091/");
    ConfigApi.url = "http://localhost:5091/";
  }

  public void Dispose() {
    server.Stop();
    Directory.Delete(folder, true);
  }

  /// <summary>
  /// Each line of the list has the form relative path, semicolon, SHA1 hash, as the tests below
  /// rely on.
  /// </summary>
  private static string[] List() => new StreamReader(Utils.GetModsList()).ReadToEnd().Split('\n');

  [Fact]
  public void CountAndListComeFromTheServersFolder() {
    Assert.True(Utils.CheckServer());
    // The count is 2: the plugin and the config file.
    Assert.Equal(2, int.Parse(Utils.GetModsCount()));
    string plugin = Path.Combine(folder, "BepInEx", "plugins", "Better UI.dll");
    Assert.Contains(@"BepInEx\plugins\Better UI.dll;" + Utils.GetSHA1HashFromFile(plugin), List());
  }

  [Fact]
  public void FileChangedAfterListingIsToldApartByItsHash() {
    // Single fails unless exactly one config entry is listed, and index 1 is its hash.
    string[] entry = List().Single(line => line.StartsWith(@"BepInEx\config\")).Split(';');
    string config = Path.Combine(folder, "BepInEx", "config", "betterui.cfg");
    Assert.Equal(entry[1], Utils.GetSHA1HashFromFile(config));

    File.AppendAllText(config, "\nshowItemStars = false");
    Assert.NotEqual(entry[1], Utils.GetSHA1HashFromFile(config));
  }

  [Fact]
  public async Task ListedFileDownloadsFromItsUrl() {
    // The hash is empty because only the URL matters here, and the body must match the "mod" text
    // written in the constructor.
    var file = new FileData(@"BepInEx\plugins\Better UI.dll", "");
    using var client = new HttpClient();
    Assert.Equal("mod", await client.GetStringAsync(file.GetUrl() + "?fileName=Better%20UI.dll&fileCurrent=0&fileTotal=2"));
  }

  [Fact]
  public void ServerThatDoesNotAnswerIsReportedDown() {
    // Nothing listens on port 5092. The next test's constructor resets the URL.
    ConfigApi.url = "http://localhost:5092/";
    Assert.False(Utils.CheckServer());
  }

  [Fact]
  public void UnlockedClearsReadOnlyFlagsUnderBepInEx() {
    string plugin = Path.Combine(folder, "BepInEx", "plugins", "Better UI.dll");
    File.SetAttributes(plugin, FileAttributes.ReadOnly);
    // The trailing separator matches the game-folder format used in FullPathFollowsTheGameFolder.
    Settings.Default.ValheimPath = folder + Path.DirectorySeparatorChar;
    Utils.Unlocked();
    Assert.False(File.GetAttributes(plugin).HasFlag(FileAttributes.ReadOnly));
  }
}

public class FileDataTests {
  [Theory]
  [InlineData(@"BepInEx\config\betterui.cfg", true)]
  [InlineData(@"BepInEx\plugins\config.dll", false)]
  [InlineData(@"BepInEx\configs.txt", false)]
  public void ConfigsAreFilesUnderBepInExConfig(string relativePath, bool isConfig) {
    // The third case shows that a name starting with "config" is not enough.
    Assert.Equal(isConfig, new FileData(relativePath).IsConfig());
  }

  [Fact]
  public void FullPathFollowsTheGameFolder() {
    Settings.Default.ValheimPath = @"D:\Games\Valheim\";
    var file = new FileData(@"BepInEx\plugins\a.dll", "AB12");
    Assert.Equal(@"D:\Games\Valheim\BepInEx\plugins\a.dll", file.GetFullPath());
    Assert.Equal("a.dll", file.GetName());
  }

  [Fact]
  public void ExceptByPropertyKeepsItemsWhoseKeyTheSecondListLacks() {
    var local = new[] { new FileData(@"BepInEx\a.dll"), new FileData(@"BepInEx\old.dll") };
    var server = new[] { new FileData(@"BepInEx\a.dll", "AB12"), new FileData(@"BepInEx\new.dll", "CD34") };
    // a.dll is dropped even though its hash differs, because only the key is compared. new.dll,
    // found only on the server side, never appears.
    Assert.Equal(new[] { @"BepInEx\old.dll" }, local.ExceptByProperty(server, file => file.GetRelativePath()).Select(file => file.GetRelativePath()));
  }
}
