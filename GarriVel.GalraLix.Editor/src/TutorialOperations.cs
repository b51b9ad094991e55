using System.Windows;

namespace GarriVel.GalraLix.Editor
{
	/// <summary>
	/// Summary description for TutorialOperations.
	/// </summary>
	public interface TutorialOperations
	{
		bool Aborted { get; }
		/// <summary>
		/// Resolves a tutorial name, starting from the given dependency object.
		/// </summary>
		string GetTutorialName(bool checkUserOptions, DependencyObject startObject);
	}
}
