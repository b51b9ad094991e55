namespace GarriVel.GalraLix.Editor
{
	/// <summary>
	/// Summary description for AppTitleProvider.
	/// </summary>
	public interface AppTitleProvider
	{
		/// <summary>
		/// Read-only title text supplied by whatever implements this contract.
		/// </summary>
		string Title { get; }
	}
}
