using System;
using System.Collections.Generic;
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;

namespace WelmeVel
{
    /// <summary>
    /// ServiceLocator view of SimpleIoc.Default; the .NET Standard SimpleIoc is no IServiceLocator
    /// itself.
    /// </summary>
    internal class SimpleIocServiceLocator : ServiceLocatorImplBase
    {
        protected override object DoGetInstance(Type serviceType, string key)
        {
            return key == null ? SimpleIoc.Default.GetInstance(serviceType) : SimpleIoc.Default.GetInstance(serviceType, key);
        }

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            return SimpleIoc.Default.GetAllInstances(serviceType);
        }
    }
}
