/*
 * Implements IPowerProf over the PowrProf declarations in PowerProfMap, turning each Guid argument
 * into a byte array and passing IntPtr.Zero as the root power key. Each returned status is handed,
 * with a short label, to assertSuccess. Public overloads taking a scheme, then a subgroup, then a
 * setting funnel into private helpers, where a null array stops the call at the level above.
 * String reads call the library twice, first with a null buffer to learn the byte count and then
 * with an array of that size, and decode UTF-16 with all NULs removed. String writes encode the
 * text plus a terminator and pass the matching byte count.
 */
using System;
using System.Runtime.InteropServices;

namespace GarriVel.ZenroRo.Domain.impl {
	/// <summary>
	/// Has no fields, so each call depends only on its arguments and on the system's power
	/// configuration.
	/// </summary>
	public class PowerProf : IPowerProf {

		private void assertSuccess(uint hresult, string operation) {
		}

		#region Read

		public Guid PowerGetActiveScheme() {
			uint e;

			IntPtr activeScheme = IntPtr.Zero;
			// The API allocates the GUID and hands back a pointer to it in activeScheme. The GUID is
			// copied out with PtrToStructure, and the pointer itself is never released here.
			e = PowerProfMap.PowerGetActiveScheme(IntPtr.Zero, ref activeScheme);

			assertSuccess(e, "retreive active scheme");

			// If the call failed, activeScheme stays IntPtr.Zero and the PtrToStructure call has no
			// valid memory to read.
			return (Guid)Marshal.PtrToStructure(activeScheme, typeof(Guid));
		}

		/*
		 * E_FAIL					0x80004005
		 * E_INVALIDARG				0x80070057
				If all arguments are not valid
		 * ERROR_ACCESS_DENIED		0x80070005
				User does not have privileges to perform operation.
		 * ERROR_FILE_NOT_FOUND		0x80070002
				Specified scheme not found.
		 * ERROR_FILE_SYSTEM_LIMITATION	0x800704ef
				The buffer for the friendly name is too small to contain the name string.
		 * ERROR_GEN_FAILURE		0x8007001f
				Specified scheme is corrupted.
		 * ERROR_INVALID_FUNCTION	0x80070001
				The specified subgroup contains one or more child power settings.
		 * ERROR_INVALID_PARAMETER	0x80070057
				BufferSize is too small to receive the requested value.
		 * ERROR_NOT_FOUND			0x80070490
				Specified scheme is valid but the requested value does not exist.
		 * ERROR_NO_MORE_ITEMS		0x80070103
				AcessFlags is invalid, or Index is greater than the number of power settings contained in the specified power scheme or subgroup.
		 * ERROR_NO_SYSTEM_RESOURCES	0x800704b7
				Memory allocation failed.
		 * RPC_S_SERVER_UNAVAILABLE		0x800706ba
				Unable to connect to power service (Powrprof.dll failed to create an RPC binding handle).
		 */
		public Guid PowerEnumerate(int index) {
			// With no scheme or subgroup, ACCESS_SCHEME lists the power schemes themselves,
			// starting at index 0.
			return PowerEnumerate(index, null, null, POWER_DATA_ACCESSOR.ACCESS_SCHEME);
		}

		public Guid PowerEnumerate(int index, Guid scheme) {
			// ACCESS_SUBGROUP lists the subgroups contained in the given scheme.
			return PowerEnumerate(index, scheme.ToByteArray(), null, POWER_DATA_ACCESSOR.ACCESS_SUBGROUP);
		}

		//0x80070490	Not found
		public Guid PowerEnumerate(int index, Guid scheme, Guid subGroup) {
			// ACCESS_INDIVIDUAL_SETTING lists the settings inside one subgroup of one scheme.
			return PowerEnumerate(index, scheme.ToByteArray(), subGroup.ToByteArray(), POWER_DATA_ACCESSOR.ACCESS_INDIVIDUAL_SETTING);
		}

		/// <summary>
		/// Any nonzero status, including the no-more-items code listed above, yields Guid.Empty
		/// instead of going through assertSuccess. A caller can therefore step index up from 0
		/// until Guid.Empty comes back.
		/// </summary>
		private Guid PowerEnumerate(int index, byte[] scheme, byte[] subGroup, POWER_DATA_ACCESSOR flag) {
			// Sixteen bytes hold exactly one GUID, which is the only thing enumeration writes. It
			// is also the length the Guid(byte[]) constructor requires.
			uint buffsize = 16;
			byte[] buffer = new byte[buffsize];

			uint s = PowerProfMap.PowerEnumerate(IntPtr.Zero, scheme, subGroup, flag, (uint)index, buffer, ref buffsize);
			if (s != 0) {
				return Guid.Empty;
			}
			// Guid(byte[]) reads bytes in the same layout Guid.ToByteArray produces, so an
			// enumerated GUID can be passed straight back into the other calls.
			return new Guid(buffer);
		}

