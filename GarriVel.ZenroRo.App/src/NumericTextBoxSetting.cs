/*
 * A setting text box that removes every non-digit character on each change before the base class
 * records the edit, so typing "a1b2" leaves "12".
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System;

namespace GarriVel.ZenroRo.App {
    public class NumericTextBoxSetting : TextBoxSetting {

        private bool textChanged = false;

        protected override void OnTextChanged(TextChangedEventArgs e) {
            Text = Regex.Replace(Text, "\\D", "");
            base.OnTextChanged(e);
            textChanged = true;
        }
    }
}
