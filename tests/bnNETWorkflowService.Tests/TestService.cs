using System;
using System.Collections.Concurrent;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using ALVEDOR.Logging.Contracts;
using Autofac;
using NLog;
using NLog.Targets;
using Xunit;

// The tests share the settings, NLog and Quartz's default scheduler.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace bnNETWorkflowService.Tests;

/// <summary>
/// The service as Program builds it, against an export folder of the test's own.
/// </summary>
internal static class TestService
{
    /// <summary>
    /// What the workflow event component's stand-in records, beside its DLL.
    /// </summary>
    public static readonly string Record = Path.Combine(AppContext.BaseDirectory, "bnNETWFlowEreignis.txt");

    /// <summary>
    /// The log's messages; the service writes them from its own threads while a test reads them.
    /// </summary>
    private static readonly ConcurrentQueue<string> Log = new();

    static TestService()
    {
        // The logger sets NLog up when the first one is made; the test's target joins after that.
        new NLogLogger(nameof(TestService));
        LogManager.Configuration.AddRuleForAllLevels(new MethodCallTarget(nameof(TestService), (e, _) => Log.Enqueue(e.FormattedMessage)));
        LogManager.ReconfigExistingLoggers();
    }

    public static void SetConfig(string key, string value)
    {
        var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
        config.AppSettings.Settings.Remove(key);
        if (value != null) config.AppSettings.Settings.Add(key, value);
        config.Save();
        ConfigurationManager.RefreshSection("appSettings");
    }

    /// <summary>
    /// A new export folder, named in the settings.
    /// </summary>
    public static string NewFolder()
    {
        string dir = Directory.CreateTempSubdirectory().FullName;
        SetConfig("DbOutputPath", dir);
        return dir;
    }

    public static IContainer BuildContainer()
    {
        ClearLog();
        return (IContainer)typeof(Program).GetMethod("BuildContainer", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, null);
    }

    public static bool Logged(string part) => Log.Any(l => l.Contains(part));

    public static void ClearLog() => Log.Clear();

    public static string Reported(string id) =>
        File.Exists(Record) ? File.ReadLines(Record).FirstOrDefault(l => l.StartsWith($"Ereignis={id};")) : null;

    public static void WaitFor(Func<bool> condition)
    {
        for (int i = 0; i < 100 && !condition(); i++) Thread.Sleep(100);
        Assert.True(condition());
    }

    /// <summary>
    /// Writes an export of one event with the given ID; extra elements go into the event.
    /// </summary>
    public static string WriteXml(string path, string id, string extra = "")
    {
        File.WriteAllText(path, $"<Ereignisse>{Ereignis(id, extra)}</Ereignisse>");
        return path;
    }

    public static string Ereignis(string id, string extra = "") =>
        $"<Ereignis><ID>{id}</ID><Mandant>1</Mandant><Vorgang> projekt </Vorgang><Vorgangsnummer>P-1</Vorgangsnummer>" +
        $"<Adresse>10023</Adresse><Benutzerid>MUE</Benutzerid>{extra}<Platzhalter><P><PlatzhalterID>1</PlatzhalterID>" +
        "<Kuerzel> KD </Kuerzel><Wert> Meier </Wert></P></Platzhalter></Ereignis>";
}
