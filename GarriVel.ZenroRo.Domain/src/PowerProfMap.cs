/*
 * Declares P/Invoke entry points into the Windows power-management library PowrProf.dll for
 * reading, enumerating, creating, writing and deleting power schemes, subgroups and settings. Each
 * GUID argument is a byte array, which marshals as a pointer to its 16 bytes. A null array passes
 * a null pointer, so a call can stop at the scheme or subgroup level. Most entries return a uint
 * status where 0 means success. String and value reads can be called first with a null buffer to
 * learn the size and then with an array of that size, as PowerProf does.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ConstrainedExecution;

/*
 * This class defines the c exports method signatures for use by the PowrProf.dll
 */

namespace GarriVel.ZenroRo.Domain
{
	/// <summary>
	/// Holds only static extern declarations and no state. With no access modifier it is internal,
	/// so only its own assembly can reach it.
	/// </summary>
	class PowerProfMap
	{
		#region Read Methods

		/// <summary>
		/// The library sets ActivePolicyGuid to point at a GUID it holds, rather than filling
		/// caller memory, which is why this parameter is a ref IntPtr and not a byte array.
		/// </summary>
		[DllImport("PowrProf.dll")]
		public static extern uint PowerGetActiveScheme(IntPtr UserRootPowerKey, ref IntPtr ActivePolicyGuid);

		/// <summary>
		/// Each call returns one GUID, the one at position Index. AccessFlags picks whether
		/// schemes, subgroups of SchemeGuid or settings of SubGroupOfPowerSettingsGuid are listed.
		/// The GUID lands in Buffer, and BufferSize is both the capacity going in and the written
		/// length coming out.
		/// </summary>
		[DllImport("PowrProf.dll")]
		public static extern uint PowerEnumerate(IntPtr RootPowerKey, byte[] SchemeGuid, byte[] SubGroupOfPowerSettingsGuid, POWER_DATA_ACCESSOR AccessFlags, uint Index, byte[] Buffer, ref uint BufferSize);

		/// <summary>
		/// Buffer receives UTF-16 text. A null Buffer with BufferSize 0 makes the call report the
		/// needed byte count in BufferSize.
		/// </summary>
		[DllImport("PowrProf.dll")]
		public static extern uint PowerReadFriendlyName(IntPtr RootPowerKey, byte[] SchemeGuid, byte[] SubGroupOfPowerSettingsGuid, byte[] PowerSettingGuid, byte[] Buffer, ref uint BufferSize);

		/// <summary>
		/// Unlike most entries here, the return value is the attribute bit mask itself, not a
		/// status, and no root key is taken.
		/// </summary>
		[DllImport("PowrProf.dll")]
		public static extern uint PowerReadSettingAttributes(byte[] SubGroupGuid, byte[] PowerSettingGuid);

		[DllImport("PowrProf.dll")]
		public static extern uint PowerWriteSettingAttributes(byte[] SubGroupGuid, byte[] PowerSettingGuid, uint Attributes);

		[DllImport("PowrProf.dll")]
		public static extern uint PowerReadDescription(IntPtr RootPowerKey, byte[] SchemeGuid, byte[] SubGroupOfPowerSettingsGuid, byte[] PowerSettingGuid, byte[] Buffer, ref uint BufferSize);

		[DllImport("PowrProf.dll")]
		public static extern uint PowerReadValueUnitsSpecifier(IntPtr RootPowerKey, byte[] SubGroupOfPowerSettingsGuid, byte[] PowerSettingGuid, byte[] Buffer, ref uint BufferSize);

		/// <summary>
		/// The current index arrives through the out parameter, and the return carries only the
		/// status. The DC variant below works the same way.
		/// </summary>
		[DllImport("PowrProf.dll")]
		public static extern uint PowerReadACValueIndex(IntPtr RootPowerKey, byte[] SchemeGuid, byte[] SubGroupOfPowerSettingsGuid, byte[] PowerSettingGuid, out uint AcValueIndex);

		[DllImport("PowrProf.dll")]
		public static extern uint PowerReadDCValueIndex(IntPtr RootPowerKey, byte[] SchemeGuid, byte[] SubGroupOfPowerSettingsGuid, byte[] PowerSettingGuid, out uint DcValueIndex);

		/// <summary>
		/// Addressed by subgroup, setting and a possible-value position rather than by scheme. It
		/// uses the same null-buffer size query as the other string reads.
		/// </summary>
		[DllImport("PowrProf.dll")]
		public static extern uint PowerReadPossibleFriendlyName(IntPtr RootPowerKey, byte[] SubGroupOfPowerSettingsGuid, byte[] PowerSettingGuid, uint PossibleSettingIndex, byte[] Buffer, ref uint BufferSize);

