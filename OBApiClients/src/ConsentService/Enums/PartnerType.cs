namespace OBApiClients.ConsentService.Enums
{
    /// <summary>
    /// Numeric values start at 1, so the default 0 (no partner) matches no member.
    /// </summary>
    public enum PartnerType
    {
        Organisation = 1
    }
}
