using BrivaNex.Enumerations;

namespace BrivaNex.Commands
{
    /// <summary>
    /// The result of the sent command
    /// </summary>
    public class SendCommandResult<TIxravanCommand> where TIxravanCommand: IxravanCommand
    {
        public TIxravanCommand IxravanCommand { get; set; } = null;

        public SendCommandResultType ResultType { get; set; }
    }
}