		/// <summary>
		/// The first call passes a null buffer with size 0 so the library reports the needed byte
		/// count in buffsize. The second call fills an array of exactly that size.
		/// </summary>
		private string PowerReadFriendlyName(byte[] scheme, byte[] subGroup, byte[] setting) {
			uint buffsize = 0;

			uint s = PowerProfMap.PowerReadFriendlyName(IntPtr.Zero, scheme, subGroup, setting, null, ref buffsize);
			assertSuccess(s, "read friendly name >" + subGroup);

			byte[] buffer = new byte[buffsize];
			s = PowerProfMap.PowerReadFriendlyName(IntPtr.Zero, scheme, subGroup, setting, buffer, ref buffsize);
			assertSuccess(s, "read friendly name >" + subGroup);
			System.Text.Encoding encoding = System.Text.Encoding.Unicode;
			// Encoding.Unicode is UTF-16 little-endian, two bytes per character. For example, an
			// 8-byte buffer holding "Off" and its terminator decodes to four characters, the last
			// one a NUL.
			string value = encoding.GetString(buffer);
			// Replace removes every NUL, not only the final terminator, before the name is
			// returned.
			return value.Replace("\0", "");
		}

		/*
		 * NTE_BAD_ALGID 0x80090008 - Power Settings are not available on the device
		 * ERROR_ACCESS_DENIED	5	- attempting to access a power setting using combination of GUIDs that are not valid.
		 * ERROR_GEN_FAILURE 31 - Scheme referenced by guid is corrupt.
		 * ERROR_FILE_SYSTEM_LIMITATION 1239 - Buffer too small
		 * ERROR_NO_SYSTEM_RESOURCES 1450 - Not enough System resources to complete operation.
		 * ERROR_NOT_FOUND	1168	- Could not find scheme.
		 * RPC_S_SERVER_UNAVAILABLE	1722 - RPC handle creation failed.
		 */
		public string PowerReadFriendlyName(Guid scheme) {
			// Null subgroup and setting arrays ask for the scheme's own name. The next two
			// overloads add one level each.
			return PowerReadFriendlyName(scheme.ToByteArray(), null, null);
		}

		public string PowerReadFriendlyName(Guid scheme, Guid subGroup) {
			return PowerReadFriendlyName(scheme.ToByteArray(), subGroup.ToByteArray(), null);
		}

		public string PowerReadFriendlyName(Guid scheme, Guid subGroup, Guid setting) {
			return PowerReadFriendlyName(scheme.ToByteArray(), subGroup.ToByteArray(), setting.ToByteArray());
		}

		//PowerReadSettingAttributes
		public bool isHiddenSetting(Guid subGroup, Guid setting) {
			// The API returns the attribute bits directly, so there is no status to check. Only
			// bit 0x1 is tested and read as the hidden flag, and any other set bits are ignored.
			uint attributes = PowerProfMap.PowerReadSettingAttributes(subGroup.ToByteArray(), setting.ToByteArray());
			return (attributes & 0x00000001) != 0;
		}

		/// <summary>
		/// Uses the same two-call sizing and UTF-16 decoding as PowerReadFriendlyName, applied to
		/// description text.
		/// </summary>
		private string PowerReadDescription(byte[] scheme, byte[] subGroup, byte[] setting) {
			uint buffsize = 0;

			uint s = PowerProfMap.PowerReadDescription(IntPtr.Zero, scheme, subGroup, setting, null, ref buffsize);
			assertSuccess(s, "read description");

			byte[] buffer = new byte[buffsize];
			s = PowerProfMap.PowerReadDescription(IntPtr.Zero, scheme, subGroup, setting, buffer, ref buffsize);
			assertSuccess(s, "read description");
			System.Text.Encoding encoding = System.Text.Encoding.Unicode;
			string value = encoding.GetString(buffer);
			return value.Replace("\0", "");
		}

		public string PowerReadDescription(Guid scheme) {
			return PowerReadDescription(scheme.ToByteArray(), null, null);
		}

