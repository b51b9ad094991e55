/*
 * Reads the model through the board delegate and falls back to FromWMI when that read fails.
 * ModelVerificator.ALXModelShouldPrevail then chooses between that value and FromRegistry. The
 * method returns true and hands back the chosen model only when the choice differs from the read
 * value; otherwise it returns false with the read value. It writes nothing itself.
 */
namespace GarriVel.CommandCenter.Tools.Classes
{
    public delegate bool ReadModelFromBoardDelegate(out string model);
    public class ModelProviderWithBoardSupportClass : ModelProviderClass, ModelProviderWithBoardSupport
    {
        private readonly ReadModelFromBoardDelegate readModelFromBoard;

        public ModelProviderWithBoardSupportClass(ReadModelFromBoardDelegate readBoardModelDelegate)
        {
            this.readModelFromBoard = readBoardModelDelegate;
        }

        public bool ReadRealtimeModelAndSyncWithRegistryValueIfNeeded(out string model)
        {
            if (!this.readModelFromBoard(out model))
            {
                model = this.FromWMI;
            }
            string modelToInformToUser = ModelVerificator.ALXModelShouldPrevail(model, this.FromRegistry);
            if (model == modelToInformToUser)
            {
                return false;
            }

            model = modelToInformToUser;
            return true;
        }
    }
}
