using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling;
using MELTAZA.LANLEBEX.DeviceRemoting.ViennaRemoting;

namespace MELTAZA.LANLEBEX.DeviceRemoting.Authentication
{
    public enum AuthenticationResult
    {
        Accepted,
        Refused,
        TimedOut
    }

    /// <summary>
    /// The pairing exchange on the device's BASICPROTOCOL, one request at a time:
    ///   PIN:   'A' | PIN (ASCII)      answered 'A' | 0 | token bytes   or  'A' | nonzero (refused)
    ///   token: 'T' | token bytes      answered 'T' | 0                 or  'T' | nonzero (refused)
    /// The token the device gives for a right PIN is kept in Token, for reconnecting without the PIN.
    /// </summary>
    public class SimpleAuthenticator
    {
        public const byte PIN_REQUEST = 0x41;
        public const byte TOKEN_REQUEST = 0x54;

        private readonly ViennaDevice device;
        private TaskCompletionSource<byte[]> pendingReply;
        private byte pendingRequest;

        public SimpleAuthenticator(ViennaDevice device)
        {
            this.device = device;
        }

        public byte[] Token { get; set; }

        // How long a request waits for its reply.
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(5);

        public async Task<AuthenticationResult> AuthenticateAsync(string pinCode, CancellationToken cancellationToken = default)
        {
            var reply = await ExchangeAsync(PIN_REQUEST, Encoding.ASCII.GetBytes(pinCode), cancellationToken);
            if (reply == null)
            {
                return AuthenticationResult.TimedOut;
            }

            if (reply[1] != 0)
            {
                return AuthenticationResult.Refused;
            }

            Token = reply.Skip(2).ToArray();
            return AuthenticationResult.Accepted;
        }

        public async Task<AuthenticationResult> AuthenticateWithTokenAsync(byte[] token, CancellationToken cancellationToken = default)
        {
            var reply = await ExchangeAsync(TOKEN_REQUEST, token, cancellationToken);
            if (reply == null)
            {
                return AuthenticationResult.TimedOut;
            }

            if (reply[1] != 0)
            {
                return AuthenticationResult.Refused;
            }

            Token = token;
            return AuthenticationResult.Accepted;
        }

        /// <summary>
        /// Takes the reply to the pending request; other frames are left unhandled.
        /// </summary>
        internal bool OnProtocolReceived(ProtocolEvent ev)
        {
            var reply = ev.Data.ToArray();
            var tcs = pendingReply;
            if (tcs == null || reply.Length < 2 || reply[0] != pendingRequest)
            {
                return false;
            }

            return tcs.TrySetResult(reply);
        }

        // Sends the request and waits for its reply; null when Timeout passes first.
        private async Task<byte[]> ExchangeAsync(byte request, byte[] data, CancellationToken cancellationToken)
        {
            var tcs = new TaskCompletionSource<byte[]>(TaskCreationOptions.RunContinuationsAsynchronously);
            pendingRequest = request;
            pendingReply = tcs;

            var payload = new byte[data.Length + 1];
            payload[0] = request;
            data.CopyTo(payload, 1);

            using (var timeout = new CancellationTokenSource(Timeout))
            using (timeout.Token.Register(() => tcs.TrySetResult(null)))
            using (cancellationToken.Register(() => tcs.TrySetCanceled()))
            {
                device.Channel.Send(ViennaDevice.BASIC_PROTOCOL, payload);
                try
                {
                    return await tcs.Task;
                }
                finally
                {
                    pendingReply = null;
                }
            }
        }
    }
}
