// Replacement for the OpenPandora Audioscrobbler client, written from its callers in frmMain. It
// speaks the Audioscrobbler 1.1 protocol over HTTP to the server named by the appSettings key
// "AudioscrobblerServer" in the program's App.config.
using System;
using System.Configuration;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace OpenPandora
{
    /// <summary>
    /// Connect and Submit return at once; the work runs on a thread-pool thread, which also raises
    /// the events.
    /// </summary>
    public class Audioscrobbler
    {
        public event EventHandler ConnectionEstablished;
        public event EventHandler ConnectionFailed;
        public event EventHandler Submitted;

        private string ClientId;
        private string ClientVersion;
        private string User;
        private string PasswordMD5;
        private string Challenge;
        private string SubmissionUrl;

        public Audioscrobbler(string ClientId, string ClientVersion, string User, string PasswordMD5)
        {
            this.ClientId = ClientId;
            this.ClientVersion = ClientVersion;
            this.User = User;
            this.PasswordMD5 = PasswordMD5;
        }

        /// <summary>
        /// Lower-case hex MD5 of the UTF-8 text, as the protocol wants it.
        /// </summary>
        public static string GetPasswordMD5(string Password)
        {
            using (MD5 Hash = MD5.Create())
            {
                return BitConverter.ToString(Hash.ComputeHash(Encoding.UTF8.GetBytes(Password))).Replace("-", "").ToLowerInvariant();
            }
        }

        /// <summary>
        /// Handshake. The reply is "UPTODATE" or "UPDATE url", the challenge, the submission URL and
        /// "INTERVAL n"; "BADUSER" or "FAILED reason" is a refusal.
        /// </summary>
        public void Connect()
        {
            string Url = ConfigurationManager.AppSettings["AudioscrobblerServer"] + "?hs=true&p=1.1&c=" + Uri.EscapeDataString(ClientId) +
                "&v=" + Uri.EscapeDataString(ClientVersion) + "&u=" + Uri.EscapeDataString(User);

            ThreadPool.QueueUserWorkItem(delegate
            {
                string[] Reply = Request(Url, null);

                if (Reply != null && Reply.Length >= 3 && (Reply[0] == "UPTODATE" || Reply[0].StartsWith("UPDATE ")))
                {
                    Challenge = Reply[1];
                    SubmissionUrl = Reply[2];
                    ConnectionEstablished?.Invoke(this, EventArgs.Empty);
                }
                else
                {
                    ConnectionFailed?.Invoke(this, EventArgs.Empty);
                }
            });
        }

        /// <summary>
        /// Posts one track, started now, with the auth token md5(password MD5 + challenge). The
        /// parameters follow the protocol's field order a, t, b, m, l, so the fourth one is m[0],
        /// the MusicBrainz track id; frmMain has none and passes "1", which is sent as it is.
        /// </summary>
        public void Submit(string Artist, string Title, string Album, string MusicBrainzId, int Length)
        {
            string Form = "u=" + Uri.EscapeDataString(User) + "&s=" + GetPasswordMD5(PasswordMD5 + Challenge) +
                "&a[0]=" + Uri.EscapeDataString(Artist) + "&t[0]=" + Uri.EscapeDataString(Title) +
                "&b[0]=" + Uri.EscapeDataString(Album) + "&m[0]=" + Uri.EscapeDataString(MusicBrainzId) +
                "&l[0]=" + Length + "&i[0]=" + Uri.EscapeDataString(DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss"));
            string Url = SubmissionUrl;

            ThreadPool.QueueUserWorkItem(delegate
            {
                string[] Reply = Request(Url, Form);

                if (Reply != null && Reply[0] == "OK")
                {
                    Submitted?.Invoke(this, EventArgs.Empty);
                }
                else
                {
                    ConnectionFailed?.Invoke(this, EventArgs.Empty);
                }
            });
        }

        /// <summary>
        /// GET, or POST of Form when it is given; returns the reply's lines, or null on a network
        /// failure.
        /// </summary>
        private static string[] Request(string Url, string Form)
        {
            try
            {
                using (WebClient Client = new WebClient())
                {
                    Client.Encoding = Encoding.UTF8;

                    if (Form == null)
                    {
                        return Client.DownloadString(Url).Replace("\r", "").Split('\n');
                    }

                    Client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                    return Client.UploadString(Url, Form).Replace("\r", "").Split('\n');
                }
            }
            catch (WebException)
            {
                return null;
            }
        }
    }
}
