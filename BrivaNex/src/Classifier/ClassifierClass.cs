/*
 * Represents one trained class on the device, holding its id, enabled flag and electrode template,
 * each changed through its own command on the shared driver.
 */
using System.Linq;
using System.Threading.Tasks;
using BrivaNex.Commands;
using BrivaNex.Enumerations;
using BrivaNex.TaskHandling;

namespace BrivaNex.Classifier
{
    public class ClassifierClass
    {
        private const byte DISABLE_BYTE = 0x00;
        private const byte ENABLE_BYTE = 0x01;

        private readonly BrivaNex driver;
        /// <summary>
        /// Starts true; Classifier.ReadTrainedClassificationsAsync clears it for deactivated ids.
        /// </summary>
        public bool Enabled { get; set; } = true;
        public ClassId Id { get; set; }
        public ElectrodePatternTemplate PatternTemplate { get; set; }

        public ClassifierClass(BrivaNex driver)
        {
            this.driver = driver;
        }

        /// <summary>
        /// Sends Rg with the state byte first and the class id second, and updates Enabled only
        /// when the device accepts the command.
        /// </summary>
        private async Task<TaskResult> ChangeEnableAsync(bool state)
        {
            var stateCode = state ? ENABLE_BYTE : DISABLE_BYTE;
            var parameter = new[] { stateCode, (byte)Id };

            var result = await driver.SendCommandAsync<IxravanCommand>(
                new IxravanCommand { CommandType = "Rg", Parameter = parameter },
                6000);

            if (result.ResultType == SendCommandResultType.Success)
            {
                Enabled = state;
            }

            return TaskResult.FromSendCommandResult(result);
        }

        public Task<TaskResult> DisableAsync()
        {
            return ChangeEnableAsync(false);
        }

        public Task<TaskResult> EnableAsync()
        {
            return ChangeEnableAsync(true);
        }

        /// <summary>
        /// Requests the template for this Id with Ra and scales each byte linearly from 0–255 to
        /// 0–5, so 51 becomes 1.0 and 255 becomes 5.0. On failure PatternTemplate is left
        /// unchanged.
        /// </summary>
        public async Task<TaskResult> ReadElectrodePatternTemplateAsync()
        {
            var result = await driver.SendCommandAsync<IxravanCommand>(
                new IxravanCommand { CommandType = "Ra", Parameter = new[] { (byte)Id } }, 6000);

            if (result.ResultType == SendCommandResultType.Success)
            {
                var electrodeValues = result.IxravanCommand.Response.Payload.Select(value => (value / 255f) * 5).ToList();
                PatternTemplate = new ElectrodePatternTemplate
                {
                    MeanElectrodeValues = electrodeValues
                };
            }

            return TaskResult.FromSendCommandResult(result);
        }
    }
}
