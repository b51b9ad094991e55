using System;
using System.Windows.Forms;

namespace GarriVel.Tools
{
    /// <summary>
    /// Modal message box on Windows Forms, so the Windows Forms controller and the WPF programs
    /// show the same dialog. Each Show returns the button pressed.
    /// </summary>
    public static class MsgBox
    {
        public static MsgBoxResult Show(string title, string text)
        {
            return Show(title, text, MsgBoxIcon.None);
        }

        public static MsgBoxResult Show(string title, string text, MsgBoxIcon icon)
        {
            return Show(title, text, icon, MsgBoxButtons.OK);
        }

        /// <summary>
        /// The first button of the set is the default one.
        /// </summary>
        public static MsgBoxResult Show(string title, string text, MsgBoxIcon icon, MsgBoxButtons buttons)
        {
            return Show(title, text, icon, buttons, (MsgBoxDefaultButton)ButtonsOf(buttons)[0]);
        }

        public static MsgBoxResult Show(string title, string text, MsgBoxIcon icon, MsgBoxButtons buttons, MsgBoxDefaultButton defaultButton)
        {
            // The default button is given by its result; its place in the set picks Button1 or
            // Button2, and a button the set lacks leaves the first one as default.
            int index = Math.Max(0, Array.IndexOf(ButtonsOf(buttons), (MsgBoxResult)defaultButton));
            DialogResult result = MessageBox.Show(text, title,
                (MessageBoxButtons)Enum.Parse(typeof(MessageBoxButtons), buttons.ToString()),
                (MessageBoxIcon)Enum.Parse(typeof(MessageBoxIcon), icon.ToString()),
                index == 0 ? MessageBoxDefaultButton.Button1 : MessageBoxDefaultButton.Button2);

            MsgBoxResult msgBoxResult;
            // A dialog closed without a button of its set reads as Cancel.
            return Enum.TryParse(result.ToString(), out msgBoxResult) ? msgBoxResult : MsgBoxResult.Cancel;
        }

        private static MsgBoxResult[] ButtonsOf(MsgBoxButtons buttons)
        {
            switch (buttons)
            {
                case MsgBoxButtons.OKCancel:
                    return new[] { MsgBoxResult.OK, MsgBoxResult.Cancel };
                case MsgBoxButtons.YesNo:
                    return new[] { MsgBoxResult.Yes, MsgBoxResult.No };
                default:
                    return new[] { MsgBoxResult.OK };
            }
        }
    }
}
