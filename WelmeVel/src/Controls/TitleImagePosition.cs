namespace WelmeVel.Core.Enumerations
{
    /// <summary>
    /// Where HeadCircleBase places its title image.
    /// </summary>
    public enum TitleImagePosition
    {
        Left,
        Top,
        Center,
        Right
    }
}
