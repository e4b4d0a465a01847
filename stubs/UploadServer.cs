// Stand-in for the tax server that receives the Z closures, not that server: an HttpListener on
// 127.0.0.1 that stores each upload and answers OK when the key matches and data came, else an
// error text.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;

namespace Stubs
{
    public class UploadServer : IDisposable
    {
        private readonly HttpListener m_listener = new HttpListener();
        private readonly string m_key;
        /// <summary>
        /// Each accepted upload: machine number and closure text.
        /// </summary>
        public readonly List<string[]> Uploads = new List<string[]>();

        public UploadServer(int port, string key)
        {
            m_key = key;
            m_listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            m_listener.Start();
            Thread thread = new Thread(Serve);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Dispose()
        {
            m_listener.Close();
        }

        private void Serve()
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
                    return; // closed by Dispose
                }
                NameValueCollection form;
                using (StreamReader reader = new StreamReader(context.Request.InputStream))
                {
                    form = HttpUtility.ParseQueryString(reader.ReadToEnd());
                }
                string answer = "OK";
                if (form["Key"] != m_key) answer = "WRONG KEY";
                else if (string.IsNullOrEmpty(form["Data"])) answer = "NO DATA";
                else lock (Uploads) Uploads.Add(new[] { form["MachineNo"], form["Data"] });
                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }
    }
}
