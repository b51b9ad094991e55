namespace GarriVel.ZenroRo.Domain
{
    public interface IInputController
    {
        /// <summary>
        /// -1 when the last input time cannot be read.
        /// </summary>
        int getSecondsSinceLastUserInput();
    }
}
