namespace MELTAZA.LANLEBEX.Core.Trace
{
    public enum LogMessageType
    {
        Debug,
        Info,
        Warning,
        Error,
        Critical
    }
}
