/*
 * Stores the prosthesis name as UTF-8 text cut down with RestrictStringLength(40). Reading drops
 * NUL padding by turning it into spaces and trimming, so leading or trailing spaces in the name
 * itself are also lost.
 */
using System;
using System.Text;
using BrivaNex.Enumerations;
using BrivaNex.Events;
using BrivaNex.Helper;

namespace BrivaNex.TransparentMemory
{
    public class ProsthesisName : TransparentMemoryItem
    {
        public const string DEFAULT_PROTHESIS_NAME = "My_MyoPlus";
        public override TransparentMemoryStartAddress Address { get; set; } = TransparentMemoryStartAddress.ProthesisName;

        public override TransparentMemoryPartitionSize Size { get; set; } = TransparentMemoryPartitionSize.ProsthesisName;

        public ProsthesisName(BrivaNex driver) : base(driver)
        {
        }

        public string Name { get; set; }

        protected override byte[] GetTransparentMemoryItemData()
        {
            var restrictedName = Name.RestrictStringLength(40);
            return Encoding.UTF8.GetBytes(restrictedName);
        }

        protected override bool ParseReceivedTransparentMemoryItemData(byte[] receivedData)
        {
            var name = Encoding.UTF8.GetString(receivedData);
            Name = name.Replace('\0', ' ').Trim();
            return true;
        }
    }
}
