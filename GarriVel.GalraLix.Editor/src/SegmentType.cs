using System.Windows;

namespace GarriVel.GalraLix.Editor
{
	/// <summary>
	/// Summary description for SegmentType.
	/// </summary>
	public enum SegmentType
	{
		/// <summary>
		/// The kind of a Segment, read through Segment.Type.
		/// </summary>
		StartPoint,
		Arc,
		Line
	}
}
