/*
 * Keeps per-user values through ApplicationSettingsBase, with one typed property per entry. Each
 * property reads and writes the base indexer under its own name, so that string and the property
 * name must stay equal. Properties with a DefaultSettingValue start from that text, converted to
 * the property's type.
 */
using System.Configuration;

namespace CalneTia.Settings
{
    /// <summary>
    /// 이 PC의 사용자 설정입니다. Save를 호출해야 다음 실행에 남습니다.
    /// </summary>
    public sealed class ClientSettings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized returns a thread-safe wrapper, and every caller shares this one instance.
        /// </summary>
        public static ClientSettings Default { get; } = (ClientSettings)Synchronized(new ClientSettings());

        /// <summary>
        /// PC가 위치한 장소의 ID입니다. 선택하기 전에는 null입니다.
        /// </summary>
        [UserScopedSetting]
        public string ClientID
        {
            get { return (string)this["ClientID"]; }
            set { this["ClientID"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool Shortcut
        {
            get { return (bool)this["Shortcut"]; }
            set { this["Shortcut"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool Wallpaper
        {
            get { return (bool)this["Wallpaper"]; }
            set { this["Wallpaper"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool Delayed
        {
            get { return (bool)this["Delayed"]; }
            set { this["Delayed"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string SpoolServerIp
        {
            get { return (string)this["SpoolServerIp"]; }
            set { this["SpoolServerIp"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int SpoolServerPort
        {
            get { return (int)this["SpoolServerPort"]; }
            set { this["SpoolServerPort"] = value; }
        }

        [UserScopedSetting]
        public string LastInstalledVersion
        {
            // Without a DefaultSettingValue, this reads as null until a value is set.
            get { return (string)this["LastInstalledVersion"]; }
            set { this["LastInstalledVersion"] = value; }
        }
    }
}
