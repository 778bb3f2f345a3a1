using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MicroPhocus.Tests.Pages
{
    /// <summary>
    /// The user's settings files (user.config) as they were when this was made; Dispose puts them
    /// back, removes new ones and reloads 008's settings from them. Saving settings writes them
    /// (under Mono, settings never read are written blank, and read so afterwards until reloaded).
    /// </summary>
    public sealed class UserSettingsFiles : IDisposable
    {
        private static readonly string Root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        private readonly Dictionary<string, string> m_before = Files().ToDictionary(f => f, File.ReadAllText);

        private static string[] Files()
        {
            return Directory.Exists(Root) ? Directory.GetFiles(Root, "user.config", SearchOption.AllDirectories) : new string[0];
        }

        public void Dispose()
        {
            foreach (string file in Files())
            {
                if (m_before.ContainsKey(file))
                    File.WriteAllText(file, m_before[file]);
                else
                    File.Delete(file);
            }
            Valmebex.MicroPhocus.Properties.Settings.Default.Reload();
        }
    }
}