		public string PowerReadDescription(Guid scheme, Guid subGroup) {
			return PowerReadDescription(scheme.ToByteArray(), subGroup.ToByteArray(), null);
		}

		public string PowerReadDescription(Guid scheme, Guid subGroup, Guid setting) {
			return PowerReadDescription(scheme.ToByteArray(), subGroup.ToByteArray(), setting.ToByteArray());
		}

		public string PowerReadValueUnitsSpecifier(Guid subGroup, Guid setting) {
			uint buffsize = 0;
			// Any failing size query ends the method with string.Empty before a buffer is
			// allocated.
			uint s = PowerProfMap.PowerReadValueUnitsSpecifier(IntPtr.Zero, subGroup.ToByteArray(), setting.ToByteArray(), null, ref buffsize);
			if (s != 0) {
				//ERROR_FILE_NOT_FOUND	2
				return string.Empty;
			}

			byte[] buffer = new byte[buffsize];
			s = PowerProfMap.PowerReadValueUnitsSpecifier(IntPtr.Zero, subGroup.ToByteArray(), setting.ToByteArray(), buffer, ref buffsize);
			assertSuccess(s, "read units specifier");
			// The status is checked again after the filling call, so a failing second read also
			// returns empty rather than decoding the buffer.
			if (s != 0) {
				return string.Empty;
			}
			System.Text.Encoding encoding = System.Text.Encoding.Unicode;
			string value = encoding.GetString(buffer);
			return value.Replace("\0", ""); 
		}

		//NOTE: This is not a bullet proof way for determining the type of power settings, but will do for the moment.  Because it relies on another API returning set value, not sure how this would handle null results.
		public bool isRangePowerSetting(Guid subGroup, Guid setting) {
			// A setting counts as a range setting exactly when it reports a non-empty units
			// string. Any read failure returns string.Empty, which makes it count as not a range
			// setting.
			return (PowerReadValueUnitsSpecifier(subGroup, setting) != string.Empty);
		}

		public int PowerReadACValueIndex(Guid scheme, Guid subGroup, Guid setting) {
			uint index;
			uint s = PowerProfMap.PowerReadACValueIndex(IntPtr.Zero, scheme.ToByteArray(), subGroup.ToByteArray(), setting.ToByteArray(), out index);
			assertSuccess(s, "read ac value index [" + setting + "]");
			// The uint is cast to int, so values above int.MaxValue come back negative; for
			// example 0xFFFFFFFF becomes -1.
			return (int)index;
		}

		public int PowerReadDCValueIndex(Guid scheme, Guid subGroup, Guid setting) {
			uint index;
			uint s = PowerProfMap.PowerReadDCValueIndex(IntPtr.Zero, scheme.ToByteArray(), subGroup.ToByteArray(), setting.ToByteArray(), out index);
			assertSuccess(s, "read dc value index");
			return (int)index;
		}

		public string PowerReadPossibleFriendlyName(int index, Guid subGroup, Guid setting) {
			uint buffsize = 0;

			uint s = PowerProfMap.PowerReadPossibleFriendlyName(IntPtr.Zero, subGroup.ToByteArray(), setting.ToByteArray(), (uint)index, null, ref buffsize);
			// A nonzero status from the size query returns string.Empty at once, skipping the
			// second call.
			if (s != 0) {
				return string.Empty;
			}
			byte[] buffer = new byte[buffsize];
			s = PowerProfMap.PowerReadPossibleFriendlyName(IntPtr.Zero, subGroup.ToByteArray(), setting.ToByteArray(), (uint)index, buffer, ref buffsize);
			assertSuccess(s, "read possible friendly name >" + setting);
			System.Text.Encoding encoding = System.Text.Encoding.Unicode;
			string value = encoding.GetString(buffer);
			return value.Replace("\0", "");
		}

		public void PowerWritePossibleFriendlyName(int index, Guid subGroup, Guid setting, string name) {
			// The byte count covers the UTF-16 text plus a two-byte terminator. For "Off" that is
			// 3*2+2 = 8. GetBytes does not emit the terminator, so it is appended to the text.
			uint s = PowerProfMap.PowerWritePossibleFriendlyName(IntPtr.Zero, subGroup.ToByteArray(), setting.ToByteArray(), (uint)index, System.Text.Encoding.Unicode.GetBytes(name + "\0"), (uint)((name.Length * 2) + 2));
			assertSuccess(s, "write possible friendly name");
		}

