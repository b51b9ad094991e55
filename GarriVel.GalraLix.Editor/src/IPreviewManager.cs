/*
 * Contract for playing a visualization preview, aborting it, reporting whether one is running and
 * signalling when it is done.
 */
using GarriVel.GalraLix.Tools;

namespace GarriVel.GalraLix.Editor
{
	/// <summary>
	/// Summary description for IPreviewManager.
	/// </summary>
	internal interface IPreviewManager
	{
		bool IsBusy { get; }
		event PreviewDoneEventHandler PreviewDone;
		void AbortPreview();
		void PlayPreview(Visualization visualizationToPlay);
	}
}
