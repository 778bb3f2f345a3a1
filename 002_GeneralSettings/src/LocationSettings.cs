/*
 * Resolves the application's data folders: a user-scoped DB path saved through Settings, which
 * falls back to a folder under the machine's common application data directory, and the audio,
 * HTML and PDF folders built on top of it.
 */
using System;
using System.IO;

namespace GeneralSettings {
    public class LocationSettings {
        public static string CompanyName = "Galrevik";
        /// <summary>
        /// Generated once per process when the class is first initialised, so the value is not kept
        /// between runs.
        /// </summary>
        public static string FirebaseId = Guid.NewGuid().ToString();

        //returns the stored DB Path, or stores and returns the Default DB Path when none is set
        public static string GetCurrentPhocusDBPath() {
            string path = "";
            // An empty string is the setting's default value, so the first call saves the default
            // path and later calls return that saved value.
            if (string.IsNullOrEmpty(Settings.Default.DBPath)) {
                //Setting to the default DB path
                path = GetDefaultPath();
                Settings.Default.DBPath = path;
                Settings.Default.Save();
            } else {
                path = Settings.Default.DBPath;
            }
            return path;
        }
        public static string GetDefaultPath() {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Path.Combine(CompanyName, "Phocus3"));
        }

        public static void SetDBPath(string dbPath) {
            // Saved straight away. Setting an empty string makes the next GetCurrentPhocusDBPath
            // call put the default path back.
            Settings.Default.DBPath = dbPath;
            Settings.Default.Save();
        }

        public static string GetPhocusAudioPath() {
            // Built on the stored DB path, so SetDBPath also changes where audio lives.
            return GetCurrentPhocusDBPath() + "/Audio";
        }

        public static string GetPhocusHTMLPath() {
            return GetPhocusResourcesPath() + "/Files/HTML";
        }

        public static string GetPhocusPDFPath() {
            return GetPhocusResourcesPath() + "/Files/PDF";
        }

        public static string GetPhocusResourcesPath() {
            // Built on the default location rather than the stored DB path, so SetDBPath does not
            // move the resources, HTML or PDF folders.
            return GetDefaultPath() + "/Resources";
        }
    }
}