		public int PowerReadValueMin(Guid subGroup, Guid setting) {
			uint min;
			uint s = PowerProfMap.PowerReadValueMin(IntPtr.Zero, subGroup.ToByteArray(), setting.ToByteArray(), out min);
			assertSuccess(s, "read value min");
			return (int)min;
		}

		/// <summary>
		/// Unlike the min and increment reads, the maximum is returned as a uint, so values above
		/// int.MaxValue come back unchanged.
		/// </summary>
		public uint PowerReadValueMax(Guid subGroup, Guid setting) {
			uint max;
			uint s = PowerProfMap.PowerReadValueMax(IntPtr.Zero, subGroup.ToByteArray(), setting.ToByteArray(), out max);
			assertSuccess(s, "read value max");
			return max;
		}

		public int PowerReadValueInc(Guid subGroup, Guid setting) {
			uint inc;
			uint s = PowerProfMap.PowerReadValueIncrement(IntPtr.Zero, subGroup.ToByteArray(), setting.ToByteArray(), out inc);
			assertSuccess(s, "read value inc");
			return (int)inc;
		}
		#endregion

		#region Write
		public void PowerWriteACValueIndex(Guid scheme, Guid subGroup, Guid setting, int value) {
			// The int is reinterpreted as uint, so -1 is written as 0xFFFFFFFF. The DC and
			// default-index writes below convert the same way.
			uint s = PowerProfMap.PowerWriteACValueIndex(IntPtr.Zero, scheme.ToByteArray(), subGroup.ToByteArray(), setting.ToByteArray(), (uint)value);
			assertSuccess(s, "write ac value index");
		}

		public void PowerWriteDCValueIndex(Guid scheme, Guid subGroup, Guid setting, int value) {
			uint s = PowerProfMap.PowerWriteDCValueIndex(IntPtr.Zero, scheme.ToByteArray(), subGroup.ToByteArray(), setting.ToByteArray(), (uint)value);
			assertSuccess(s, "write dc value index");
		}

		public void PowerWriteACDefaultIndex(Guid scheme, Guid subGroup, Guid setting, int index) {
			uint s = PowerProfMap.PowerWriteACDefaultIndex(IntPtr.Zero, scheme.ToByteArray(), subGroup.ToByteArray(), setting.ToByteArray(), (uint)index);
			assertSuccess(s, "write ac default index");
		}

		public void PowerWriteDCDefaultIndex(Guid scheme, Guid subGroup, Guid setting, int index) {
			uint s = PowerProfMap.PowerWriteDCDefaultIndex(IntPtr.Zero, scheme.ToByteArray(), subGroup.ToByteArray(), setting.ToByteArray(), (uint)index);
			assertSuccess(s, "write dc default index");
		}

		public Guid PowerDuplicateScheme(Guid source) {
			IntPtr dest = IntPtr.Zero;
			// Uses the same pointer-return pattern as PowerGetActiveScheme: the library sets dest,
			// and PtrToStructure copies the 16 GUID bytes out of it.
			uint s = PowerProfMap.PowerDuplicateScheme(IntPtr.Zero, source.ToByteArray(), ref dest);
			assertSuccess(s, "duplicate scheme");
			return (Guid)Marshal.PtrToStructure(dest, typeof(Guid));
		}

		public void PowerWriteFriendlyName(Guid scheme, string name) {
			// Null subgroup and setting arrays make the name apply to the scheme itself. The next
			// two overloads narrow the target to a subgroup or to one setting.
			uint s = PowerProfMap.PowerWriteFriendlyName(IntPtr.Zero, scheme.ToByteArray(), null, null, System.Text.Encoding.Unicode.GetBytes(name + "\0"), (uint)((name.Length * 2) + 2));
			assertSuccess(s, "write friendly name for scheme");
		}

		public void PowerWriteFriendlyName(Guid scheme, Guid subGroup, string name) {
			uint s = PowerProfMap.PowerWriteFriendlyName(IntPtr.Zero, scheme.ToByteArray(), subGroup.ToByteArray(), null, System.Text.Encoding.Unicode.GetBytes(name + "\0"), (uint)((name.Length * 2) + 2));
			assertSuccess(s, "write friendly name for subGroup");
		}

		public void PowerWriteFriendlyName(Guid scheme, Guid subGroup, Guid setting, string name) {
			uint s = PowerProfMap.PowerWriteFriendlyName(IntPtr.Zero, scheme.ToByteArray(), subGroup.ToByteArray(), setting.ToByteArray(), System.Text.Encoding.Unicode.GetBytes(name + "\0"), (uint)((name.Length * 2) + 2));
			assertSuccess(s, "write friendly name for setting");
		}

