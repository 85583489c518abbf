namespace WelmeVel.Core.Helper
{
    public static class AppConstant
    {
        /// <summary>
        /// Document id of the terms of use of the MyEvvodor account.
        /// </summary>
        public const string ConsentIdTou = "T_MYOB";

        /// <summary>
        /// Document id of the consent to upload the prosthesis data.
        /// </summary>
        public const string ConsentIdMyo = "CA_MYO_PLUS";
    }
}
