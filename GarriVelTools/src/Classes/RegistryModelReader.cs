using System;

namespace GarriVel.Tools.Classes
{
    /// <summary>
    /// The model the lighting installer and tester keep in the registry; empty when there is none.
    /// </summary>
    public class RegistryModelReader : ModelReader
    {
        public RegistryService RegistryService { get; set; }

        public string Read()
        {
            return Convert.ToString(RegistryService.GetRegistryValue("Model", ""));
        }
    }
}
