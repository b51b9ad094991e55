namespace GarriVel.Tools
{
    /// <summary>
    /// A view that asks the user with a message box and returns the button pressed.
    /// </summary>
    public interface IMsgBox
    {
        MsgBoxResult show(string title, string message, MsgBoxIcon icon, MsgBoxButtons buttons);
    }
}