		/// <summary>
		/// Write variants take BufferSize by value, because the caller states how many bytes of
		/// Buffer to store, terminator included.
		/// </summary>
		[DllImport("PowrProf.dll")]
		public static extern uint PowerWritePossibleFriendlyName(IntPtr RootPowerKey, byte[] SubGroupOfPowerSettingsGuid, byte[] PowerSettingGuid, uint PossibleSettingIndex, byte[] Buffer, uint BufferSize);

		[DllImport("PowrProf.dll")]
		public static extern uint PowerReadValueMin(IntPtr RootPowerKey, byte[] SubGroupOfPowerSettingsGuid, byte[] PowerSettingGuid, out uint ValueMinimum);

		[DllImport("PowrProf.dll")]
		public static extern uint PowerReadValueMax(IntPtr RootPowerKey, byte[] SubGroupOfPowerSettingsGuid, byte[] PowerSettingGuid, out uint ValueMaximum);

		[DllImport("PowrProf.dll")]
		public static extern uint PowerReadValueIncrement(IntPtr RootPowerKey, byte[] SubGroupOfPowerSettingsGuid, byte[] PowerSettingGuid, out uint ValueIncrement);
		#endregion
		#region Write Methods

		/// <summary>
		/// Value-index writes change the stored AC or DC index of one setting within one scheme,
		/// and the new index is passed by value.
		/// </summary>
		[DllImport("PowrProf.dll")]
		public static extern uint PowerWriteACValueIndex(IntPtr RootPowerKey, byte[] SchemeGuid, byte[] SubGroupOfPowerSettingsGuid, byte[] PowerSettingGuid, uint AcValueIndex);

		[DllImport("PowrProf.dll")]
		public static extern uint PowerWriteDCValueIndex(IntPtr RootPowerKey, byte[] SchemeGuid, byte[] SubGroupOfPowerSettingsGuid, byte[] PowerSettingGuid, uint DcValueIndex);

		[DllImport("PowrProf.dll")]
		public static extern uint PowerWriteACDefaultIndex(IntPtr RootPowerKey, byte[] SchemeGuid, byte[] SubGroupOfPowerSettingsGuid, byte[] PowerSettingGuid, uint DefaultAcIndex);

		[DllImport("PowrProf.dll")]
		public static extern uint PowerWriteDCDefaultIndex(IntPtr RootPowerKey, byte[] SchemeGuid, byte[] SubGroupOfPowerSettingsGuid, byte[] PowerSettingGuid, uint DefaultAcIndex);

		/// <summary>
		/// Like PowerGetActiveScheme, the new scheme's GUID comes back through a pointer the
		/// library sets in DestinationSchemeGuid.
		/// </summary>
		[DllImport("PowrProf.dll")]
		public static extern uint PowerDuplicateScheme(IntPtr RootPowerKey, byte[] SourceSchemeGuid, ref IntPtr DestinationSchemeGuid);

		[DllImport("PowrProf.dll")]
		public static extern uint PowerWriteFriendlyName(IntPtr RootPowerKey, byte[] SchemeGuid, byte[] SubGroupOfPowerSettingsGuid, byte[] PowerSettingGuid, byte[] Buffer, uint BufferSize);

		[DllImport("PowrProf.dll")]
		public static extern uint PowerDeleteScheme(IntPtr RootPowerKey, byte[] SchemeGuid);

		[DllImport("PowrProf.dll")]
		public static extern uint PowerSetActiveScheme(IntPtr RootPowerKey, byte[] SchemeGuid);
		#endregion

		/*
		 * Advanced functions
		 */
		[DllImport("PowrProf.dll")]
		public static extern uint PowerReadACValue(IntPtr RootPowerKey, byte[] SchemeGuid, byte[] SubGroupOfPowerSettingsGuid, byte[] PowerSettingGuid, out REG_VALUE_TYPE Type, byte[] Buffer, ref uint BufferSize);

		/// <summary>
		/// The default index comes back through the out parameter, mirroring the default-index
		/// writes above.
		/// </summary>
		[DllImport("PowrProf.dll")]
		public static extern uint PowerReadDCDefaultIndex(IntPtr RootPowerKey, byte[] SchemeGuid, byte[] SubGroupOfPowerSettingsGuid, byte[] PowerSettingGuid, out uint DcDefaultIndex);

		[DllImport("PowrProf.dll")]
		public static extern uint PowerReadACDefaultIndex(IntPtr RootPowerKey, byte[] SchemeGuid, byte[] SubGroupOfPowerSettingsGuid, byte[] PowerSettingGuid, out uint AcDefaultIndex);

