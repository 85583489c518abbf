/*
 * Holds the outcome of one connection attempt together with the part of the app that started it,
 * and can turn that starting point into a readable phrase. A new result starts with no device and
 * the socket-not-ready flag cleared. The caller fills in Device, SocketNotReady and
 * TokenAuthenticationFailed as the attempt goes on. The originator has no setter and stays as
 * given to the constructor.
 */
using MELTAZA.LANLEBEX.Vienna.Core.Common;
using Vienna.Core.Model;

namespace MELTAZA.LANLEBEX.Vienna.Core.Common
{
    public enum eConnectionThreadOriginator { eCto_unknown, eCtoAppStartup, eCtoAppLifeCycle, eCtoDeviceBindingWizard, eCtoManageComponentListSelection,
        eCtoManageComponentListReload, eCtoReconnectOnPollingTimedOut, eCtoBTadapterGotEnabled,
        eCtoBTreconnecting, eCtoConnectToDefaultDevice };

    /// <summary>
    /// Class ConnectionThreadResult
    /// </summary>
    public class ConnectionThreadResult
    {
        private eConnectionThreadOriginator _originator;

        public ConnectionThreadResult(eConnectionThreadOriginator originator)
        {
            _originator = originator;
            Device = null;
            SocketNotReady = false;
        }

        public ObDevice Device { get; set; }

        public bool SocketNotReady { get; set; }

        public eConnectionThreadOriginator Originator
        {
            get
            {
                return _originator;
            }
        }
        
        /// <summary>
        /// The constructor does not set this flag, so it starts false until the caller reports a
        /// failed token check.
        /// </summary>
        public bool TokenAuthenticationFailed { get; set; }
        
        /// <summary>
        /// Seven originators have their own phrase. The rest fall to the default branch, which
        /// returns the enum name in square brackets: eCtoBTreconnecting, eCtoConnectToDefaultDevice
        /// and eCto_unknown, plus any value outside the enum. For example, eCtoBTreconnecting gives
        /// "[eCtoBTreconnecting]".
        /// </summary>
        public static string OriginatorName(eConnectionThreadOriginator originator)
        {
            switch (originator)
            {
                case eConnectionThreadOriginator.eCtoDeviceBindingWizard:
                    {
                        return "device binding wizard";
                    }
                case eConnectionThreadOriginator.eCtoManageComponentListSelection:
                    {
                        return "selected at manage components list";
                    }
                case eConnectionThreadOriginator.eCtoAppLifeCycle:
                    {
                        return "app lifecycle";
                    }
                case eConnectionThreadOriginator.eCtoAppStartup:
                    {
                        return "app startup";
                    }
                case eConnectionThreadOriginator.eCtoManageComponentListReload:
                    {
                        return "reloading manage components device list";
                    }
                case eConnectionThreadOriginator.eCtoReconnectOnPollingTimedOut:
                    {
                        return "reconnecting after polling timed out";
                    }
                case eConnectionThreadOriginator.eCtoBTadapterGotEnabled:
                    {
                        return "reconnecting after Bluetooth adapter became enabled";
                    }

                default:
                    {
                        return "[" + originator.ToString() + "]";
                    }
            }
        }

    }
}
