/*
 * Represents one selectable country entry in a list. Only IsSelected raises change notification;
 * the code and description are plain properties.
 */
using System.Collections.Generic;
using GalaSoft.MvvmLight;
namespace   WelmeVel.Core.ViewModels
{
    public class CountryViewModel : ViewModelBase
    {
        private bool isSelected;

        public string Description { get; set; }
        
        public bool IsSelected
        {
            get => isSelected;
            set => Set(ref isSelected, value);
        }
        
        public string CountryCode { get; set; }

        /// <summary>
        /// Maps the pair's key to CountryCode and its value to Description, so ("DE", "Germany")
        /// gives CountryCode "DE".
        /// </summary>
        public static CountryViewModel FromKeyValuePair(KeyValuePair<string, string> kvp)
        {
            var keyValuePair = new CountryViewModel
            {
                CountryCode = kvp.Key,
                Description = kvp.Value
            };
            return keyValuePair;
        }
    }
}
