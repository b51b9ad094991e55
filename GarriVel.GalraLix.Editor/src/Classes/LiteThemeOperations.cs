/*
 * Gives fixed answers to theme prompts without asking the user. It returns an empty theme path,
 * declines saving on close and removing devices, accepts adding devices, and suppresses messages.
 */
using System.Windows;
using GarriVel.Tools;

namespace GarriVel.GalraLix.Editor.Classes
{
	/// <summary>
	/// Summary description for LiteThemeOperations.
	/// </summary>
	public class LiteThemeOperations : ThemeOperations
	{
		public string GetThemeFullPath(DependencyObject startObject)
		{
			return "";
		}

		public MsgBoxResult ShouldSaveChangesOnClosing(bool force)
		{
			return MsgBoxResult.No;
		}

		public MsgBoxResult ShouldRemoveDeviceFromTheme()
		{
			return MsgBoxResult.No;
		}

		public MsgBoxResult ShouldAddDeviceToTheme()
		{
			return MsgBoxResult.OK;
		}

		public bool ShouldShowMessage()
		{
			return false;
		}
	}
}
