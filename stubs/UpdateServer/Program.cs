// Stand-in for the pack's update server: dotnet run --project stubs/UpdateServer -- <folder> [log file]
using UpdateServer;

if (args.Length == 0) {
  Console.Error.WriteLine("usage: UpdateServer <folder> [log file]");
  return 1;
}
const string address = "http://localhost:5080/";
new ModServer(Path.GetFullPath(args[0]), args.Length > 1 ? args[1] : "received-logs.txt").Start(address);
Console.WriteLine($"Serving {Path.GetFullPath(args[0])} at {address}; Ctrl+C stops.");
await Task.Delay(Timeout.Infinite);
return 0;
