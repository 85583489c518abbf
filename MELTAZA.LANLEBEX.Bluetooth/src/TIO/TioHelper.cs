/*
 * Maps a raw integer to a TIO operation mode.
 */
namespace MELTAZA.LANLEBEX.Bluetooth.TIO
{
    public static class TioHelper
    {
        public static TioOperationMode OperationModeFromValue(int value)
        {
            switch (value)
            {
                case 0:
                    return TioOperationMode.BondingOnly;

                case 1:
                    return TioOperationMode.Functional;
                    
                // Any value other than 0 or 1 lands here, so 16, 2 and -1 all give
                // BondableFunctional.
                default:
                    return TioOperationMode.BondableFunctional;
            }
        }
    }
}
