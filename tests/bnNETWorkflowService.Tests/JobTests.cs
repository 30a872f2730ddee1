/*
 * Runs the service's jobs end to end, each test against a fresh export folder. The tests start the
 * whole program on a thread and stop it by SIGTERM, check the settings the jobs read, and walk the
 * care job through finding, losing and re-finding the folder. They also turn exports into reported
 * events. The component's record keeps growing across tests, so each test looks up its events by a
 * new GUID.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using bnNETWorkflowService.Helpers;
using bnNETWorkflowService.Infrastructure;
using bnNETWorkflowService.Settings;
using Quartz;
using Quartz.Impl;
using Xunit;
using static bnNETWorkflowService.Tests.TestService;

namespace bnNETWorkflowService.Tests;

/// <summary>
/// One test a job of ../shared/JOBS.md.
/// </summary>
public class JobTests
{
    [Fact]
    public async Task StartAndStop()
    {
        // DbOutputPath is obligatory, so the start needs a folder named first.
        NewFolder();
        ClearLog();
        // Main is private and blocks until the service stops, so it is invoked by reflection on a
        // thread of its own.
        var main = new Thread(() => typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static)!
            .Invoke(null, new object[] { Array.Empty<string>() }));
        var started = DateTimeOffset.UtcNow;
        main.Start();
        WaitFor(() => Logged("AlvedorWorkflowService wird gestartet..."));
        IScheduler scheduler = null;
        // The service uses Quartz's default scheduler, found under its standard name; the
        // assignment inside the condition keeps it for the later checks.
        WaitFor(() => (scheduler = SchedulerRepository.Instance.Lookup("DefaultQuartzScheduler"))?.IsStarted == true);

        // The service console and updater jobs run once at the start and leave the scheduler then.
        WaitFor(() => Logged("Service-Konsole") && Logged("Update-Server"));
        var care = (ISimpleTrigger)(await scheduler.GetTriggersOfJob(new JobKey("FilewatcherCareJob", "AlvedorWorkflowService"))).Single();
        Assert.Equal(TimeSpan.FromSeconds(90), care.RepeatInterval);
        // The first run lies no earlier than 3 s after the test began and no later than 3 s from
        // now.
        Assert.InRange(care.StartTimeUtc, started.AddSeconds(3), DateTimeOffset.UtcNow.AddSeconds(3));

        // SIGTERM to this very process reaches the host's handler, which cancels the termination
        // and sets the stop event, so Main returns while the tests live on.
        Process.Start("kill", $"-TERM {Environment.ProcessId}")!.WaitForExit();
        Assert.True(main.Join(TimeSpan.FromSeconds(10)));
        Assert.True(Logged("AlvedorWorkflowService wird beendet..."));
        WaitFor(() => scheduler.IsShutdown);
    }

    [Fact]
    public void Settings()
    {
        string dir = NewFolder();
        // A value set by an earlier test would persist in the config file, so it is removed to get
        // the default.
        SetConfig("FileWatcherCareIntervalSeconds", null);
        var settings = BuildContainer().Resolve<EDiSettings>();
        Assert.Equal(dir + Path.DirectorySeparatorChar, settings.DbOutputPath.Value);
        Assert.Equal(90, settings.FileWatcherCareIntervalSeconds.Value);
    }

    [Fact]
    public async Task WatcherCare()
    {
        string dir = NewFolder();
        // The folder is named in the settings but absent, so the first run can only report it
        // missing.
        Directory.Delete(dir);
        var job = BuildContainer().Resolve<FilewatcherCareJob>();
        await job.Execute(null);
        Assert.True(Logged("not found"));

        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "old.xml.err"), "");
        await job.Execute(null);
        Assert.True(Logged("FileSystemWatcher initialized successfully"));
        Assert.True(Logged("There are 1 files with errors"));

        Directory.Delete(dir, true);
        // Cleared so the later "initialized" check matches only the run after the folder is
        // recreated.
        ClearLog();
        await job.Execute(null);
        Assert.True(Logged("lost!"));

        Directory.CreateDirectory(dir);
        await job.Execute(null);
        Assert.True(Logged("FileSystemWatcher initialized successfully"));
    }

    [Fact]
    public async Task FilesAlreadyThere()
    {
        string dir = NewFolder();
        string id = Guid.NewGuid().ToString("N");
        string file = WriteXml(Path.Combine(dir, "export.xml"), id);
        await BuildContainer().Resolve<FilewatcherCareJob>().Execute(null);
        Assert.NotNull(Reported(id));
        Assert.False(File.Exists(file));
    }

    [Fact]
    public async Task NewFiles()
    {
        string dir = NewFolder();
        await BuildContainer().Resolve<FilewatcherCareJob>().Execute(null);
        string id = Guid.NewGuid().ToString("N");
        string file = Path.Combine(dir, "export.xml");
        // Written elsewhere and moved in, so the watcher sees a complete file at once; the wait
        // allows about ten seconds.
        File.Move(WriteXml(Path.GetTempFileName(), id), file);
        WaitFor(() => Reported(id) != null && !File.Exists(file));
    }

    [Fact]
    public async Task XmlFileBecomesReportedEvents()
    {
        string dir = NewFolder();
        string first = Guid.NewGuid().ToString("N"), second = Guid.NewGuid().ToString("N");
        string file = Path.Combine(dir, "export.xml");
        File.WriteAllText(file, "<Ereignisse>" +
            Ereignis(first, "<Vorgangsnummer2>3</Vorgangsnummer2><Anlagenart>2</Anlagenart>") + Ereignis(second) + "</Ereignisse>");
        await BuildContainer().Resolve<AktivitaetenCreator>().EreignisAktivitaetenAusXmlErzeugenAsync(file);

        // " projekt " maps to Projekt and Anlagenart 2 to Anlage; the placeholder's Kuerzel and
        // Wert are trimmed and joined with "=".
        Assert.Equal($"Ereignis={first}; Vorgang=Projekt; VorgangsNr=P-1; VorgangsNr2=3; AnlagenArt=Anlage; Adresse=10023; " +
                     "BenutzerId=MUE; Platzhalter=KD=Meier", Reported(first));
        // Without those two elements, VorgangsNr2 stays empty and AnlagenArt is None.
        Assert.Equal($"Ereignis={second}; Vorgang=Projekt; VorgangsNr=P-1; VorgangsNr2=; AnlagenArt=None; Adresse=10023; " +
                     "BenutzerId=MUE; Platzhalter=KD=Meier", Reported(second));
        Assert.False(File.Exists(file));
    }
}
