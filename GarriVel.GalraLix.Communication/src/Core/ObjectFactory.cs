using GarriVel.GalraLix.Communication.Core.Classes;

namespace GarriVel.GalraLix.Communication.Core
{
    public class ObjectFactory
    {
        public static ModelParser NewModelParser()
        {
            return new ModelParserClass();
        }
    }
}
