/*
 * Carries an authorization request from a remote device: the source or just its address, whether
 * an automatic reply is possible, and whether a code is needed.
 */
using System;

namespace MELTAZA.LANLEBEX.Bluetooth.Events
{
    [System.Obsolete("This doesn't work well on Android and shouldn't be used")]
    public class BluetoothAuthorizationRequestEventArgs : EventArgs
    {
        /// <summary>
        /// Copies Address once, so a null source throws here and later address changes are not
        /// seen.
        /// </summary>
        public BluetoothAuthorizationRequestEventArgs(IBluetoothDataSource source, bool automaticReplyPossible, bool needsCode)
        {
            this.Source = source;
            this.SourceAddress = source.Address;
            this.AutomaticReplyPossible = automaticReplyPossible;
            this.NeedsCode = needsCode;
        }

        /// <summary>
        /// Source stays null, so consumers must rely on SourceAddress.
        /// </summary>
        public BluetoothAuthorizationRequestEventArgs(string sourceAddress, bool automaticReplyPossible, bool needsCode)
        {
            this.SourceAddress = sourceAddress;
            this.AutomaticReplyPossible = automaticReplyPossible;
            this.NeedsCode = needsCode;
        }

        public bool AutomaticReplyPossible { get; }
        public bool NeedsCode { get; }
        public IBluetoothDataSource Source { get; }
        public string SourceAddress { get; }
    }
}
