using System;
using System.Windows;

namespace GarriVel.GalraLix.Editor
{
	/// <summary>
	/// Summary description for Segment.
	/// </summary>
	public interface Segment
	{
		/// <summary>
		/// A path piece described by its kind and its end point.
		/// </summary>
		SegmentType Type { get; }
		Point EndPoint { get; }
	}
}
