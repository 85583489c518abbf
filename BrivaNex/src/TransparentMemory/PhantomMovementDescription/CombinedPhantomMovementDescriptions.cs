/*
 * Exposes the descriptions held by a MovementDescriptionForTransradial item as editable entries
 * keyed by movement type. ReadAsync loads the item from the device and rebuilds the entries from
 * its descriptions. WriteAsync copies the edited descriptions back into the item and writes it, so
 * a read should come first to fill the keys that writing relies on.
 */
using BrivaNex.MovementPatterns.Hand;
using BrivaNex.MovementPatterns.Rotator;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BrivaNex.TransparentMemory.PhantomMovementDescription
{
    public class CombinedPhantomMovementDescriptions
    {
        private readonly BrivaNex driver;

        public CombinedPhantomMovementDescriptions(BrivaNex driver)
        {
            this.driver = driver;
            MovementDescriptionForTransradial = new MovementDescriptionForTransradial(driver);
        }

        public Dictionary<Type, PhantomMovementDescriptionItem> PhantomMovementDescriptions = new Dictionary<Type, PhantomMovementDescriptionItem>();

        public MovementDescriptionForTransradial MovementDescriptionForTransradial { get; set; }

        public async Task ReadAsync()
        {
            await MovementDescriptionForTransradial.ReadAsync();

            PhantomMovementDescriptions.Clear();
            foreach (var item in MovementDescriptionForTransradial.MovementDescriptionDictionary)
            {
                // Only the description is filled in; SelectedImageIndex keeps its default of 0.
                PhantomMovementDescriptions.Add(item.Key, new PhantomMovementDescriptionItem() { Description = item.Value});
            }
        }

        public async Task WriteAsync()
        {
            foreach (var item in PhantomMovementDescriptions)
            {
                // Entries whose type the item does not already hold are skipped, so a key added
                // only here is never written.
                if (MovementDescriptionForTransradial.MovementDescriptionDictionary.ContainsKey(item.Key))
                {
                    MovementDescriptionForTransradial.MovementDescriptionDictionary[item.Key] = item.Value.Description;
                }
            }

            await MovementDescriptionForTransradial.WriteAsync();
        }
    }
}
