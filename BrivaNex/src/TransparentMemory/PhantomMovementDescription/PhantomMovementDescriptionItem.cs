/*
 * Pairs a movement description text with a selected image index byte.
 */
namespace BrivaNex.TransparentMemory.PhantomMovementDescription
{
    public class PhantomMovementDescriptionItem
    {
        public string Description { get; set; }

        public byte SelectedImageIndex { get; set; }
    }
}
