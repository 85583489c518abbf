/*
 * Holds a rotator speed factor as a raw byte clamped to 0..128 and converts it linearly to a
 * percentage, where raw 128 corresponds to 400.
 */
using System;

namespace BrivaNex.Prosthesis
{
    public class SpeedScaling
    {
        private byte rawValue;

        /// <remarks>
        /// Format: 400% = 100%
        /// </remarks>
        public double Percentage {
            set {
                // Example: 100 gives 100*128/400 = 32, which reads back as 32/128*400 = 100;
                // fractions are truncated by the byte cast.
                this.RawValue = (byte) (value * SpeedScaling.MAX_RAW_VALUE / SpeedScaling.MAX_SPEED_SCALING_PERCENTAGE);
            }
            get {
                return this.RawValue / SpeedScaling.MAX_RAW_VALUE * SpeedScaling.MAX_SPEED_SCALING_PERCENTAGE;
            }
        }

        public byte RawValue {
            set {
                // Bytes above 128 are stored as 128.
                this.rawValue = (byte) Math.Min(Math.Max(value, SpeedScaling.MIN_RAW_VALUE), SpeedScaling.MAX_RAW_VALUE);
            }
            get {
                return this.rawValue;
            }
        }

        private const double MAX_RAW_VALUE = 128.0;
        private const double MIN_RAW_VALUE = 0.0;
        private const double MAX_SPEED_SCALING_PERCENTAGE = 400.0;
    }
}
