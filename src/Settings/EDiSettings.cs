/*
 * Holds the two settings the service needs and creates and handles each in the constructor. As a
 * result, DbOutputPath already carries its trailing separator, and the interval has gone through
 * its handling, before any other code reads them.
 */
using bnNETWorkflowService.Settings.ConfigEntrys;
using ALVEDOR.Logging;

namespace bnNETWorkflowService.Settings;

internal class EDiSettings
{
    private readonly ILogger _logger;
    public DbOutputPath DbOutputPath { get; private set; }
    public FileWatcherCareIntervalSeconds FileWatcherCareIntervalSeconds { get; private set; }

    public EDiSettings(ILogger logger)
    {
        _logger = logger;
        Initialize();
    }

    private void Initialize()
    {
        _logger.LogTrace("EDiSettings.Initialize()");
            
        DbOutputPath = new DbOutputPath(_logger);
        DbOutputPath.HandleMyConfiguration();
        FileWatcherCareIntervalSeconds = new FileWatcherCareIntervalSeconds(_logger);
        FileWatcherCareIntervalSeconds.HandleMyConfiguration();
    }
}