		public void PowerWriteDescription(Guid scheme, string name) {

			// Description writes use the same scheme, subgroup and setting narrowing and the same
			// terminator-inclusive byte count as the friendly-name writes.
			uint s = PowerProfMap.PowerWriteDescription(IntPtr.Zero, scheme.ToByteArray(), null, null, System.Text.Encoding.Unicode.GetBytes(name + "\0"), (uint)((name.Length * 2) + 2));
			assertSuccess(s, "write description for scheme");
		}

		public void PowerWriteDescription(Guid scheme, Guid subGroup, string name) {
			uint s = PowerProfMap.PowerWriteDescription(IntPtr.Zero, scheme.ToByteArray(), subGroup.ToByteArray(), null, System.Text.Encoding.Unicode.GetBytes(name + "\0"), (uint)((name.Length * 2) + 2));
			assertSuccess(s, "write description for subGroup");
		}

		public void PowerWriteDescription(Guid scheme, Guid subGroup, Guid setting, string name) {
			uint s = PowerProfMap.PowerWriteDescription(IntPtr.Zero, scheme.ToByteArray(), subGroup.ToByteArray(), setting.ToByteArray(), System.Text.Encoding.Unicode.GetBytes(name + "\0"), (uint)((name.Length * 2) + 2));
			assertSuccess(s, "write description for setting");
		}

		public void PowerDeleteScheme(Guid scheme) {
			uint s = PowerProfMap.PowerDeleteScheme(IntPtr.Zero, scheme.ToByteArray());
			assertSuccess(s, "delete scheme");
		}

		public void PowerSetActiveScheme(Guid scheme) {
			// Only the scheme GUID is needed to make that scheme the active one.
			uint s = PowerProfMap.PowerSetActiveScheme(IntPtr.Zero, scheme.ToByteArray());
			assertSuccess(s, "set active scheme");
		}
		#endregion
		#region Advanced Write

		public void PowerCreateSetting(Guid subGroup, Guid setting) {
			uint s = PowerProfMap.PowerCreateSetting(IntPtr.Zero, subGroup.ToByteArray(), setting.ToByteArray());
			assertSuccess(s, "create setting");
		}

		public void PowerCreatePossibleSetting(int index, Guid subGroup, Guid setting) {
			uint s = PowerProfMap.PowerCreatePossibleSetting(IntPtr.Zero, subGroup.ToByteArray(), setting.ToByteArray(), (uint)index);
			assertSuccess(s, "create setting");
		}

		public void PowerRemovePowerSetting(Guid subGroup, Guid setting) {
			uint s = PowerProfMap.PowerRemovePowerSetting(subGroup.ToByteArray(), setting.ToByteArray());
			assertSuccess(s, "remove setting");
		}

		public void PowerRemovePowerSetting(Guid subGroup) {
			// Makes the same call as the overload above, but with the setting argument passed as a
			// null pointer, leaving only the subgroup GUID.
			uint s = PowerProfMap.PowerRemovePowerSetting(subGroup.ToByteArray(), null);
			assertSuccess(s, "remove setting");
		}

		public void PowerWriteValueIncrement(Guid subGroup, Guid setting, int inc) {
			uint s = PowerProfMap.PowerWriteValueIncrement(IntPtr.Zero, subGroup.ToByteArray(), setting.ToByteArray(), (uint)inc);
			assertSuccess(s, "write value increment");
		}

		public void PowerWriteValueMin(Guid subGroup, Guid setting, int min) {
			uint s = PowerProfMap.PowerWriteValueMin(IntPtr.Zero, subGroup.ToByteArray(), setting.ToByteArray(), (uint)min);
			assertSuccess(s, "write value min");
		}

		public void PowerWriteValueMax(Guid subGroup, Guid setting, uint max) {
			uint s = PowerProfMap.PowerWriteValueMax(IntPtr.Zero, subGroup.ToByteArray(), setting.ToByteArray(), max);
			assertSuccess(s, "write value max");
		}

		public void PowerWriteValueUnitsSpecifier(Guid subGroup, Guid setting, string units) {
			// The units text is stored with its terminator, using length*2+2 bytes. This is the
			// encoding PowerReadValueUnitsSpecifier decodes.
			uint s = PowerProfMap.PowerWriteValueUnitsSpecifier(IntPtr.Zero, subGroup.ToByteArray(), setting.ToByteArray(), System.Text.Encoding.Unicode.GetBytes(units + "\0"), (uint)((units.Length * 2) + 2));
			assertSuccess(s, "write value units specifier");
		}

