namespace Server.IO
{
    /// <summary>
    /// What an IO device calls back on its owner, the script interface.
    /// </summary>
    public interface InterfaceIO
    {
        void trigger(string InputName, string Message);
    }
}
