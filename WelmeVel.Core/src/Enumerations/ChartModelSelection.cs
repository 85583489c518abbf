namespace WelmeVel.Core.Enumerations
{
    public enum ChartModelSelection
    {
        Daily,
        Weekly,
        Monthly,
        Yearly
    }
}