		[DllImport("PowrProf.dll")]
		public static extern uint PowerReadDCValue(IntPtr RootPowerKey, byte[] SchemeGuid, byte[] SubGroupOfPowerSettingsGuid, byte[] PowerSettingGuid, ref uint Type, byte[] Buffer, ref uint BufferSize);

		/// <summary>
		/// Type is passed by ref so the library can report the stored value type. Buffer holds the
		/// raw bytes of one possible value, and a null Buffer asks only for the size.
		/// </summary>
		[DllImport("PowrProf.dll")]
		public static extern uint PowerReadPossibleValue(IntPtr RootPowerKey, byte[] SubGroupOfPowerSettingsGuid, byte[] PowerSettingGuid, ref REG_VALUE_TYPE Type, uint PossibleSettingIndex, byte[] Buffer, ref uint BufferSize);

		[DllImport("PowrProf.dll")]
		public static extern uint PowerWritePossibleValue(IntPtr RootPowerKey, byte[] SubGroupOfPowerSettingsGuid, byte[] PowerSettingGuid, REG_VALUE_TYPE Type, uint PossibleSettingIndex, byte[] Buffer, uint BufferSize);

		[DllImport("PowrProf.dll")]
		public static extern uint PowerCreateSetting(IntPtr RootPowerKey, byte[] SubGroupOfPowerSettingsGuid, byte[] PowerSettingGuid);

		[DllImport("PowrProf.dll")]
		public static extern uint PowerCreatePossibleSetting(IntPtr RootPowerKey, byte[] SubGroupOfPowerSettingsGuid, byte[] PowerSettingGuid, uint PossibleSettingIndex);

		/// <summary>
		/// Takes no root key. PowerProf passes a null setting array for its subgroup-only overload.
		/// </summary>
		[DllImport("PowrProf.dll")]
		public static extern uint PowerRemovePowerSetting(byte[] SubGroupOfPowerSettingsGuid, byte[] PowerSettingGuid);

		[DllImport("PowrProf.dll")]
		public static extern uint PowerWriteValueIncrement(IntPtr RootPowerKey, byte[] SubGroupOfPowerSettingsGuid, byte[] PowerSettingGuid, uint ValueIncrement);

		[DllImport("PowrProf.dll")]
		public static extern uint PowerWriteValueMin(IntPtr RootPowerKey, byte[] SubGroupOfPowerSettingsGuid, byte[] PowerSettingGuid, uint ValueMinimum);

		[DllImport("PowrProf.dll")]
		public static extern uint PowerWriteValueMax(IntPtr RootPowerKey, byte[] SubGroupOfPowerSettingsGuid, byte[] PowerSettingGuid, uint ValueMaximum);

		[DllImport("PowrProf.dll")]
		public static extern uint PowerWriteValueUnitsSpecifier(IntPtr RootPowerKey, byte[] SubGroupOfPowerSettingsGuid, byte[] PowerSettingGuid, byte[] Buffer, uint BufferSize);

		[DllImport("PowrProf.dll")]
		public static extern uint PowerWriteDescription(IntPtr RootPowerKey, byte[] SchemeGuid, byte[] SubGroupOfPowerSettingsGuid, byte[] PowerSettingGuid, byte[] Buffer, uint BufferSize);

		/* 
		 * Domain Functions
		 */
		[DllImport("PowrProf.dll")]
		public static extern uint PowerRestoreDefaultPowerSchemes();

		/// <summary>
		/// Acts on one scheme named by GUID, whereas PowerRestoreDefaultPowerSchemes takes no
		/// arguments.
		/// </summary>
		[DllImport("PowrProf.dll")]
		public static extern uint PowerRestoreIndividualDefaultPowerScheme(byte[] SchemeGuid);

		/// <summary>
		/// Returns a one-byte BOOLEAN, marshaled as such. The struct is filled only on success.
		/// </summary>
		[DllImport("PowrProf.dll")]
		[return: MarshalAs(UnmanagedType.U1)]
		public static extern bool GetPwrCapabilities(out SYSTEM_POWER_CAPABILITIES lpSystemPowerCapabilities);

		/// <summary>
		/// The lower-case library name loads the same PowrProf.dll, because Windows matches DLL
		/// file names without regard to case. The U1 marshaling reads the one-byte BOOLEAN result.
		/// </summary>
		[DllImport("powrprof.dll")]
		[return: MarshalAs(UnmanagedType.U1)]
		public static extern bool IsPwrHibernateAllowed();

	}
}
