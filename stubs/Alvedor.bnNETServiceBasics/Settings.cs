// Stand-in for the settings of the maker's Alvedor.bnNETServiceBasics library: one named value of
// App.config's appSettings each.
using System;
using System.Configuration;
using ALVEDOR.Logging;

namespace Alvedor.bnNETServiceBasics.Settings
{
    public abstract class NameableConfigSetting<T>
    {
        protected NameableConfigSetting(ILogger logger) => Logger = logger;

        protected ILogger Logger { get; }
        public string Name { get; private set; }
        public bool IsObligatory { get; set; }
        public T DefaultValue { get; set; }
        public T Value { get; set; }

        public void SetName(string name) => Name = name;

        /// <summary>
        /// The text of the setting, null when it is missing; a missing obligatory one stops the start.
        /// </summary>
        protected string Read()
        {
            string text = ConfigurationManager.AppSettings[Name];
            Logger.LogDebug($"{Name} = '{text}'");
            if (!string.IsNullOrWhiteSpace(text)) return text;
            if (IsObligatory)
                throw new ConfigurationErrorsException($"Pflichteinstellung '{Name}' fehlt in der App.config");
            return null;
        }
    }

    public class NameableConfigSettingString : NameableConfigSetting<string>
    {
        public NameableConfigSettingString(ILogger logger) : base(logger)
        {
        }

        public virtual void HandleMyConfiguration() => Value = Read() ?? DefaultValue;
    }

    public class NameableConfigSettingInteger : NameableConfigSetting<int>
    {
        public NameableConfigSettingInteger(ILogger logger) : base(logger)
        {
        }

        public virtual void HandleMyConfiguration() => Value = ReadInteger();

        /// <summary>
        /// Reads the value and keeps it within min..max.
        /// </summary>
        public void HandleMyConfiguration(int min, int max) => Value = Math.Clamp(ReadInteger(), min, max);

        private int ReadInteger()
        {
            string text = Read();
            return text == null ? DefaultValue : int.Parse(text);
        }
    }
}
