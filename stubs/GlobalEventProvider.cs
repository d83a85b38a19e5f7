// Stand-in for Gma.UserActivityMonitor's global keyboard hook, which needs Windows: a message
// filter that raises KeyUp for keys released in the program's own windows only.
using System.Windows.Forms;

namespace Gma.UserActivityMonitor
{
    public class GlobalEventProvider : IMessageFilter
    {
        private const int WM_KEYUP = 0x0101;

        public event KeyEventHandler KeyUp;

        public GlobalEventProvider()
        {
            Application.AddMessageFilter(this);
        }

        /// <summary>
        /// A key a handler marks SuppressKeyPress is not passed on to the window.
        /// </summary>
        bool IMessageFilter.PreFilterMessage(ref Message m)
        {
            if (m.Msg != WM_KEYUP || KeyUp == null)
            {
                return false;
            }

            KeyEventArgs e = new KeyEventArgs((Keys)(int)m.WParam | Control.ModifierKeys);
            KeyUp(this, e);
            return e.SuppressKeyPress;
        }
    }
}
