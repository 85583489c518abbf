using System.Collections.Generic;
using BrivaNex.Enumerations;
using Xamarin.Forms;

namespace WelmeVel.Core.Extensions
{
    /// <summary>
    /// The colour of a motion class, from the app resources the spider plot uses too.
    /// </summary>
    public static class MotionClassColorExtensions
    {
        static readonly Dictionary<ClassId, string> ColorKeys = new Dictionary<ClassId, string>
        {
            { ClassId.OpenHand, "ColorOpen" },
            { ClassId.TripodGrip, "ColorTripod" },
            { ClassId.CloseHand, "ColorPower" },
            { ClassId.ActiveIndex, "ColorActiveFinger" },
            { ClassId.PrecisionOpen, "ColorPrecisionOpen" },
            { ClassId.PrecisionClose, "ColorPrecisionClose" },
            { ClassId.PalmDown, "ColorPronation" },
            { ClassId.PalmUp, "ColorSupination" },
        };

        // MotionId numbers differ from ClassId, so the classes are matched by movement.
        static readonly Dictionary<MotionId, ClassId> MotionClasses = new Dictionary<MotionId, ClassId>
        {
            { MotionId.OpenHand, ClassId.OpenHand },
            { MotionId.TripodGrip, ClassId.TripodGrip },
            { MotionId.PowerGrip, ClassId.CloseHand },
            { MotionId.ActiveIndex, ClassId.ActiveIndex },
            { MotionId.PrecisionOpen, ClassId.PrecisionOpen },
            { MotionId.PrecisionClose, ClassId.PrecisionClose },
            { MotionId.RotateLeft, ClassId.PalmDown },
            { MotionId.RotateRight, ClassId.PalmUp },
        };

        public static Color ToMotionClassColor(this int motionClassId)
        {
            return ColorKeys.TryGetValue((ClassId)motionClassId, out var key)
                   && Application.Current != null
                   && Application.Current.Resources.TryGetValue(key, out var color)
                ? (Color)color
                : Color.Default;
        }

        public static Color ToMotionClassColor(this MotionId motionId)
        {
            return MotionClasses.TryGetValue(motionId, out var classId) ? ((int)classId).ToMotionClassColor() : Color.Default;
        }
    }
}
