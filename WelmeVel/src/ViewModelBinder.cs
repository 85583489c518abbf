using System;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using CommonServiceLocator;
using Xamarin.Forms;

namespace WelmeVel
{
    [Obsolete("Do not use anymore!", false)]
    public static class ViewModelBinder
    {
        /// <summary>
        /// Use in xaml for binding viewmodels
        /// </summary>
        /// <returns>The viewmodel implementing "ViewModelBase"</returns>
        /// <param name="bindable">BindabelObject the result is assigned to. Typically "this" of e.g. a page.</param>
        /// <typeparam name="TViewModel">The 1st type parameter.</typeparam>
        public static TViewModel BindViewModel<TViewModel>(this BindableObject bindable)
            where TViewModel : ViewModelBase
        {
            // Registers on first use only; registering the same type twice in SimpleIoc throws, so
            // the check keeps repeated binds working.
            if (!SimpleIoc.Default.IsRegistered<TViewModel>())
            {
                SimpleIoc.Default.Register<TViewModel>();
            }

            // Resolves through ServiceLocator rather than SimpleIoc directly, so this relies on
            // the locator provider being set to SimpleIoc.Default.
            var result = ServiceLocator.Current.GetInstance<TViewModel>();
            bindable.BindingContext = result;

            return result;
        }

        public static void ReleaseViewModel<TViewModel>(this BindableObject bindable) 
            where TViewModel : ViewModelBase
        {
            // Removes the registration, so a later bind registers again and resolves a fresh
            // instance rather than the old one.
            SimpleIoc.Default.Unregister<TViewModel>();
        }

        public static TViewModel GetViewModel<TViewModel>(this BindableObject bindable)
        {
            return ServiceLocator.Current.GetInstance<TViewModel>();
        }
    }
}
