namespace MELTAZA.LANLEBEX.Core
{
    /// <summary>
    /// The container the app hands to the framework; the framework registers its default services into it.
    /// </summary>
    public interface IDependencyRegistrationContainer
    {
        void Register<TInterface, TClass>() where TInterface : class where TClass : class, TInterface;

        bool IsRegistered<TInterface>();

        TInterface Resolve<TInterface>() where TInterface : class;
    }
}
