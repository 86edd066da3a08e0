// Stand-in for the software-update server that Request.SendSoftwareUpdateRequest asks for a newer version
// and Download fetches the installer from. It serves the installers setup<version>.exe of one folder on
// http://127.0.0.1:<port>/. Start: mono UpdateServer.exe <port> <installer folder>
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace Calvirel.BrabeLor.UpdateServer
{
    public class Program
    {
        public static void Main(string[] args)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", args[0]));
            listener.Start();
            Console.WriteLine("Update server on {0}, installers in {1}", listener.Prefixes.First(), args[1]);
            while (listener.IsListening)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Answer(context, args[1]);
                }
                catch (Exception exc)
                {
                    Console.WriteLine(exc.Message);
                }
                context.Response.Close();
            }
        }

        /// <summary>
        /// "/?Version=V&amp;PID=P" gets the newest installer above V, URL-encoded; "/setupN.exe" gets the file from its Range on.
        /// </summary>
        private static void Answer(HttpListenerContext context, string folder)
        {
            HttpListenerRequest request = context.Request;
            HttpListenerResponse response = context.Response;
            string version = request.QueryString["Version"];
            if (version != null)
            {
                Version current = new Version(version);
                string newest = Directory.GetFiles(folder, "setup*.exe")
                    .Select(file => Path.GetFileNameWithoutExtension(file).Substring("setup".Length))
                    .Where(text => { Version v; return Version.TryParse(text, out v) && v > current; })
                    .OrderBy(text => new Version(text)).LastOrDefault();
                string answer = newest == null ? "Not Available" : string.Format("<Update NewVersion=\"{0}\" URL=\"{1}/setup{0}.exe\"/>",
                    newest, request.Url.GetLeftPart(UriPartial.Authority));
                Send(response, Encoding.UTF8.GetBytes(Uri.EscapeDataString(answer)), 0);
                return;
            }

            string path = Path.Combine(folder, Path.GetFileName(request.Url.AbsolutePath));
            if (!File.Exists(path))
            {
                response.StatusCode = 404;
                return;
            }
            byte[] data = File.ReadAllBytes(path);
            string range = request.Headers["Range"];
            long from = range == null ? 0 : long.Parse(range.Substring("bytes=".Length).Split('-')[0]);
            if (from > 0)
            {
                response.StatusCode = 206;
                response.AddHeader("Content-Range", string.Format("bytes {0}-{1}/{2}", from, data.Length - 1, data.Length));
            }
            Send(response, data, from);
        }

        private static void Send(HttpListenerResponse response, byte[] data, long from)
        {
            response.ContentLength64 = data.Length - from;
            response.OutputStream.Write(data, (int)from, data.Length - (int)from);
        }
    }
}
