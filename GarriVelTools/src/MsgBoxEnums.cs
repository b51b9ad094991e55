namespace GarriVel.Tools
{
    public enum MsgBoxIcon
    {
        None,
        Error,
        Exclamation,
        Information,
        Question
    }

    public enum MsgBoxButtons
    {
        OK,
        OKCancel,
        YesNo
    }

    /// <summary>
    /// Same members in the same order as MsgBoxDefaultButton, which names a button by its result.
    /// </summary>
    public enum MsgBoxResult
    {
        OK,
        Cancel,
        Yes,
        No
    }

    public enum MsgBoxDefaultButton
    {
        OK,
        Cancel,
        Yes,
        No
    }
}
