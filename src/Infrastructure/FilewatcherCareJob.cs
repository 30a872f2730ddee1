/*
 * A Quartz job that runs the watcher health check. The attribute keeps a second run from starting
 * while an earlier one is still in progress, for example while it works through a backlog of
 * files. Failures are logged with their inner exception and rethrown, so Quartz records the run as
 * failed.
 */
using System;
using Autofac;
using bnNETWorkflowService.Services;
using Alvedor.bnNETServiceBasics.Infrastructure.Contracts;
using ALVEDOR.Logging;
using Quartz;

namespace bnNETWorkflowService.Infrastructure;

[DisallowConcurrentExecution]
internal class FilewatcherCareJob : IAlvedorJob
{
    private readonly ILogger _logger;
    private readonly FileSystemWatcherService _fileSystemWatcherService;

    public FilewatcherCareJob(ILogger logger, FileSystemWatcherService fileSystemWatcherService)
    {
        _logger = logger;
        _fileSystemWatcherService = fileSystemWatcherService;
    }


    public async System.Threading.Tasks.Task Execute(IJobExecutionContext context)
    {
        _logger.LogTrace($@"{nameof(FilewatcherCareJob)}.{nameof(Execute)}({context})");
        try
        {
            await _fileSystemWatcherService.HealthCare();
        }
        catch (Exception e)
        {
            _logger.LogError(e, e.Message);
            if (e.InnerException != null) _logger.LogError(e.InnerException, @"Innerexception: " + e.InnerException.Message);
            throw;
        }
    }

    public ILifetimeScope LifetimeScope { get; set; }
}
