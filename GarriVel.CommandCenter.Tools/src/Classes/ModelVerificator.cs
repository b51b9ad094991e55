/*
 * Picks between a live model name and a registry model name. When the two differ, it favors
 * whichever contains "alx", ignoring case.
 */
namespace GarriVel.CommandCenter.Tools.Classes {
    public static class ModelVerificator {
        public static string ALXModelShouldPrevail(string realTimeModel, string registryModel) {
            if (string.IsNullOrEmpty(registryModel) || realTimeModel == registryModel || (!realTimeModel.ToLower().Contains("alx") && !registryModel.ToLower().Contains("alx"))) {
                return realTimeModel;
            }

            // If both names contain alx, the live name wins, so "ALX-A" beats "alx-b". A live
            // "m17x" with a registry "alx" gives the registry name.
            string prevailModel = realTimeModel.ToLower().Contains("alx") ? realTimeModel : registryModel;

            return prevailModel;
        }
    }
}
