// Stand-in for the pack's update server. Everything it answers comes from the folder it serves:
// a status answer, the number of files, the list ("relative\path;SHA1" a line, backslashes), each
// file under files/<relative/path> (query values ignored), and it appends posted logs to a file.
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace UpdateServer;

public class ModServer(string folder, string logFile) {
  private readonly HttpListener listener = new();

  public void Start(string prefix) {
    listener.Prefixes.Add(prefix);
    listener.Start();
    Task.Run(async () => {
      while (listener.IsListening) {
        HttpListenerContext context;
        try {
          context = await listener.GetContextAsync();
        } catch (Exception ex) when (ex is HttpListenerException or ObjectDisposedException) {
          return;
        }
        _ = Task.Run(() => Answer(context));
      }
    });
  }

  public void Stop() => listener.Close();

  private void Answer(HttpListenerContext context) {
    string path = Uri.UnescapeDataString(context.Request.Url!.AbsolutePath.TrimStart('/'));
    string[] files = Directory.GetFiles(folder, "*", SearchOption.AllDirectories);
    byte[]? body = null;
    if (path == "status") {
      body = Encoding.UTF8.GetBytes("OK");
    } else if (path == "count") {
      body = Encoding.UTF8.GetBytes(files.Length.ToString());
    } else if (path == "list") {
      body = Encoding.UTF8.GetBytes(string.Join("\n", files.Select(file =>
        Path.GetRelativePath(folder, file).Replace(Path.DirectorySeparatorChar, '\\') + ";" + Convert.ToHexString(SHA1.HashData(File.ReadAllBytes(file))))));
    } else if (path.StartsWith("files/") && File.Exists(Path.Combine(folder, path["files/".Length..]))) {
      body = File.ReadAllBytes(Path.Combine(folder, path["files/".Length..]));
    } else if (path == "logs" && context.Request.HttpMethod == "POST") {
      using var reader = new StreamReader(context.Request.InputStream);
      var form = HttpUtility.ParseQueryString(reader.ReadToEnd());
      lock (this) File.AppendAllText(logFile, $"{DateTime.Now:u} {form["hwid"]}\n{form["logs"]}\n");
      body = Encoding.UTF8.GetBytes("OK");
    }
    context.Response.StatusCode = body == null ? 404 : 200;
    if (body != null) context.Response.OutputStream.Write(body);
    context.Response.Close();
  }
}
