/*
 * Questions the editor asks its host: a theme's full path, whether to save on closing, whether to
 * add or remove a device, and whether to show messages.
 */
using System.Windows;
using GarriVel.GalraLix.Tools;
using GarriVel.Tools;

namespace GarriVel.GalraLix.Editor
{
	/// <summary>
	/// Summary description for ThemeOperations.
	/// </summary>
	public interface ThemeOperations
	{
		string GetThemeFullPath(DependencyObject startObject);
		MsgBoxResult ShouldSaveChangesOnClosing(bool force);
		MsgBoxResult ShouldRemoveDeviceFromTheme();
		MsgBoxResult ShouldAddDeviceToTheme();
        bool ShouldShowMessage();
	}
}
