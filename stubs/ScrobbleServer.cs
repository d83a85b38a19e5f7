// A plain stand-in scrobbling server on this machine, not Last.fm: it answers the Audioscrobbler
// 1.1 handshake, accepts every submission and prints each submitted track.
// Start: mono stubs/bin/Debug/net48/Stubs.exe [port]   (default 8765, as in App.config)
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace Stubs
{
    public static class ScrobbleServer
    {
        public static void Main(string[] args)
        {
            string Address = "http://localhost:" + (args.Length > 0 ? args[0] : "8765") + "/";
            HttpListener Listener = new HttpListener();
            Listener.Prefixes.Add(Address);
            Listener.Start();
            Console.WriteLine("Scrobble server on " + Address);

            while (true)
            {
                HttpListenerContext Context = Listener.GetContext();
                string Reply;

                if (Context.Request.HttpMethod == "POST")
                {
                    // The server knows no passwords, so it cannot check the auth token s and
                    // accepts any user.
                    Dictionary<string, string> Form = new Dictionary<string, string>();

                    foreach (string Pair in new StreamReader(Context.Request.InputStream).ReadToEnd().Split('&'))
                    {
                        string[] Parts = Pair.Split(new char[] { '=' }, 2);
                        Form[Parts[0]] = Parts.Length > 1 ? Uri.UnescapeDataString(Parts[1].Replace('+', ' ')) : "";
                    }

                    Console.WriteLine("Submitted by {0}: artist \"{1}\", title \"{2}\", album \"{3}\", length {4} s",
                        Form["u"], Form["a[0]"], Form["t[0]"], Form["b[0]"], Form["l[0]"]);
                    Console.Out.Flush();
                    Reply = "OK\nINTERVAL 1\n";
                }
                else
                {
                    // A handshake: a fresh random challenge and this server's submission address.
                    Reply = "UPTODATE\n" + Guid.NewGuid().ToString("N") + "\n" + Address + "submit\nINTERVAL 1\n";
                }

                byte[] Bytes = Encoding.UTF8.GetBytes(Reply);
                Context.Response.ContentType = "text/plain; charset=utf-8";
                Context.Response.OutputStream.Write(Bytes, 0, Bytes.Length);
                Context.Response.Close();
            }
        }
    }
}
