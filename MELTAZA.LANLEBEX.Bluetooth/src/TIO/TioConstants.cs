/*
 * Holds the TIO service and UART characteristic UUIDs, credit and data-size limits, and a trace
 * tag.
 */
namespace MELTAZA.LANLEBEX.Bluetooth.TIO
{
    public class TioConstants
    {
        /// <summary>
        /// Unlike the constants, this is a mutable static that starts at 155, so any change affects
        /// every user in the process.
        /// </summary>
        public static int MtuSize { get; set; } = 155;

        public const string SERVICE_UUID = "0000FEFB-0000-1000-8000-00805F9B34FB";

        public const int MAX_UART_CREDITS_COUNT = 64;
        public const int MAX_UART_DATA_SIZE = 20;
        /// <summary>
        /// Set equal to MAX_UART_DATA_SIZE, so both are 20.
        /// </summary>
        public const int MAX_UART_DATA_SIZE_EXTENDED = MAX_UART_DATA_SIZE;

        public const string TRACE_TAG = "BTLE_TIO";

        // RX UART

        public const string UART_RX_UUID = "00000001-0000-1000-8000-008025000000";

        // TX UART

        public const string UART_TX_UUID = "00000002-0000-1000-8000-008025000000";

        // RX FLOWCONTROL

        public const string UART_RX_CREDITS_UUID = "00000003-0000-1000-8000-008025000000";

        // TX FLOWCONTROL

        public const string UART_TX_CREDITS_UUID = "00000004-0000-1000-8000-008025000000";

        // SIZE

        public const string UART_SIZE_WRITE_UUID = "00000009-0000-1000-8000-008025000000";
        /// <summary>
        /// The UART UUIDs share one suffix and differ only in their first group.
        /// </summary>
        public const string UART_SIZE_READ_UUID = "0000000A-0000-1000-8000-008025000000";
    }
}
