// Starts the stand-ins of stubs/, each one only when its port is given:
//   --sql-port P --sql-login L --sql-password W --sql-scripts DIR   stand-in for SQL Server (SqlServerStandIn.cs)
//   --api-port P --api-key K --api-data DIR                         replacement for the PelvaRix web API (WebStandIns.cs)
//   --ged-port P --ged-login L --ged-password W --ged-data DIR      replacement for the GED (Eukles) (WebStandIns.cs)
//   --ged-url URL                                                   GED address that the API hands out (default: the GED above)
//   --update-port P --update-folder DIR                             replacement for the update server (WebStandIns.cs)
// Everything listens on 127.0.0.1 only. "ready" is printed once all are listening.
using Stubs;

var options = new Dictionary<string, string>();
for (int i = 0; i + 1 < args.Length; i += 2)
    options[args[i].TrimStart('-')] = args[i + 1];
string Option(string name) => options.TryGetValue(name, out var value) ? value : null;

if (Option("sql-port") != null)
    new SqlServerStandIn(Option("sql-login"), Option("sql-password"), Option("sql-scripts")).Start(int.Parse(Option("sql-port")));

var apps = new List<WebApplication>();
string gedUrl = Option("ged-url") ?? $"http://127.0.0.1:{Option("ged-port")}/";
if (Option("api-port") != null)
    apps.Add(WebStandIns.Api(int.Parse(Option("api-port")), Option("api-key"), Option("api-data"), gedUrl, Option("ged-login"), Option("ged-password")));
if (Option("ged-port") != null)
    apps.Add(WebStandIns.Ged(int.Parse(Option("ged-port")), Option("ged-login"), Option("ged-password"), Option("ged-data")));
if (Option("update-port") != null)
    apps.Add(WebStandIns.Update(int.Parse(Option("update-port")), Option("update-folder")));
foreach (var app in apps)
    await app.StartAsync();
Console.WriteLine("ready");
// Ctrl+C (or SIGTERM) stops the web stand-ins, and the program with them.
if (apps.Count == 0)
    Thread.Sleep(Timeout.Infinite);
foreach (var app in apps)
    await app.WaitForShutdownAsync();
