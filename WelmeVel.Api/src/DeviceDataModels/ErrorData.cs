namespace WelmeVel.Api.DeviceDataModels
{
    /// <summary>
    /// Error data of device error log.
    /// </summary>
    public class ErrorData
    {
        /// <summary>
        /// Error code.
        /// </summary>
        public string ErrorCode { get; set; }

        /// <summary>
        /// Error message.
        /// </summary>
        public string Message { get; set; }
    }
}
