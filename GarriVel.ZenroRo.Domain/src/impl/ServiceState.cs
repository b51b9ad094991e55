namespace GarriVel.ZenroRo.Domain.impl
{
    /// <summary>
    /// Service states of SERVICE_STATUS.dwCurrentState.
    /// </summary>
    public static class ServiceState
    {
        public const int Stopped = 1;
        public const int Running = 4;
    }
}
