/*
 * Sets a radio button's foreground to show an action's colors. The single-button overload picks a
 * brush by action type: a solid first color for Monocolor, Flash and BeatMR, a horizontal
 * first-to-second gradient for Morph, and no change for SpectrumCycling or any other type.
 */
using System.Windows.Controls;
using System.Windows.Media;
using GarriVel.GalraLix.Tools;

namespace GarriVel.GalraLix.Editor
{
	/// <summary>
	/// Summary description for ActionRadioButtonSetter.
	/// </summary>
	public class ActionRadioButtonSetter
	{
		public void SetActionToRadiobutton(RadioButton radio, Action action)
		{
			if (radio == null)
				return;

			setColorToRadiobutton(radio, action.Type, action.Color1, action.Color2);
		}

		/// <summary>
		/// Shows the two colors on separate buttons as solid brushes, whatever the action type;
		/// does nothing if either button is null.
		/// </summary>
		public void SetActionToRadiobutton(RadioButton radio1, RadioButton radio2, Action action)
		{
			if (radio1 == null || radio2 == null)
				return;

			setColorToRadiobutton(radio1, action.Color1);
			setColorToRadiobutton(radio2, action.Color2);
		}

		private void setColorToRadiobutton(RadioButton radio, ActionEnum type, Color color1, Color color2)
		{
			switch (type)
			{
				case ActionEnum.Monocolor:
				case ActionEnum.Flash:
				case ActionEnum.BeatMR:
					setColorToRadiobutton(radio, color1);
					break;
				case ActionEnum.Morph:
					radio.Foreground = new LinearGradientBrush(color1, color2, 0);
					break;
				case ActionEnum.SpectrumCycling:
					// nothing we need to define the color
					break;
			}
		}

		private void setColorToRadiobutton(RadioButton radio, Color color)
		{
			radio.Foreground = new SolidColorBrush(color);
		}
	}
}
