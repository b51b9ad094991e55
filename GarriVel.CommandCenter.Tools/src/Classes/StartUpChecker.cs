/*
 * Decides whether the program must refuse to start. It refuses when the OS is reported as
 * unsupported. It also refuses when the two-letter prefix of the current UI culture is not one of
 * seventeen fixed language codes.
 */
using System.Collections.Generic;
using System.Globalization;
using GarriVel.Tools;

namespace GarriVel.CommandCenter.Tools.Classes
{
    public static class StartUpChecker
    {
        public static bool CannotStart()
        {
            List<string> supportedLanguages = new List<string>
                                               {
                                                   "de",
                                                   "en",
                                                   "es",
                                                   "fr",
                                                   "ja",
                                                   "nl",
                                                   "it",
                                                   "ar",
                                                   "zh",
                                                   "da",
                                                   "fi",
                                                   "ko",
                                                   "no",
                                                   "pt",
                                                   "ru",
                                                   "sv",
                                                   "tr"
                                               };
            if (SystemInfo.OS == OS.NotSupported)
                return true;
            // Only the first two letters count, so "pt-BR" checks "pt" and "zh-Hans" checks "zh".
            // "nb-NO" gives "nb", which is not listed, so the program cannot start. A culture name
            // shorter than two characters, such as the invariant culture's empty name, makes
            // Substring throw.
            if (!supportedLanguages.Contains(CultureInfo.CurrentUICulture.Name.Substring(0, 2).ToLower()))
                return true;
            return false;
        }
    }
}
