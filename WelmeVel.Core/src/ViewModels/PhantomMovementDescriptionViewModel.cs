/*
 * Wraps a PhantomMovementDescriptionItem for editing, with one display title and a list of image
 * sources. The description and selected image index are written through to the wrapped item. The
 * selected index also picks the matching entry of ImageSources to display. The factory sets
 * properties in initializer order. The item and ImageSources are assigned before
 * MovementDescription and SelectedImageIndex, because those two setters dereference them.
 */
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using BrivaNex.TransparentMemory.PhantomMovementDescription;

namespace WelmeVel.Core.ViewModels
{
    public class PhantomMovementDescriptionViewModel : ViewModelBase
    {
        private string selectedImageSource;
        /// <summary>
        /// Stored as a byte to match the item's SelectedImageIndex, so it ranges from 0 to 255.
        /// </summary>
        private byte selectedImageIndex;
        private string title;
        private string movementDescription;
        private RelayCommand<string> selectImageCommand;

        public List<string> ImageSources { get; set; } = new List<string>();
        public string SelectedImageSource
        {
            get => this.selectedImageSource;
            set => this.Set(ref this.selectedImageSource, value);
        }
        public byte SelectedImageIndex
        {
            get => this.selectedImageIndex;
            // Raises no change notification for the index itself, only for SelectedImageSource via
            // its setter. There is no equality check, so every assignment is written to the item.
            set
            {
                this.selectedImageIndex = value;
                // Throws ArgumentOutOfRangeException if the index is not below ImageSources.Count.
                this.SelectedImageSource = this.ImageSources[value];
                this.PhantomMovementDescriptionItem.SelectedImageIndex = value;
            }
        }
        public PhantomMovementDescriptionItem PhantomMovementDescriptionItem { get; set; }
        public string Title
        {
            get => this.title;
            set => this.Set(ref this.title, value);
        }
        public string MovementDescription
        {
            get => this.movementDescription;
            set
            {
                // Set returns true only when the value actually changes, so the item's Description
                // is updated only on a real edit.
                if(this.Set(ref this.movementDescription, value))
                    this.PhantomMovementDescriptionItem.Description = value;
            }
        }

        /// <summary>
        /// The command is created once and cached. It finds the index of the chosen source with
        /// IndexOf, which uses string equality, and then goes through the SelectedImageIndex
        /// setter.
        /// </summary>
        public RelayCommand<string> SelectImageCommand => this.selectImageCommand = this.selectImageCommand ??
                                                                                new RelayCommand<string>(imageSource =>
                                                                                                  this.SelectedImageIndex =
                                                                                                    (byte)this.ImageSources.IndexOf(imageSource));


        /// <summary>
        /// The initializer runs in the written order. Title is set before ImageSources, and
        /// SelectedImageIndex comes last so the image list is already in place. Setting the index
        /// copies the item's own index back into the item, which leaves it unchanged.
        /// </summary>
        public static PhantomMovementDescriptionViewModel FromPhantomMovementDescriptionItem(
                 PhantomMovementDescriptionItem phantomMovementDescriptionItem, string title, List<string> imageSources)
        {
            return new PhantomMovementDescriptionViewModel
            {
                PhantomMovementDescriptionItem = phantomMovementDescriptionItem,
                Title = title,
                ImageSources = imageSources,
                MovementDescription = phantomMovementDescriptionItem.Description,
                SelectedImageIndex = phantomMovementDescriptionItem.SelectedImageIndex
            };
        }
    }
}
