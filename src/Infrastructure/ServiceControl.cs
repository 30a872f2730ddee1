/*
 * Topshelf start and stop hooks. Start builds a Quartz scheduler, schedules the watcher
 * health-check job alongside the service-console and updater jobs, and then starts the scheduler.
 * Stop shuts the scheduler down and relies on Start having created it.
 */
using System;
using Autofac;
using bnNETWorkflowService.Services;
using bnNETWorkflowService.Settings;
using Alvedor.bnNETServiceBasics.Infrastructure;
using Alvedor.bnNETServiceBasics.Settings.Contracts;
using ALVEDOR.Logging;
using Quartz;
using Quartz.Impl;
using Quartz.Spi;
using Topshelf;
using ILogger = ALVEDOR.Logging.ILogger;

namespace bnNETWorkflowService.Infrastructure;

class ServiceControl : Topshelf.ServiceControl
{
    private readonly ILogger _logger;
    private readonly IJobFactory _jobFactory;
    private readonly IWindowsServiceSettings _windowsServiceSettings;
    private readonly EDiSettings _eDiSettings;
    private readonly ServiceConsoleDataServiceControl _serviceConsoleDataServiceControl;
    private readonly UpdateServiceControl _updateServiceControl;

    private IScheduler _sched;

    public ServiceControl(ILogger logger, IJobFactory jobFactory, IWindowsServiceSettings windowsServiceSettings
                         , EDiSettings eDiSettings, ServiceConsoleDataServiceControl serviceConsoleDataServiceControl
                         , UpdateServiceControl updateServiceControl)
    {
        _logger = logger;
        _jobFactory = jobFactory;
        _windowsServiceSettings = windowsServiceSettings;
        _eDiSettings = eDiSettings;
        _serviceConsoleDataServiceControl = serviceConsoleDataServiceControl;
        _updateServiceControl = updateServiceControl;
    }

    public bool Start(HostControl hostControl)
    {
        _logger.LogTrace($"{nameof(ServiceControl)}.{nameof(Start)}({hostControl})");

        _logger.LogInfo(_windowsServiceSettings.ServiceName + " wird gestartet...");

        ISchedulerFactory sf = new StdSchedulerFactory();
        _sched = sf.GetScheduler().Result;
        // The default Quartz factory needs a parameterless constructor, which FilewatcherCareJob
        // lacks, so the injected factory builds the jobs instead.
        _sched.JobFactory = _jobFactory;

        IJobDetail jobDetail = JobBuilder.Create<FilewatcherCareJob>()
            .WithIdentity("FilewatcherCareJob", TextKonstanten.ProgramName)
            .Build();

        // The first health check fires 3 seconds after start, so the file watcher only comes up
        // then. After that it repeats every FileWatcherCareIntervalSeconds; with the default of 90
        // it runs at 3 s, 93 s, 183 s and so on.
        ITrigger trigger = TriggerBuilder.Create()
            .StartAt(DateTimeOffset.Now.AddSeconds(3))
            .WithSimpleSchedule(x => x
                .WithIntervalInSeconds(_eDiSettings.FileWatcherCareIntervalSeconds.Value)
                .RepeatForever())
            .Build();

        _sched.ScheduleJob(jobDetail, trigger);

        _serviceConsoleDataServiceControl.Schedule(_sched, TextKonstanten.ProgramName);
        // Blocks until the updater job is scheduled, and the scheduler is started only after all
        // three jobs are registered.
        _updateServiceControl.ScheduleAsync(_sched, TextKonstanten.ProgramName).Wait();

        _sched.Start();

        return true;
    }

    public bool Stop(HostControl hostControl)
    {
        _logger.LogTrace($"{nameof(ServiceControl)}.{nameof(Stop)}({hostControl})");

        _logger.LogInfo(_windowsServiceSettings.ServiceName + " wird beendet...");
        _sched.Shutdown();
        return true;
    }
}
