namespace GarriVel.GalraLix.Tester
{
    /// <summary>
    /// Result starts false, so a step reads as failed until set.
    /// </summary>
    public class UpgradeData
    {
        /// <summary>
        /// Is Verifiy. Read only.
        /// </summary>
        public bool Verifiy { get; private set; }
        /// <summary>
        /// Test Result. Read and write.
        /// </summary>
        public bool Result { get; set; }
        /// <summary>
        /// Create a instance of <see cref="GarriVel.GalraLix.Tester.UpgradeData"/>. 
        /// </summary>
        /// <param name="verifiy">Is verifiy.</param>
        public UpgradeData(bool verifiy)
        {
            // Only place Verifiy is set; it never changes afterward.
            Verifiy = verifiy;
        }
    }
}
