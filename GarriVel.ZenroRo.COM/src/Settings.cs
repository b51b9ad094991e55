/*
 * Holds the COM identifiers used by the interop attributes, plus the subgroup and setting GUIDs
 * that both PowerProf write methods pass to the native calls.
 */
using System;  
  
namespace GarriVel.ZenroRo.COM  
{
	public class Settings
    {
        public const string APPIDFusionCom = "BD67F0A7-4C42-42fa-8CF0-A2CDD61FC6B3";
        public const string IIDPowerProf = "BD67F0A7-AAAA-42fa-8CF0-A2CDD61FC6B3";
        public const string CLASSIDPowerProf = "BD67F0A7-BBBB-42fa-8CF0-A2CDD61FC6B3";
        public static Guid Additional = new Guid("fea3413e-7e05-4911-9a71-700331f1c294");
        public static Guid PasswordOnWake = new Guid("0e796bdb-100d-47d6-a2d5-f7d2daa51f51");
    }
}  