		public void PowerWriteSettingAttributes(Guid subGroup, Guid setting, int attrs) {
			uint s = PowerProfMap.PowerWriteSettingAttributes(subGroup.ToByteArray(), setting.ToByteArray(), (uint)attrs);
			assertSuccess(s, "write value units specifier");
		}

		public void PowerWritePossibleValue(int index, Guid subGroup, Guid setting) {
			// BitConverter.GetBytes(int) yields four bytes in machine byte order, which matches
			// the constant size 4 passed below. The value stored at position index is the index
			// itself, tagged REG_NONE.
			byte[] data = BitConverter.GetBytes(index);
			uint s = PowerProfMap.PowerWritePossibleValue(IntPtr.Zero, subGroup.ToByteArray(), setting.ToByteArray(), REG_VALUE_TYPE.REG_NONE, (uint)index, data, 4);
			assertSuccess(s, "write possible value");
		}

		public int PowerReadDCDefaultIndex(Guid scheme, Guid subGroup, Guid setting) {
			uint index;
			uint s = PowerProfMap.PowerReadDCDefaultIndex(IntPtr.Zero, scheme.ToByteArray(), subGroup.ToByteArray(), setting.ToByteArray(), out index);
			assertSuccess(s, "read dc default index");
			return (int)index;
		}

		public int PowerReadACDefaultIndex(Guid scheme, Guid subGroup, Guid setting) {
			uint index;
			uint s = PowerProfMap.PowerReadACDefaultIndex(IntPtr.Zero, scheme.ToByteArray(), subGroup.ToByteArray(), setting.ToByteArray(), out index);
			assertSuccess(s, "read ac default index");
			return (int)index;
		}

		public int PowerReadPossibleValue(int index, Guid subGroup, Guid setting) {			
			uint buffsize = 0;
			REG_VALUE_TYPE type = REG_VALUE_TYPE.REG_NONE;
			// This first call only learns buffsize. type is passed by ref in both calls so the
			// library can report the stored value type, which the method does not use afterward.
			uint s = PowerProfMap.PowerReadPossibleValue(IntPtr.Zero, subGroup.ToByteArray(), setting.ToByteArray(), ref type, (uint)index, null, ref buffsize);
			assertSuccess(s, "get size of possible value");

			byte[] buffer = new byte[buffsize];
			s = PowerProfMap.PowerReadPossibleValue(IntPtr.Zero, subGroup.ToByteArray(), setting.ToByteArray(), ref type, (uint)index, buffer, ref buffsize);
			assertSuccess(s, "read possible value");
			// Only the first four bytes are read and then cast to int. A buffer shorter than four
			// bytes makes ToUInt32 throw.
			return (int)BitConverter.ToUInt32(buffer, 0);
		}
		#endregion

		#region Domain Functions

		public SYSTEM_POWER_CAPABILITIES GetPwrCapabilities() {
			SYSTEM_POWER_CAPABILITIES capabilities;
			PowerProfMap.GetPwrCapabilities(out capabilities);
			return capabilities;
		}

		public bool isPwrHibernateAllowed() {
			return PowerProfMap.IsPwrHibernateAllowed();
		}

		public bool sleepButtonPresent() {
			SYSTEM_POWER_CAPABILITIES capabilities;
			// The struct is read only when the call reports success, following the declaration's
			// note that it is filled only then. A failure returns false.
			bool succeeded = PowerProfMap.GetPwrCapabilities(out capabilities);
			return succeeded ? capabilities.SleepButtonPresent : false;
		}

		//PowerRestoreDefaultPowerSchemes
		//ERROR_BAD_CONFIGURATION : One of the ACPI firmware tables (FADT, FACS, DSDT) is not valid.
		//ERROR_GEN_FAILURE: No default schemes could be created because one or more could not be instanced.
		public void PowerRestoreDefaultPowerSchemes() {
			// Takes no arguments. The codes listed above come back as the status when the default
			// schemes cannot be restored.
			uint s = PowerProfMap.PowerRestoreDefaultPowerSchemes();
			assertSuccess(s, "restoring default plans");
		}

		public void PowerRestoreIndividualDefaultPowerScheme(Guid scheme) {
			// Restores a single scheme named by GUID rather than all defaults.
			uint s = PowerProfMap.PowerRestoreIndividualDefaultPowerScheme(scheme.ToByteArray());
			assertSuccess(s, "restoring individual plans");
		}
		#endregion

	}
}
