using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.ServiceModel.Configuration;
using Valmebex.MicroPhocus.Properties;
using Xunit;

namespace MicroPhocus.Tests.Remote
{
    /// <summary>
    /// Starts the stand-in remote service (stubs/RemoteService) on 127.0.0.1 with its own
    /// credentials, for the tests of the collection.
    /// </summary>
    public sealed class RemoteServiceFixture : IDisposable
    {
        private readonly Process m_server;

        public string Username { get; } = "tester";
        public string Password { get; } = Guid.NewGuid().ToString("N");
        public string BaseUrl { get; }

        public RemoteServiceFixture()
        {
            string script = Path.Combine(FindRepoRoot(), "stubs", "RemoteService", "remote_service.py");
            // The SOAP client takes its address from the configuration (tests/App.config), so
            // the server listens on that port; without an endpoint it takes a free one.
            ClientSection client = ConfigurationManager.GetSection("system.serviceModel/client") as ClientSection;
            int port = client != null && client.Endpoints.Count > 0 ? client.Endpoints[0].Address.Port : 0;
            m_server = Process.Start(new ProcessStartInfo("python3",
                string.Format("\"{0}\" --port {1} --username {2} --password {3}", script, port, Username, Password))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            });
            // The request log is drained so the server never blocks on a full pipe.
            m_server.ErrorDataReceived += (s, e) => { };
            m_server.BeginErrorReadLine();
            // First line: "listening on http://127.0.0.1:N/"
            BaseUrl = m_server.StandardOutput.ReadLine().Substring("listening on ".Length).TrimEnd('/');
        }

        /// <summary>
        /// Points 008's service settings and credentials at the stand-in.
        /// </summary>
        public void UseSettings()
        {
            Settings.Default["AuthServiceUrl"] = BaseUrl;
            Settings.Default["HostServiceUrl"] = BaseUrl;
            Settings.Default["DmaDatabaseUrl"] = BaseUrl + "/";
            Settings.Default["RemoteUsername"] = Username;
            Settings.Default["RemotePassword"] = Password;
        }

        private static string FindRepoRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "stubs", "RemoteService")))
                dir = Path.GetDirectoryName(dir.TrimEnd('/', '\\'));
            return dir;
        }

        public void Dispose()
        {
            if (!m_server.HasExited)
                m_server.Kill();
            m_server.Dispose();
        }
    }

    [CollectionDefinition("Remote")]
    public class RemoteCollection : ICollectionFixture<RemoteServiceFixture>
    {
    }
}
