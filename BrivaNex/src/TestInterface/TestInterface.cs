/*
 * Sends test-interface commands of type X to the driver, passing 500 as SendCommandAsync's second
 * argument, and turns each send outcome into a TaskResult. Every command parameter starts with a
 * function id byte, followed by any payload bytes.
 */
using BrivaNex.Commands;
using System.Linq;
using System.Threading.Tasks;

namespace BrivaNex.TestInterface
{
    public class TestInterface
    {
        private readonly BrivaNex driver;

        public TestInterface(BrivaNex driver)
        {
            this.driver = driver;
        }

        public async Task<global::BrivaNex.TaskHandling.TaskResult> DisableAsync()
        {
            var command = CreateCommand(2);
            var response = await driver.SendCommandAsync(command, 500);
            return TaskHandling.TaskResult.FromSendCommandResult(response);
        }

        public async Task<global::BrivaNex.TaskHandling.TaskResult> EnableAsync()
        {
            var commandParameter = new byte[] { 0xAA, 0x55, 0x17, 0xD8 };
            // Function id 1 followed by the fixed four bytes gives a five-byte parameter.
            var command = CreateCommand(1, commandParameter);
            var response = await driver.SendCommandAsync(command, 500);
            return TaskHandling.TaskResult.FromSendCommandResult(response);
        }

        public async Task<global::BrivaNex.TaskHandling.TaskResult> TestTheTestInterfaceAsync()
        {
            // Function id 100 followed by five zero bytes gives a six-byte parameter.
            var command = CreateCommand(100, new byte[5]);
            var response = await driver.SendCommandAsync(command, 500);
            return TaskHandling.TaskResult.FromSendCommandResult(response);
        }

        private IxravanCommand CreateCommand(byte functionId, byte payload)
        {
            return CreateCommand(functionId, new byte[] { payload });
        }

        /// <summary>
        /// Without a payload the parameter is just the function id, so DisableAsync sends the
        /// single byte 2; with a payload, its bytes follow the id in order.
        /// </summary>
        private IxravanCommand CreateCommand(byte functionId, byte[] payload = null)
        {
            byte[] commandParameter = { functionId };

            if (payload != null)
            {
                commandParameter = commandParameter.Concat(payload).ToArray();
            }

            return new IxravanCommand
            {
                CommandType = "X",
                Parameter = commandParameter
            };
        }
    }
}
