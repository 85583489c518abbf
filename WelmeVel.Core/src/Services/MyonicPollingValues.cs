/*
 * Holds a battery value, a motion class and a charging flag as plain settable properties, with no
 * logic of its own.
 */
namespace WelmeVel.Core.Services
{
    using System.Diagnostics.CodeAnalysis;

    [SuppressMessage("ReSharper", "UnusedMember.Local")]
    internal class MyonicPollingValues
    {
		public int Battery { get; set; }
		public int MotionClass { get; set; }
		public bool IsCharging { get; set; }
    }
}
