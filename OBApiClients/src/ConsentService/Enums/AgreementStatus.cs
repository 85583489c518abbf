namespace OBApiClients.ConsentService.Enums
{
    public enum AgreementStatus
    {
        Active,
        Declined,
        Revoked
    }
}
