namespace GarriVel.GalraLix.Editor.Views
{
	/// <summary>
	/// Summary description for EditorMainWindowView.
	/// </summary>
	public interface EditorMainWindowView
	{
		/// <summary>
		/// The single operation the editor needs from its main window.
		/// </summary>
		void SetTitle(string title);
	}
}
