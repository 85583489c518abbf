namespace MELTAZA.LANLEBEX.Core
{
    /// <summary>
    /// Holds the container the app initialised, for framework code that is not constructed by it.
    /// </summary>
    public static class DIProvider
    {
        public static IDependencyRegistrationContainer Container { get; private set; }

        public static void Init(IDependencyRegistrationContainer container)
        {
            Container = container;
        }
    }
}
