/*
 * Owns the file watcher on the configured output directory and keeps it alive through HealthCare,
 * which the scheduled job calls periodically. Each run logs the count of ".err" files. If the
 * directory has vanished, the run stops the watcher. If no watcher exists and the directory is
 * present, it creates one and then processes the XML files already there. New XML files are passed
 * to AktivitaetenCreator as the watcher reports them. A watcher error or a failed setup stops and
 * nulls the watcher, so the next run rebuilds it.
 */
using System.IO;
using System.Threading.Tasks;
using bnNETWorkflowService.Helpers;
using bnNETWorkflowService.Settings;
using Exception = System.Exception;
using ALVEDOR.Logging;


namespace bnNETWorkflowService.Services;

internal class FileSystemWatcherService
{
    private readonly ILogger _logger;
    private readonly EDiSettings _eDiSettings;
    private FileSystemWatcher _fileSystemWatcher;
    private const string FileExtension = @"xml";
    private readonly AktivitaetenCreator _aktivitaetenCreator;

    public FileSystemWatcherService(ILogger iLogger, EDiSettings eDiSettings, AktivitaetenCreator aktivitaetenCreator)
    {
        _logger = iLogger;
        _eDiSettings = eDiSettings;
        _aktivitaetenCreator = aktivitaetenCreator;
    }

    public async Task HealthCare()
    {
        _logger.LogTrace("FileSystemWatcherService.HealthCare()");

        bool targetDirExists = Directory.Exists(_eDiSettings.DbOutputPath.Value);

        if (targetDirExists) CountAndLogErrorFiles();

        if (_fileSystemWatcher != null)
        {
            if (!targetDirExists)
            {
                _logger.LogError($"Former found target directory '{_eDiSettings.DbOutputPath.Value}' lost!");
                Stop();
                return;
            }

            _logger.LogDebug("FileSystemWatcher seems fine, no restart required.");
            return;
        }

        if (!targetDirExists)
        {
            _logger.LogError($"Target directory '{_eDiSettings.DbOutputPath.Value}' not found. Aborting start of fileSystemWatcher");
            return;
        }

        Initialize();

        // Initialize leaves the field null when setup fails. The backlog is read only once the
        // watcher is running, and it covers files that arrived while no watcher was active.
        if (_fileSystemWatcher == null) return;
        await ReadExistingXmlFilesAsync();
    }

    public void Stop()
    {
        _logger.LogTrace("FileSystemWatcherService.Stop()");

        if (_fileSystemWatcher == null) return;
            
        _logger.LogWarning("Stopping fileSystemWatcher");
        _fileSystemWatcher.EnableRaisingEvents = false;
        _fileSystemWatcher.Created -= fileSystemWatcher_Created;
        _fileSystemWatcher.Error -= fileSystemWatcher_Error;

        _fileSystemWatcher.Dispose();
        // Setting the field to null is what makes the next HealthCare run recreate the watcher and
        // rescan the directory.
        _fileSystemWatcher = null;
    }

    private void CountAndLogErrorFiles()
    {
        _logger.LogTrace("FileSystemWatcherService.CountAndLogErrorFiles()");
        try
        {
            int c = Directory.GetFiles(_eDiSettings.DbOutputPath.Value, @"*.err").Length;
            if (c > 0)
                _logger.LogWarning($"There are {c} files with errors in {_eDiSettings.DbOutputPath.Value}");
        }
        catch (Exception e)
        {
            _logger.LogError(e, @"Counting errorfiles failed!");
        }
    }

    private async Task ReadExistingXmlFilesAsync()
    {
        _logger.LogTrace("FileSystemWatcherService.ReadExistingXmlFilesAsync()");

        string[] xmlFiles = Directory.GetFiles(_eDiSettings.DbOutputPath.Value);

        foreach (string xmlFile in xmlFiles)
        {
            // A case-insensitive suffix test with no dot, so "a.XML" matches while renamed
            // failures such as "a.xml.err" do not. Files are processed one after another.
            if(xmlFile.ToLower().EndsWith(FileExtension))
                await _aktivitaetenCreator.EreignisAktivitaetenAusXmlErzeugenAsync(xmlFile);
        }
    }

    private void Initialize()
    {
        _logger.LogTrace("FileSystemWatcherService.Initialize()");
            
        try
        {
            _logger.LogInfo("FileSystemWatcher initializing.");

            // If the configured directory does not exist, setting Path throws, and the catch below
            // tears down the half-built watcher.
            _fileSystemWatcher = new FileSystemWatcher();

            // Create a new FileSystemWatcher and set its properties.
            _fileSystemWatcher.Path = _eDiSettings.DbOutputPath.Value;
            // Only watch xml files.
            _fileSystemWatcher.Filter = @"*.xml";

            _fileSystemWatcher.EnableRaisingEvents = true;

            // Add event handlers.
            _fileSystemWatcher.Created += fileSystemWatcher_Created;
            _fileSystemWatcher.Error += fileSystemWatcher_Error;

            _logger.LogInfo("FileSystemWatcher initialized successfully");
        }
        catch (Exception exception)
        {
            _logger.LogError(exception, @"FileSystemWatcher initializing failed!");
            Stop();
        }
    }

    private async void fileSystemWatcher_Created(object sender, FileSystemEventArgs e)
    {
        _logger.LogTrace($@"{nameof(FileSystemWatcherService)}.{nameof(fileSystemWatcher_Created)}({sender}, {e})");
        _logger.LogInfo("FileSystemwatcher creation detected: " + e.FullPath);

        // With a configured "D:\in\", the path "D:\in\a.xml" passes while "D:\inbox\a.xml" does
        // not; the test is ordinal and case-sensitive.
        if (e.FullPath.Contains(_eDiSettings.DbOutputPath.Value))
        {
            await _aktivitaetenCreator.EreignisAktivitaetenAusXmlErzeugenAsync(e.FullPath);
        }
        else
        {
            _logger.LogWarning("Detected path: '" + e.FullPath + "' does not match the configuration: '" + _eDiSettings.DbOutputPath.Value + "'");
        }
    }

    private void fileSystemWatcher_Error(object sender, ErrorEventArgs e)
    {
        _logger.LogTrace($@"{nameof(FileSystemWatcherService)}.{nameof(fileSystemWatcher_Error)}({sender}, {e})");
            
        Exception exception = e.GetException();
        _logger.LogError(exception, @"FileSystemWatcher Error!");
        // The handler only stops the watcher rather than restarting it, which leaves recovery to
        // the next HealthCare run.
        Stop();
    }
}
