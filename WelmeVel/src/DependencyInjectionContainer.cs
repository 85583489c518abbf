/*
 * Adapts the IDependencyRegistrationContainer contract onto the process-wide SimpleIoc.Default
 * registry. Each method forwards directly to it, so every instance of this class shares one
 * registry and sees every other instance's registrations.
 */
using System;
using GalaSoft.MvvmLight.Ioc;
using MELTAZA.LANLEBEX.Core;

namespace WelmeVel
{
    internal class DependencyInjectionContainer : IDependencyRegistrationContainer
    {
        public void Register<TInterface, TClass>()
            where TInterface : class
            where TClass : class, TInterface
        {
            SimpleIoc.Default.Register<TInterface, TClass>();
        }

        public void Register<TClass>() where TClass : class
        {
            SimpleIoc.Default.Register<TClass>();
        }

        public void Register<TClass>(Func<TClass> factory) where TClass : class
        {
            SimpleIoc.Default.Register(factory);
        }

        public bool IsRegistered<TInterface>()
        {
            return SimpleIoc.Default.IsRegistered<TInterface>();
        }

        public TInterface Resolve<TInterface>() where TInterface : class
        {
            // SimpleIoc returns its cached default instance for the type, creating it on first
            // request.
            return SimpleIoc.Default.GetInstance<TInterface>();
        }
    }
}
