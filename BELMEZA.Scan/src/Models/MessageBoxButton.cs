/*
 * Holds display settings for one message box button: visibility, caption, and foreground and
 * background colors. Each property only reads or writes its backing field, with no validation or
 * change notification.
 */
using Xamarin.Forms;

namespace BELMEZA.Scan.Models
{
    public class MessageBoxButton
    {
        /// <summary>
        /// Buttons start visible; set this to false to hide one.
        /// </summary>
        private bool _visible = true;
        public bool Visible
        {
            get
            {
                return _visible;
            }
            set
            {
                _visible = value;
            }
        }

        /// <summary>
        /// Text has no default and stays null until set.
        /// </summary>
        private string _text;
        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value;
            }
        }

        /// <summary>
        /// Defaults to dark green text, and BackColor defaults to transparent.
        /// </summary>
        private Color _foreColor = Color.DarkGreen;
        public Color ForeColor
        {
            get
            {
                return _foreColor;
            }
            set
            {
                _foreColor = value;
            }
        }

        private Color _backColor = Color.Transparent;
        public Color BackColor
        {
            get
            {
                return _backColor;
            }
            set
            {
                _backColor = value;
            }
        }
    }
}
