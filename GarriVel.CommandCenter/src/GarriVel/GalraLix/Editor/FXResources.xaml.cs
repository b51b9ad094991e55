/*
 * Code-behind for a resource dictionary; its handler stops a text block's tooltip from opening
 * unless the text is wider than the space it was rendered in.
 */
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

namespace GarriVel.GalraLix.Editor
{
    public partial class FXResources : ResourceDictionary
    {
        #region Methods For Calendar
        private void TextBlock_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            TextBlock txt = sender as TextBlock;
            if (txt != null)
            {
                // Measures the full text with the block's own font settings; for example, text 150
                // units wide in a block 120 wide still shows its tooltip.
                FormattedText formattedText = new FormattedText(txt.Text, CultureInfo.CurrentCulture, txt.FlowDirection, new Typeface(txt.FontFamily, txt.FontStyle, txt.FontWeight, txt.FontStretch), txt.FontSize, txt.Foreground);
                if (formattedText.Width <= txt.RenderSize.Width)
                {
                    // Marking the event handled cancels the tooltip.
                    e.Handled = true;
                }
            }
        }
        #endregion
    }
}
