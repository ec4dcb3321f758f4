using System.Configuration;

namespace TalleLia.Properties
{
    /// <summary>
    /// User settings: the interface language chosen at start-up.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool Is中文
        {
            get { return (bool)this["Is中文"]; }
            set { this["Is中文"] = value; }
        }
    }
}
