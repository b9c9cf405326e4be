using System;

namespace ObvoVan
{
    public class CRestletParams
    {
        public CRestletType Type;
        public string AppName;
        public string Username;
        public string Password;
        public bool ShouldUseHTTPS;
        private string m_host;
        private int m_port;

        public CRestletParams(CRestletType type, string appName, string host = null, int port = 0, string username = null, string password = null, bool shouldUseHTTPS = false) {
            Init(type, appName, host, port, username, password, shouldUseHTTPS);
        }

        public string Host { get {
                return m_host;
            } set {
                if (value != null) {
                    if (value.IndexOf("http://") != -1) {
                        value = value.Substring("http://".Length);
                    } else if (value.IndexOf("https://") != -1) {
                        value = value.Substring("https://".Length);
                    }
                    if (value.Length > 0 && value.LastIndexOf("/") == value.Length - 1) {
                        value = value.Substring(0, value.Length - 1);
                    }
                    m_host = value;
                } else {
                    m_host = "localhost";
                }
            }}

        public int Port { get {
                return m_port;
            } set {
                // Reads Type, so Type must be set first; Init keeps that order.
                var defaultPort = Type.GetDefaultPort();
                // 0, the constructor default, maps to 8183 for LOG and to 8182 otherwise.
                m_port = value <= 1024 ? defaultPort : value;
            }}
        
        public void Init(CRestletType type, string appName, string host = null, int port = 0, string username = null, string password = null, bool shouldUseHTTPS = false) {
            Type = type;
            AppName = appName;
            Host = host;
            Port = port;
            Username = username;
            Password = password;
            ShouldUseHTTPS = shouldUseHTTPS;
        }
    }
}
