/*
 * Stops a TextBlock's tooltip from opening when the block's text already fits in the space the
 * block was given.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using GarriVel.GalraLix.Editor.Properties;

namespace GarriVel.GalraLix.Editor
{
    public partial class FXResources : ResourceDictionary
    {
        private void TextBlock_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            TextBlock tb = sender as TextBlock;

            if (tb != null)
            {
                FormattedText formattedText = new FormattedText(tb.Text,
                                       System.Globalization.CultureInfo.CurrentCulture,
                                       tb.FlowDirection,
                                       new Typeface(tb.FontFamily, tb.FontStyle, tb.FontWeight, tb.FontStretch),
                                       tb.FontSize, tb.Foreground);
                // The text is measured with the block's own font, culture and flow direction.
                // Marking the event handled cancels the tooltip, so it appears only when the text
                // is wider than the rendered block.
                if (formattedText.Width <= tb.RenderSize.Width)
                    e.Handled = true;
            }
        }

        
    }
}
