/*
 * Compile-time constant addresses for the remote services. The last entry is a complete address
 * that already carries a query string, unlike the bare hosts above it.
 */
namespace WelmeVel.Api
{
    public static class ApiUrls
    {
        public const string AUTH_SERVICE_BASE_URL = "https://auth.service.example";
        public const string DEVICE_DATA_SERVICE_BASE_URL = "https://dds.remote.example";
        public const string CONSENT_SERVICE_BASE_URL = "https://consents.service.example";
        public const string MYO_CONNECT_URL = "https://remote.example";
        public const string ACTIVITY_DATA_SERVICE_BASE_URL = "https://ads.remote.example";

        public const string MY_EVVODOR_REMINDER_SERVICE_URL = "https://files.functions.example/api/files?code=<FUNCTION_KEY>";
    }
}
