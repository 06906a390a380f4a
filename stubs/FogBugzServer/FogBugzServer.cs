// Stand-in for a FogBugz server's XML API, which can't be had here. It answers the commands the
// FogBugz plug-in sends (api.xml, logon, logoff, search) from the data file beside it, on
// 127.0.0.1 at the port given on the command line.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace FogBugzServer
{
    public class Server
    {
        readonly XElement m_data;
        readonly HttpListener m_listener = new HttpListener();
        readonly HashSet<string> m_tokens = new HashSet<string>();

        public Server(string dataFile, int port)
        {
            m_data = XElement.Load(dataFile);
            m_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        static int Main(string[] args)
        {
            int port;
            if (args.Length != 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: mono FogBugzServer.exe PORT");
                return 1;
            }

            var server = new Server(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "fogbugz-data.xml"), port);
            server.Start();
            Console.WriteLine("FogBugz stand-in at http://127.0.0.1:{0}/ - Ctrl+C stops it.", port);
            server.Run();
            return 0;
        }

        public void Start()
        {
            m_listener.Start();
        }

        /// <summary>
        /// Answers requests until Stop is called.
        /// </summary>
        public void Run()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = m_listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                byte[] body = Encoding.UTF8.GetBytes(Answer(context.Request.Url.AbsolutePath, context.Request.QueryString).ToString());
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        public void Stop()
        {
            m_listener.Close();
        }

        XElement Answer(string path, NameValueCollection query)
        {
            if (path.EndsWith("/api.xml"))
            {
                // These version values are fixed, whereas a FogBugz server reports the values of
                // its own release.
                return new XElement("response",
                    new XElement("version", 8),
                    new XElement("minversion", 1),
                    new XElement("url", "api.asp?"));
            }

            switch (query["cmd"])
            {
                case "logon":
                    bool known = m_data.Elements("user").Any(user =>
                        (string)user.Attribute("email") == query["email"] && (string)user.Attribute("password") == query["password"]);
                    if (!known)
                        return Error(1, "Incorrect password or username");
                    string token = Guid.NewGuid().ToString("N");
                    lock (m_tokens)
                        m_tokens.Add(token);
                    return new XElement("response", new XElement("token", new XCData(token)));

                case "logoff":
                    lock (m_tokens)
                        m_tokens.Remove(query["token"] ?? string.Empty);
                    return new XElement("response");

                case "search":
                    lock (m_tokens)
                    {
                        if (!m_tokens.Contains(query["token"] ?? string.Empty))
                            return Error(3, "Not logged on");
                    }
                    string[] columns = (query["cols"] ?? string.Empty).Split(',');
                    var cases = new XElement("cases");
                    // Only cases whose ixBug equals q exactly are returned, unlike FogBugz, where
                    // q is a search query that can also match text or list several cases.
                    foreach (XElement found in m_data.Elements("case").Where(c => (string)c.Attribute("ixBug") == query["q"]))
                    {
                        cases.Add(new XElement("case", found.Attribute("ixBug"),
                            columns.Select(column => found.Element(column)).Where(column => column != null)));
                    }
                    cases.SetAttributeValue("count", cases.Elements().Count());
                    return new XElement("response", cases);

                default:
                    return Error(0, "Unknown command");
            }
        }

        static XElement Error(int code, string message)
        {
            return new XElement("response", new XElement("error", new XAttribute("code", code), message));
        }
    }
}
