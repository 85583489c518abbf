/*
 * Drives a prosthesis device over a ViennaDevice channel by sending typed commands and matching
 * their replies. SendCommandAsync lets only one command be outstanding at a time. It subscribes a
 * one-shot handler to the private MyonicCommandReceived event, then waits for either a response or
 * a timeout. OnProtocolReceived turns incoming Vienna protocol bytes into CommandResponse objects
 * for that event. Dump frames go instead to Prosthesis.MyoPlusMaster. InitializeAsync sends the
 * dump setup and then initializes the prosthesis; only after it succeeds are periodic alive
 * commands sent and BrivaNexInitialized raised.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using BrivaNex.Commands;
using BrivaNex.Enumerations;
using BrivaNex.Events;
using BrivaNex.Helper;
using BrivaNex.Prosthesis;
using BrivaNex.TaskHandling;
using MELTAZA.LANLEBEX.DeviceRemoting.Authentication;
using MELTAZA.LANLEBEX.DeviceRemoting.Channel;
using MELTAZA.LANLEBEX.DeviceRemoting.ProtocolHandling;
using MELTAZA.LANLEBEX.DeviceRemoting.VirtualDevice;
using MELTAZA.LANLEBEX.DeviceRemoting.ViennaRemoting;

namespace BrivaNex
{
    public class BrivaNex : ViennaDevice
    {

        #region Static readonly fields

        /// <summary>
        /// Timeouts in milliseconds that callers pass to SendCommandAsync; the general value also
        /// sets the alive timing in the constructor.
        /// </summary>
        public const int EXTREMAL_LONG_RUNNING_TASKS_TRANSMISSION_TIMEOUT_IN_MS = 20000;
        public const int GENERAL_TRANSMISSION_TIMEOUT_IN_MILLISECONDS = 500;
        public const int LONG_RUNNING_TASKS_TRANSMISSION_TIMEOUT_IN_MS = 6000;
        /// <summary>
        /// Lets one command be in flight at a time. Exactly one path releases it per call: the
        /// timeout callback, the response handler, or the disconnected branch.
        /// </summary>
        private readonly SemaphoreSlim sendCommandSemaphoreSlim = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Reused for every alive command instead of creating a new one each time.
        /// </summary>
        private readonly IxravanCommand aliveCommand = new IxravanCommand { CommandType = "v" };
        #endregion

        #region Events

        /// <summary>
        /// Private event signature that carries each parsed response to the handler currently
        /// waiting in SendCommandAsync.
        /// </summary>
        private delegate void MyonicCommandReceivedEventHandler(BrivaNex sender, CommandResponse commandResponse);

        public delegate void BrivaNexInitializedEventHandler(BrivaNex sender);

        #endregion

        private event MyonicCommandReceivedEventHandler MyonicCommandReceived;

        public event BrivaNexInitializedEventHandler BrivaNexInitialized;

        #region Properties

        public bool IsInitialized { get; private set; }
        public Prosthesis.Prosthesis Prosthesis { get; private set; }

        #endregion

        #region Constructors

        public BrivaNex()
        {
            SupportsSimpleAuthentication = true;
            Authenticator = new SimpleAuthenticator(this);

            // Prosthesis gets this driver so its own initialization can send commands through
            // SendCommandAsync.
            Prosthesis = new Prosthesis.Prosthesis(this);

            // With the 500 ms constant, an alive command is due every 500 ms, and the device
            // counts as timed out after 4 × 500 = 2000 ms.
            SendAliveInterval = TimeSpan.FromMilliseconds(GENERAL_TRANSMISSION_TIMEOUT_IN_MILLISECONDS);
            AliveTimeoutInterval = TimeSpan.FromMilliseconds(GENERAL_TRANSMISSION_TIMEOUT_IN_MILLISECONDS*4);
            CheckAliveMethod = CheckAliveMethod.OnlyWithPendingAliveCommands;
            AutoDeviceTimeoutDetection = true; // driver will check for device timeouts automatically
        }

        #endregion

        #region Commands

        /// <summary>
        /// Sends one command and completes with Success, ResponseMismatch, ErrorReceived, TimedOut
        /// or Disconnected. A later call waits on the semaphore until the earlier one has finished.
        /// </summary>
        public virtual async Task<SendCommandResult<TMyonicCommand>> SendCommandAsync<TMyonicCommand>(
            TMyonicCommand command,
            int timeoutInMilliseconds = GENERAL_TRANSMISSION_TIMEOUT_IN_MILLISECONDS)
            where TMyonicCommand : IxravanCommand
        {
            // Waits here before checking the connection, so a queued call sees the connection
            // state as it is once it gets its turn.
            await sendCommandSemaphoreSlim.WaitAsync();

            var tcs = new TaskCompletionSource<SendCommandResult<TMyonicCommand>>();

            if (Connected)
            {
                // create timeout to complete and remove MyonicCommandReceived when timeout occurs
                MyonicCommandReceivedEventHandler handler = null;
                // Starts the timeout clock; when it fires, the registered callback below completes
                // the call as TimedOut.
                var cancellation = new CancellationTokenSource(TimeSpan.FromMilliseconds(timeoutInMilliseconds));
                // Set to 1 by whichever of the timeout callback or the response handler runs
                // first, using Interlocked.Exchange. The other one then returns, so the task is
                // completed and the semaphore released only once.
                var completed = 0;
                var registration = cancellation.Token.Register(() =>
                {
                    if (Interlocked.Exchange(ref completed, 1) != 0)
                    {
                        return;
                    }
                    // Unsubscribes the handler so a late reply is not applied to the next command.
                    MyonicCommandReceived -= handler;
                    // A timed-out result has no IxravanCommand set, so callers get no Response
                    // from it.
                    tcs.TrySetResult(new SendCommandResult<TMyonicCommand>
                    {
                        ResultType = SendCommandResultType.TimedOut
                    });
                    cancellation.Dispose();
                    sendCommandSemaphoreSlim.Release();
                });

                // when MyonicCommandReceived comes with a response,
                // remove MyonicCommandReceived, dispose timeout, complete and release semaphore
                handler = (sender, response) =>
                {
                    // Null responses are ignored and the call keeps waiting. Any non-null
                    // response, even one meant for a different command, ends the wait.
                    if (response == null)
                    {
                        return;
                    }

                    if (Interlocked.Exchange(ref completed, 1) != 0)
                    {
                        return;
                    }

                    // Unsubscribes and disposes the timeout registration first, so the timeout
                    // callback cannot run once the response has been accepted.
                    MyonicCommandReceived -= handler;
                    registration.Dispose();
                    cancellation.Dispose();

                    // ResponseMatches decides whether the reply belongs to this command; a
                    // mismatch is still reported as a completed call, not as a timeout.
                    var resultType = command.ResponseMatches(response)
                        ? SendCommandResultType.Success
                        : SendCommandResultType.ResponseMismatch;

                    //if error is not explicitly handled earlier and when error code !=0, "ErrorReceived" is set
                    if (resultType == SendCommandResultType.Success && response.HasError)
                    {
                        resultType = SendCommandResultType.ErrorReceived;
                    }
                    
                    // The response is stored on the command even for a mismatch or error result,
                    // so callers can inspect what came back.
                    command.Response = response;

                    tcs.TrySetResult(new SendCommandResult<TMyonicCommand>
                        { IxravanCommand = command, ResultType = resultType });
                    sendCommandSemaphoreSlim.Release();
                };
                // The handler is subscribed before the command is sent, so a very fast reply is
                // not missed.
                MyonicCommandReceived += handler;

                // send command
                SendCommand(command.CommandType, command.Parameter);

            }
            else
            {
                // When not connected, nothing is sent and the semaphore is released at once. The
                // result carries no IxravanCommand.
                tcs.TrySetResult(new SendCommandResult<TMyonicCommand>
                {
                    ResultType = SendCommandResultType.Disconnected
                });
                
                sendCommandSemaphoreSlim.Release();
            }

            // Waits for whichever path set the result: response, timeout or disconnection.
            return await tcs.Task;
        }

        #endregion

        /// <summary>
        /// Turns on exactly one of the two named protocols: BASICPROTOCOL when simple
        /// authentication is wanted, otherwise VIENNAPROTOCOL. It does nothing when there is no
        /// channel.
        /// </summary>
        public void EnableProtocolsForSimpleAuthentication(bool simpleAuthenticationEnabled)
        {
            if (Channel != null)
            {
                Channel.Protocols["BASICPROTOCOL"].Enabled = simpleAuthenticationEnabled;
                Channel.Protocols["VIENNAPROTOCOL"].Enabled = !simpleAuthenticationEnabled;
            }
        }

        #region Initialization

        public async Task<bool> InitializeAsync()
        {
            // Clearing the flag first stops OnSendAliveCommand from sending alive commands while
            // initialization is running.
            IsInitialized = false;
            // The result of the dump setup is not checked; only the prosthesis initialization
            // decides the return value.
            await InitializeDumpAsync();
            
            if (await Prosthesis.InitializeAsync())
            {
                IsInitialized = true;
                OnBrivaNexInitialized();
                return true;
            }

            return false;
        }

        #endregion

        #region Device Handling

        /// <summary>
        /// async void override: base logic runs first. The alive command then goes through
        /// SendCommandAsync, so it queues behind any command in flight, and its result is
        /// discarded.
        /// </summary>
        protected override async void OnSendAliveCommand(IChannel channel)
        {
            base.OnSendAliveCommand(channel);
            if (IsInitialized)
            {
                await SendCommandAsync(aliveCommand,
                    GENERAL_TRANSMISSION_TIMEOUT_IN_MILLISECONDS);
            }
        }

        /// <summary>
        /// StartDumpingAsync sends "dd" and StopDumpingAsync sends "de". Neither reports the result
        /// to the caller.
        /// </summary>
        public async Task StartDumpingAsync()
        {
            await SendCommandAsync(new IxravanCommand { CommandType = "dd" },
                GENERAL_TRANSMISSION_TIMEOUT_IN_MILLISECONDS);
        }
        public async Task StopDumpingAsync()
        {
            await SendCommandAsync(new IxravanCommand { CommandType = "de" },
                GENERAL_TRANSMISSION_TIMEOUT_IN_MILLISECONDS);
        }

        public async Task<TaskResult> FactoryResetAsync()
        {
            // Unlike the dumping methods, this one hands the send result to the caller as a
            // TaskResult.
            return TaskResult.FromSendCommandResult(await SendCommandAsync(new IxravanCommand {CommandType = "!reset"},
                GENERAL_TRANSMISSION_TIMEOUT_IN_MILLISECONDS));
        }

        #endregion

        #region Receiving Commands

        /// <summary>
        /// Parses only events whose runtime type is exactly ViennaProtocolEvent, not subclasses.
        /// The first byte read gives the command type. Every event, parsed or not, is then passed
        /// on to the base class.
        /// </summary>
        protected override bool OnProtocolReceived(ProtocolEvent ev)
        {

            if (ev.GetType() == typeof(ViennaProtocolEvent))
            {
                var commandType = (MyonicCommandType) ev.Data.ReadByte();
                if (commandType == MyonicCommandType.Response)// regular command response (starting with "X", 0x58)
                {
                    // A regular response needs at least three bytes: type, an unused byte and an
                    // error code. Anything after them is payload.
                    if (ev.Data.Length < 3)
                    {
                        throw new Exception("booom");
                    }

                    var commandResponse = new CommandResponse {ResponseType = (byte)commandType};

                    // second byte contains no info for web api
                    ev.Data.ReadByte();

                    // error code
                    commandResponse.ErrorCode = (byte)ev.Data.ReadByte();

                    // fill payload
                    var posPayload = ev.Data.Position;
                    // Payload is everything left after the three header bytes; for example, a
                    // 5-byte frame gives a 2-byte payload.
                    var lenPayload = ev.Data.Length - posPayload;
                    commandResponse.Payload = new byte[lenPayload];
                    ev.Data.Read(commandResponse.Payload, 0, (int)lenPayload);

                    OnMyonicCommandReceived(commandResponse);
                }
                else if (commandType == MyonicCommandType.Dump && ev.Data.Length > 2) // dump signal received
                {
                    // Dump frames need more than two bytes. The stream is passed on already
                    // positioned after the type byte.
                    DumpCommandReceived(ev.Data);
                }
                else
                {
                    // Other types are parsed by length. Alive and additional responses carry no
                    // error code, and they take the rest of the frame as payload even when it is
                    // short.
                    var commandResponse = new CommandResponse { ResponseType = (byte)commandType };

                    // An error code is read only when a second byte exists and the type is neither
                    // additional nor alive. For example, a 2-byte frame of another type gives an
                    // error code and no payload.
                    if (ev.Data.Length > 1 && commandResponse.ResponseType !=
                        (byte) MyonicCommandType.AdditionalResponse
                        && commandResponse.ResponseType != (byte) MyonicCommandType.AliveResponse)
                    {
                        var errorCode = ev.Data.ReadByte();
                        commandResponse.ErrorCode = (byte)errorCode;
                    }

                    // For example, a 3-byte alive response skips the error code and takes bytes
                    // 1–2 as its payload. A 1-byte frame of another type gets neither an error
                    // code nor a payload.
                    if (ev.Data.Length > 2 ||
                        commandResponse.ResponseType == (byte) MyonicCommandType.AdditionalResponse
                        || commandResponse.ResponseType == (byte) MyonicCommandType.AliveResponse)
                    {
                        // fill payload
                        var posPayload = ev.Data.Position;
                        var lenPayload = ev.Data.Length - posPayload;
                        commandResponse.Payload = new byte[lenPayload];
                        ev.Data.Read(commandResponse.Payload, 0, (int)lenPayload);
                    }

                    // Every parsed non-dump frame is raised, so the waiting SendCommandAsync
                    // handler may receive any of these types.
                    OnMyonicCommandReceived(commandResponse);
                }
                
            }
            return base.OnProtocolReceived(ev);
        }

        private void DumpCommandReceived(MemoryStream data)
        {
            Prosthesis.MyoPlusMaster.ParseDump(data);
        }
        
        /// <summary>
        /// Sends the "di" command with a fixed parameter list and reports true only for a Success
        /// result. Without a channel it returns false and sends nothing.
        /// </summary>
        private async Task<bool> InitializeDumpAsync()
        {
            if (Channel == null)
            {
                return false;
            }

            const string commandName = "di";
            var parameter = new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 13, 10, 11, 12, 19, 68, 100, 101, 102, 103, 255 };
            var sendCommandResult = await SendCommandAsync(new IxravanCommand { CommandType = commandName, Parameter = parameter},
                GENERAL_TRANSMISSION_TIMEOUT_IN_MILLISECONDS);
            return sendCommandResult.ResultType == SendCommandResultType.Success;
        }

        #endregion
        /// <summary>
        /// The only subscribers are the one-shot handlers added by SendCommandAsync.
        /// </summary>
        private void OnMyonicCommandReceived(CommandResponse commandResponse)
        {
            MyonicCommandReceived?.Invoke(this, commandResponse);
        }

        /// <summary>
        /// Virtual so subclasses can react to initialization; it raises BrivaNexInitialized after a
        /// successful InitializeAsync.
        /// </summary>
        protected virtual void OnBrivaNexInitialized()
        {
            BrivaNexInitialized?.Invoke(this);
        }
    }
}
