// Stand-in for the prosthesis (device): the link end of the master unit. It reads frames of the
// remoting framing from one stream and writes its answers to another, answers from ProsthesisState,
// which it keeps in a file so that it outlives the process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MELTAZA.LANLEBEX.DeviceRemoting.Authentication;
using MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling;
using MELTAZA.LANLEBEX.DeviceRemoting.ViennaRemoting;
using Newtonsoft.Json;

namespace Prosthesis
{
    /// <summary>
    /// A simulated prosthesis with a Bluetooth name and a pairing PIN. Each ServeAsync call is one
    /// connection: the pairing exchange (PIN or token) comes first, then commands are answered and
    /// dumps are sent while dumping is on. Answering = false makes it fall silent (connection loss).
    /// With a state file, the state is read from it when it exists and written to it when a command
    /// or a pairing has changed it.
    /// </summary>
    public class SimulatedProsthesis
    {
        private const int DUMP_INTERVAL_IN_MILLISECONDS = 100;
        private static readonly JsonSerializerSettings StateSettings = new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace };
        private readonly string stateFile;
        private string savedState;

        public SimulatedProsthesis(string name, string pin, string stateFile = null)
        {
            Name = name;
            Pin = pin;
            State = new ProsthesisState(name);
            this.stateFile = stateFile;
            IsNew = stateFile == null || !File.Exists(stateFile);
            if (!IsNew)
            {
                savedState = File.ReadAllText(stateFile);
                JsonConvert.PopulateObject(savedState, State, StateSettings);
            }
        }

        /// <summary>False when the state was read from the state file.</summary>
        public bool IsNew { get; }

        public string Name { get; }

        public string Pin { get; }

        public ProsthesisState State { get; }

        /// <summary>
        /// While false, received frames are dropped and no dump is sent.
        /// </summary>
        public bool Answering { get; set; } = true;

        /// <summary>
        /// Serves one connection until the input stream ends or the token is cancelled.
        /// </summary>
        public async Task ServeAsync(Stream input, Stream output, CancellationToken cancellationToken = default)
        {
            var connection = new Connection(output);
            var codec = new FrameCodec();
            var buffer = new byte[1024];
            var dumping = DumpAsync(connection, cancellationToken);
            try
            {
                int count;
                while (!cancellationToken.IsCancellationRequested
                       && (count = await input.ReadAsync(buffer, 0, buffer.Length, cancellationToken)) > 0)
                {
                    foreach (var frame in codec.Decode(buffer, count))
                    {
                        if (Answering)
                        {
                            OnFrame(connection, frame);
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (IOException)
            {
            }
            finally
            {
                connection.Closed = true;
                await dumping;
            }
        }

        private void OnFrame(Connection connection, Frame frame)
        {
            if (frame.ProtocolId == ViennaDevice.BASIC_PROTOCOL_ID && frame.Payload.Length > 0)
            {
                connection.Send(ViennaDevice.BASIC_PROTOCOL_ID, Authenticate(connection, frame.Payload));
            }
            else if (frame.ProtocolId == ViennaDevice.VIENNA_PROTOCOL_ID && connection.Authenticated && frame.Payload.Length > 0)
            {
                var commandType = ViennaProtocol.DecodeCommand(frame.Payload, out var parameter);
                byte[] answer;
                lock (State)
                {
                    answer = State.Execute(commandType, parameter);
                    Save();
                }

                if (answer != null)
                {
                    connection.Send(ViennaDevice.VIENNA_PROTOCOL_ID, answer);
                }
            }
        }

        // PIN request: a right PIN gets a new token; token request: only a token issued before.
        private byte[] Authenticate(Connection connection, byte[] request)
        {
            var data = request.Skip(1).ToArray();
            if (request[0] == SimpleAuthenticator.PIN_REQUEST)
            {
                if (Encoding.ASCII.GetString(data) != Pin)
                {
                    return new byte[] { SimpleAuthenticator.PIN_REQUEST, 1 };
                }

                var token = new byte[8];
                using (var random = RandomNumberGenerator.Create())
                {
                    random.GetBytes(token);
                }

                lock (State)
                {
                    State.IssuedTokens.Add(token);
                    Save();
                }

                connection.Authenticated = true;
                return new byte[] { SimpleAuthenticator.PIN_REQUEST, 0 }.Concat(token).ToArray();
            }

            if (request[0] == SimpleAuthenticator.TOKEN_REQUEST)
            {
                lock (State)
                {
                    connection.Authenticated = State.IssuedTokens.Any(x => x.SequenceEqual(data));
                }

                return new byte[] { SimpleAuthenticator.TOKEN_REQUEST, (byte)(connection.Authenticated ? 0 : 1) };
            }

            return new byte[] { request[0], 1 };
        }

        private void Save()
        {
            var state = stateFile == null ? null : JsonConvert.SerializeObject(State);
            if (state != null && state != savedState)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(stateFile)));
                File.WriteAllText(stateFile, state);
                savedState = state;
            }
        }

        private async Task DumpAsync(Connection connection, CancellationToken cancellationToken)
        {
            while (!connection.Closed && !cancellationToken.IsCancellationRequested)
            {
                try
                {
                    await Task.Delay(DUMP_INTERVAL_IN_MILLISECONDS, cancellationToken);
                }
                catch (OperationCanceledException)
                {
                    return;
                }

                byte[] dump;
                lock (State)
                {
                    dump = connection.Authenticated && Answering ? State.CreateDump() : null;
                }

                if (dump != null && !connection.Closed)
                {
                    connection.Send(ViennaDevice.VIENNA_PROTOCOL_ID, dump);
                }
            }
        }

        private class Connection
        {
            private readonly Stream output;

            public Connection(Stream output)
            {
                this.output = output;
            }

            public bool Authenticated { get; set; }

            public bool Closed { get; set; }

            public void Send(byte protocolId, byte[] payload)
            {
                var frame = FrameCodec.Encode(protocolId, payload);
                lock (output)
                {
                    try
                    {
                        output.Write(frame, 0, frame.Length);
                        output.Flush();
                    }
                    catch (IOException)
                    {
                        Closed = true;
                    }
                    catch (ObjectDisposedException)
                    {
                        Closed = true;
                    }
                }
            }
        }
    }
}
