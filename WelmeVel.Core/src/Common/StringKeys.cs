using System.Collections.Generic;

namespace WelmeVel.Core.Common
{
    /// <summary>
    /// Translation keys of the motion class names, by class id. A bebionic hand names its close
    /// movement a power grip.
    /// </summary>
    public class StringKeys
    {
        public static bool IsBebionic { get; set; }

        public Dictionary<int, string> MotionClassIdToResourceStringDictionary { get; } = new Dictionary<int, string>
        {
            { 0, string.Empty },
            { 1, string.Empty },
            { 2, "handOpen_txt" },
            { 3, "tripodslider_txt" },
            { 4, IsBebionic ? "powerslider_txt" : "handClose_txt" },
            { 5, "activeindexslider_txt" },
            { 6, "precisionOpenSlider_txt" },
            { 7, "precisionCloseSlider_txt" },
            { 8, "rotationDown_txt" },
            { 9, "rotationUp_txt" },
            { 10, string.Empty },
            { 11, string.Empty },
            { 12, string.Empty },
        };
    }
}
