using System.IO;
using Alvedor.bnNETServiceBasics.Settings;
using ALVEDOR.Logging;

namespace bnNETWorkflowService.Settings.ConfigEntrys
{
    public class DbOutputPath : NameableConfigSettingString
    {
        public DbOutputPath(ILogger logger) : base(logger)
        {
            SetName("DbOutputPath");
            IsObligatory = true;
        }

        public override void HandleMyConfiguration()
        {
            base.HandleMyConfiguration();
            // Guarantees a trailing directory separator so the path can be used as a prefix in the
            // creation handler's Contains check.
            if (!Value.EndsWith(Path.DirectorySeparatorChar))
                Value += Path.DirectorySeparatorChar;
        }
    }
}
