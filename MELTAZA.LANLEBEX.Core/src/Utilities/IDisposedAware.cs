namespace MELTAZA.LANLEBEX.Core.Utilities
{
    public interface IDisposedAware
    {
        bool IsDisposed { get; }
    }
}
