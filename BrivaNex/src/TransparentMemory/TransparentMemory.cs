/*
 * Coordinates the device's transparent memory by creating one object per memory area, all sharing
 * the same driver, and bringing them up in a fixed order. InitializeAsync first queries the memory
 * size and checks the signature. When a signature read succeeds but does not match, it formats the
 * whole memory and rewrites the signature. It then gives the prosthesis a default name if it has
 * none and reads every remaining area. Formatting depends on the earlier size query, because its
 * end address is derived from TransparentMemorySize.
 */
using BrivaNex.Commands;
using BrivaNex.Enumerations;
using BrivaNex.TaskHandling;
using BrivaNex.TransparentMemory.PhantomMovementDescription;
using BrivaNex.TransparentMemory.UserLogin;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BrivaNex.TransparentMemory
{
    public class TransparentMemory
    {
        private const int FIRST_VERSION_TM_SIZE = 2048;
        private readonly BrivaNex driver;

        public TransparentMemory(BrivaNex driver)
        {
            this.driver = driver;
            SystemInformation = new SystemInformation(driver);
            ContractionReportData = new ContractionReportData(driver);
            CustomInformation = new CustomInformation(driver);
            ProsthesisName = new ProsthesisName(driver);
            UserLogin = new UserLogin.UserLogin(driver);
            Signature = new Signature(driver);
            CombinedPhantomMovementDescriptions = new CombinedPhantomMovementDescriptions(driver);
            RecentlyUsedRecordingIds = new RecentlyUsedRecordingIds(driver);
            UsedRecordingIdsForTestClassifier = new UsedRecordingIdsForTestClassifier(driver);
        }

        public ContractionReportData ContractionReportData { get;  }

        public CustomInformation CustomInformation { get; }

        public ProsthesisName ProsthesisName { get;  }

        public RecentlyUsedRecordingIds RecentlyUsedRecordingIds { get; set; }

        public UsedRecordingIdsForTestClassifier UsedRecordingIdsForTestClassifier { get; set; }

        public Signature Signature { get;  }

        public SystemInformation SystemInformation { get;  }

        public UserLogin.UserLogin UserLogin { get; }

        public CombinedPhantomMovementDescriptions CombinedPhantomMovementDescriptions { get; }

        /// <summary>
        /// Stays 0 until a size query in InitializeAsync succeeds.
        /// </summary>
        public int TransparentMemorySize { get; private set; }

        public async Task<TaskResult> InitializeAsync()
        {
            var sizeResult = await GetTransparentMemorySizeAsync();
            // If the size query fails, the previous value is kept.
            if (sizeResult.ResultType == TaskResultType.Success)
                TransparentMemorySize = sizeResult.Payload;

            var checkSignatureResult = await CheckTransparentMemorySignatureAsync();
            // A failed signature read still yields a payload, so only a successful read without a
            // matching signature leads to a format.
            if (checkSignatureResult.ResultType == TaskResultType.Success && checkSignatureResult.Payload == false)
            {
                await FormatTransparentMemoryAndWriteSignatureAsync();
            }

            // The name is read after any format, so a name that is blank at this point is replaced
            // by the default and written back to the device.
            await ProsthesisName.ReadAsync();
            if (string.IsNullOrWhiteSpace(ProsthesisName.Name))
            {
                ProsthesisName.Name = "My_MyoPlus";
                await ProsthesisName.WriteAsync();
            }

            // These reads run one after another and their results are not checked, so
            // InitializeAsync reports Success even if some of them fail.
            await UserLogin.ReadAsync();
            await SystemInformation.ReadAsync();
            await ContractionReportData.ReadAsync();
            await CustomInformation.ReadAsync();
            await RecentlyUsedRecordingIds.ReadAsync();
            await UsedRecordingIdsForTestClassifier.ReadAsync();
            await CombinedPhantomMovementDescriptions.ReadAsync();
            
            return new TaskResult
            {
                ErrorCode = 0,
                ResultType = TaskResultType.Success
            };
        }

        private async Task<TaskResult<bool>> CheckTransparentMemorySignatureAsync()
        {
            var result = await Signature.ReadAsync();
            return new TaskResult<bool>
            {
                Payload = Signature.IsSignatureEqualToReferenceSignature,
                ResultType = result.ResultType
            };
        }

        private async Task FormatTransparentMemoryAndWriteSignatureAsync()
        {
            var result = await FormatTransparentMemoryAsync();

            // The signature is written only when the format reply carried no error flag.
            if (result.Payload)
            {
                await Signature.WriteAsync();
            }
        }

        public async Task<TaskResult<bool>> FormatTransparentMemoryAsync()
        {
            // The end address is the last byte index. For example, a size of 2048 gives 2047
            // (0x07FF), which is sent low byte first as 0xFF, 0x07, after the start address 0 sent
            // as 0x00, 0x00.
            var bytes = TransparentMemorySize;
            var startAddress = 0;

            var parameter = new List<byte>
            {
                (byte) startAddress,
                (byte) (startAddress >> 8),
                (byte) (bytes - 1),
                (byte) ((bytes - 1) >> 8),
                0x00
            };
            var result = await driver.SendCommandAsync(new IxravanCommand
            {
                CommandType = "tf",
                Parameter = parameter.ToArray()
            });
            // ResultType is always Success here, so callers must check Payload, which is true only
            // when the response has no error flag.
            return new TaskResult<bool>
            {
                ResultType = TaskResultType.Success,
                Payload = !result.IxravanCommand.Response.HasError
            };
        }

        private async Task<TaskResult<int>> GetTransparentMemorySizeAsync()
        {
            var result = await driver.SendCommandAsync(new IxravanCommand
            {
                CommandType = "ts",
                Parameter = new byte[0]
            });

            // A successful send with a payload is read as a 16-bit integer from its first two
            // bytes using BitConverter; any other outcome returns Failed with Payload 0.
            if (result.ResultType == SendCommandResultType.Success && result.IxravanCommand.Response.Payload != null)
            {
                var transparentMemorySize = System.BitConverter.ToInt16(result.IxravanCommand.Response.Payload, 0);

                return new TaskResult<int>
                {
                    ResultType = TaskResultType.Success,
                    Payload = transparentMemorySize
                };
            }

            return new TaskResult<int>
            {
                ResultType = TaskResultType.Failed
            };
        }
    }
}
