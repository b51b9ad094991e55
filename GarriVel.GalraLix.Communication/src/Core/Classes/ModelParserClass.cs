namespace GarriVel.GalraLix.Communication.Core.Classes
{
    public class ModelParserClass : ModelParser
    {
        /// <summary>
        /// The board keeps one 8-byte data packet for its model, so the code is the trimmed name
        /// cut to 8 characters: " M11x " gives "M11x".
        /// </summary>
        private const int ModelCodeLength = 8;

        public string ModelCodeFor(string modelName)
        {
            string code = (modelName ?? "").Trim();
            return code.Length > ModelCodeLength ? code.Substring(0, ModelCodeLength) : code;
        }
    }
}
