using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace aPlayer2.Tests
{
    /// <summary>
    /// Starts the program's main window as Program.Main does, on the UI thread, and reaches its
    /// controls and handlers the way a user's clicks do.
    /// </summary>
    static class App
    {
        public static frmMain Main;

        /// <summary>
        /// A first start: the settings and the database are emptied first.
        /// </summary>
        public static frmMain Fresh()
        {
            Stop();
            Properties.Settings.Default.Reset();
            Properties.Settings.Default.Reload();
            if (Directory.Exists(Application.UserAppDataPath))
            {
                Directory.Delete(Application.UserAppDataPath, true);
            }
            return Start();
        }

        /// <summary>
        /// Closes the main window as a user does, which saves the settings and the playlists, and
        /// starts the program again from what was saved.
        /// </summary>
        public static frmMain Restart()
        {
            Stop();
            Properties.Settings.Default.Reload();
            return Start();
        }

        private static frmMain Start()
        {
            Main = new frmMain();
            Main.Show();
            Ui.Pump(200);
            return Main;
        }

        /// <summary>
        /// Ends the running program: its windows close, and the static state that a new process
        /// would start without is set back.
        /// </summary>
        private static void Stop()
        {
            if (Main != null)
            {
                if (frmMain.PlayerWindow != null)
                {
                    frmMain.PlayerWindow.Close();
                }
                Main.Close();
                Main.Dispose();
                Main = null;
            }
            foreach (Type Static in new[] { typeof(frmMain), typeof(FmodSystem) })
            {
                foreach (FieldInfo Field in Static.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (!Field.IsLiteral)
                    {
                        Field.SetValue(null, null);
                    }
                }
                Static.TypeInitializer.Invoke(null, null);
            }
        }

        public static T Get<T>(string Name)
        {
            return Field<T>(Main, Name);
        }

        /// <summary>
        /// A field of an object, or a static field when Target is a type.
        /// </summary>
        public static T Field<T>(object Target, string Name)
        {
            Type Owner = Target as Type ?? Target.GetType();
            return (T)Owner.GetField(Name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).GetValue(Target is Type ? null : Target);
        }

        /// <summary>
        /// The titles of a playlist's tracks, as its Title column shows them.
        /// </summary>
        public static string[] Titles(PlayList List)
        {
            return List.Items.Cast<PlayList.PlayListItem>().Select(Item => Item.Details[3]).ToArray();
        }

        /// <summary>
        /// Calls one of the main window's handlers or methods by name, as its menu item, button or
        /// event would.
        /// </summary>
        public static object Call(string Name, params object[] Arguments)
        {
            return Call(Main, Name, Arguments);
        }

        public static object Call(object Target, string Name, params object[] Arguments)
        {
            foreach (MethodInfo Method in Target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (Method.Name == Name && Method.GetParameters().Length == Arguments.Length)
                {
                    try
                    {
                        return Method.Invoke(Target, Arguments);
                    }
                    catch (TargetInvocationException e)
                    {
                        throw e.InnerException;
                    }
                }
            }
            throw new MissingMethodException(Target.GetType().Name, Name);
        }

        /// <summary>
        /// Clicks a menu item of the main window.
        /// </summary>
        public static void Click(string MenuItem)
        {
            Get<ToolStripMenuItem>(MenuItem).PerformClick();
            Ui.Pump(50);
        }

        public static PlayList Playlist
        {
            get { return Main.CurrentPlaylist; }
        }

        public static string Status
        {
            get
            {
                string Text = string.Empty;
                foreach (ToolStripItem Item in Get<StatusStrip>("statusStripMain").Items)
                {
                    Text += Item.Text + "|";
                }
                return Text;
            }
        }
    }
}
