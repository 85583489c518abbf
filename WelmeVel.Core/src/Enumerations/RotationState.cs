namespace WelmeVel.Core.Enumerations
{
    public enum RotationState
    {
        NotDefined,
        Active,
        Inactive,
        RotationAvailable
    }
}
