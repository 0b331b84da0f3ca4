/*
 * Keeps the user's settings in an XML file under the local application data folder and exposes
 * them as properties. The file is read lazily on first access and then cached. Each property
 * setter writes the whole settings object back at once, and Reload drops the cache so the next
 * access reads the file again.
 */
using System;
using System.IO;

using CapPerformer.Other;

namespace CapPerformer.Services
{
    internal class SettingsProvider
    {
        readonly string _settingsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CapPerformer", "settings.xml");

        private UserSettings _userSettings;

        private UserSettings UserSettings => _userSettings ?? (_userSettings = Load());

        public string AdditionalAttribute1
        {
            get => UserSettings.AdditionalAttribute1;
            set
            {
                UserSettings.AdditionalAttribute1 = value;
                Save();
            }
        }

        public string AdditionalAttribute2
        {
            get => UserSettings.AdditionalAttribute2;
            set
            {
                UserSettings.AdditionalAttribute2 = value;
                Save();
            }
        }
     
        public string DefaultScanExtension
        {
            get => UserSettings.DefaultScanExtension;
            set
            {
                UserSettings.DefaultScanExtension = value;
                Save();
            }
        }

        public void Save() => UserSettings.Serialize(_settingsPath);
        private UserSettings Load()
        {
            // A missing file yields the defaults, such as the jpg scan extension, and no file is
            // created until the first save.
            if(new FileInfo(_settingsPath).Exists == false) return new UserSettings();

            var model = new UserSettings();
            ExtensionMethods.Deserialize(ref model, _settingsPath);

            return model;
        }
        public void Reload() => _userSettings = null;
    }

    public class UserSettings
    {
        public string AdditionalAttribute1 { get; set; }
        public string AdditionalAttribute2 { get; set; }
        public string DefaultScanExtension { get; set; } = "jpg";
    }  
}
