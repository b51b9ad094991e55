/*
 * A setting text box that raises the setting-modified event only when its text was edited and the
 * edit is accepted by Enter or by losing focus. Escape undoes an edit that was not yet accepted.
 * The textChanged flag tracks edits made since the last acceptance.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using Item = GarriVel.ZenroRo.Domain.ISetting;

namespace GarriVel.ZenroRo.App {

    public class TextBoxSetting : TextBox {

        private bool textChanged = false;
        
        protected override void OnTextChanged(TextChangedEventArgs e) {
            base.OnTextChanged(e);
            textChanged = true;
        }

        /// <summary>
        /// Gets the setting associated to this control
        /// </summary>
        private Item setting {
            get { return (Item)DataContext; }
        }

        protected override void OnLostFocus(RoutedEventArgs e) {
            base.OnLostFocus(e);
            acceptChanges();
        }

        protected override void OnKeyUp(KeyEventArgs e) {
            switch (e.Key) {
                case Key.Return:
                    acceptChanges();
                    break;
                case Key.Escape:
                    // Undoing changes the text again, so the flag stays set and a later Enter or
                    // focus loss still raises the event.
                    if (textChanged) Undo();
                    break;
            }
            base.OnKeyUp(e);
        }

        
        private void acceptChanges() {
            if (textChanged) CustomRoutedEvents.RaiseSettingModifiedEvent(setting, this);
            textChanged = false;
        }
    }
}
