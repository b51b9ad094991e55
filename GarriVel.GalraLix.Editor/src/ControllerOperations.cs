namespace GarriVel.GalraLix.Editor
{
	/// <summary>
	/// Summary description for ControllerOperations.
	/// </summary>
	public interface ControllerOperations
	{
		/// <summary>
		/// Starts the controller; IsControllerRunning lets callers check its state first.
		/// </summary>
		void RunController();
		bool IsControllerRunning();
	}
}
