using BrivaNex.Commands;
using BrivaNex.Enumerations;
using BrivaNex.TaskHandling;
using System.Threading.Tasks;

namespace BrivaNex.Prosthesis
{
    /// <summary>
    /// Battery of the prosthesis; Level (percent) is read on InitializeAsync.
    /// </summary>
    public class Battery
    {
        private readonly BrivaNex driver;

        public Battery(BrivaNex driver)
        {
            this.driver = driver;
        }

        public int Level { get; private set; }

        public async Task<TaskResult> InitializeAsync()
        {
            var result = await driver.SendCommandAsync(new IxravanCommand { CommandType = MasterCommandTypes.ReadBatteryLevel });
            if (result.ResultType == SendCommandResultType.Success && result.IxravanCommand.Response.Payload?.Length > 0)
            {
                Level = result.IxravanCommand.Response.Payload[0];
            }

            return TaskResult.FromSendCommandResult(result);
        }
    }
}
