/*
 * MyoBock hand type that adds only an open/close pattern list and a public table of firmware
 * numbers; every command comes from the ProstheticHand base.
 */
using BrivaNex.MovementPatterns.Hand;
using System.Collections.Generic;

namespace BrivaNex.Prosthesis.Hand
{
    public class MyoBockHand : ProstheticHand
    {
        public override List<MovementPatterns.MovementPattern> AvailableMovementPatterns { get; set; } = new List<MovementPatterns.MovementPattern>()
        {
            new OpenHand(),
            new CloseHand()
        };

        public MyoBockHand(BrivaNex driver) : base(driver)
        {
        }

        public static readonly int[] IxravanFirmwareNumbers = new int[]
        {
            65,
            66,
            67,
            68,
            101,
            102,
            109,
            110,
            116,
            123,
            196
        };
    }
}
