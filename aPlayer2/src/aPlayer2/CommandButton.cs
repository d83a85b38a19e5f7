using System.Collections.Generic;
using System.Windows.Forms;

namespace aPlayer2
{
    /// <summary>
    /// A button whose Caption is a character of the Webdings symbol font, shown as the symbol it
    /// stands for; Text stays plain text.
    /// </summary>
    public class CommandButton : Button
    {
        private static readonly Dictionary<string, string> Glyphs = new Dictionary<string, string>
        {
            { "4", "\u25B6" },      // Play
            { ";", "\u275A\u275A" }, // Pause
            { "<", "\u25A0" },      // Stop
            { "9", "|\u25C0" },     // Previous
            { ":", "\u25B6|" },     // Next
        };

        private string _Caption = string.Empty;

        public string Caption
        {
            get { return _Caption; }
            set
            {
                string Glyph;

                _Caption = value;
                Text = Glyphs.TryGetValue(value, out Glyph) ? Glyph : value;
            }
        }
    }
}
