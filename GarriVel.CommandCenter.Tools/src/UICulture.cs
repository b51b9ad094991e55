/*
 * Uses the Culture app setting when it is present, and otherwise the current UI culture. An
 * invalid name in the setting makes the CultureInfo constructor throw.
 */
using System.Configuration;
using System.Globalization;

namespace GarriVel.CommandCenter.Tools {
    public class UICulture {
        public static CultureInfo Current {
            get {
                if (string.IsNullOrEmpty(ConfigurationManager.AppSettings["Culture"])) {
                    return CultureInfo.CurrentUICulture;
                }

                return new CultureInfo(ConfigurationManager.AppSettings["Culture"]);
            }
        }
    }
}
