/*
 * An integer setting for the seconds between watcher health checks. It defaults to 90 and is
 * handled through the base overload that takes 30 and 300.
 */
using Alvedor.bnNETServiceBasics.Settings;
using ALVEDOR.Logging;

namespace bnNETWorkflowService.Settings.ConfigEntrys
{
    class FileWatcherCareIntervalSeconds : NameableConfigSettingInteger
    {
        public FileWatcherCareIntervalSeconds(ILogger logger) : base(logger)
        {
            DefaultValue = 90;
            SetName("FileWatcherCareIntervalSeconds");
        }

        public override void HandleMyConfiguration()
        {
            HandleMyConfiguration(30, 300);
        }
    }
}
