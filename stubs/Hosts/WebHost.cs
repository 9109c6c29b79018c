// Stand-in for the two web services that DorvoLia calls, on http://127.0.0.1:8089/:
// - the host of the authorization file (a licence server): DorvoLia/Authorization.json answers an
//   empty list, so every password is refused;
// - the upload API and its storage: GET default?file=NAME answers {"body": "<address>"} and a PUT
//   to that address stores the bytes as DATA/uploads/NAME.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace Hosts
{
    public class WebHost
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string prefix;
        private readonly string uploads;

        public WebHost(string dataFolder, int port = 8089)
        {
            prefix = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(prefix);
            uploads = Path.Combine(dataFolder, "uploads");
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                        answer(listener.GetContext());
                }
                catch (HttpListenerException) { }
                catch (ObjectDisposedException) { }
                catch (InvalidOperationException) { }
            }) { IsBackground = true }.Start();
        }

        private void answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath, text = null;
            if (request.HttpMethod == "GET" && path == "/DorvoLia/Authorization.json")
                text = "[]";
            else if (request.HttpMethod == "GET" && path == "/default" && !string.IsNullOrEmpty(request.QueryString["file"]))
                text = "{\"body\": \"" + prefix + "uploads/" + Uri.EscapeDataString(Path.GetFileName(request.QueryString["file"])) + "\"}";
            else if (request.HttpMethod == "PUT" && path.StartsWith("/uploads/"))
            {
                Directory.CreateDirectory(uploads);
                using (FileStream file = File.Create(Path.Combine(uploads, Path.GetFileName(Uri.UnescapeDataString(path.Substring(9))))))
                    request.InputStream.CopyTo(file);
                text = "";
            }
            else
                context.Response.StatusCode = 404;
            byte[] body = Encoding.UTF8.GetBytes(text ?? "Not Found");
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}
