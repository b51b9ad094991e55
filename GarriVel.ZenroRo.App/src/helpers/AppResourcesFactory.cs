/*
 * Creates a new AppResourcesClass on each call and returns it as the AppResources type.
 */
using GarriVel.ZenroRo.App.Resources;

namespace GarriVel.ZenroRo.App.helpers {
    public class AppResourcesFactory {

        public static AppResources NewAppResources() { return new AppResourcesClass(); }


    }
}
