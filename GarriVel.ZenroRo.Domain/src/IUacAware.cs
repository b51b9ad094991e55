namespace GarriVel.ZenroRo.Domain
{
    public interface IUacAware
    {
        /// <summary>
        /// Unlocks the admin-only settings through the elevated COM writer.
        /// </summary>
        void elevateUAC();
    }
}
