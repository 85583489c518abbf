/*
 * Declares three preserved enums with explicit numbers: chart color names, a named palette and
 * movement names. DataColorNames and DataColorEquivalentMovements share the values 0 to 14, and
 * they share the names White, ChartAxisColor, ChartAxisBackgroundColor and ChartBackgroundColor at
 * the same numbers. Casting one to the other by value therefore pairs them, for example
 * WristSupination (2) with Red (2).
 */
using MELTAZA.LANLEBEX.StandardControls;
using SkiaSharp;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace WelmeVel.Controls
{
    [Preserve(AllMembers = true)]
    public enum DataColorNames
    {
        /// <summary>
        /// The values are fixed rather than implicit, so cast numbers keep their meaning.
        /// Renumbering either enum breaks its pairing with the other.
        /// </summary>
        Black = 0,
        Blue = 1,
        Red = 2,
        Violet = 3,
        Amber = 4,
        Green = 5,
        Brown = 6,
        SkyBlue = 7,
        Rose = 8,
        White = 9,
        Gray = 10,
        UltraMarineBlue = 11,
        ChartAxisColor = 12,
        ChartAxisBackgroundColor = 13,
        ChartBackgroundColor = 14

    }

    [Preserve(AllMembers = true)]
    public enum ObciColorNames
    {
        /// <summary>
        /// The numbers run from 0 to 23 without gaps and are grouped by name prefix.
        /// </summary>
        TalvoraGrau = 0,

        TalvoraGreenHoverTap = 1,
        TalvoraLogoblau = 2,
        Weiss = 3,
        
        TalvoraOrange100 = 4,
        TalvoraOrange60 = 5,
        TalvoraOrange30 = 6,

        TalvoraGrauBraun100 = 7,
        TalvoraGrauBraun60 = 8,
        TalvoraGrauBraun30 = 9,
        TalvoraGrauBraun20 = 10,
        TalvoraGrauBraun6 = 11,

        TalvoraBurgunder100 = 12,
        TalvoraBurgunder60 = 13,
        TalvoraBurgunder30 = 14,
        
        TalvoraBlau100 = 15,
        TalvoraBlau60 = 16,
        TalvoraBlau30 = 17,

        TalvoraGruen100 = 18,
        TalvoraGruen60 = 19,
        TalvoraGruen30 = 20,
        
        TalvoraGelb100 = 21,
        TalvoraGelb60 = 22,
        TalvoraGelb30 = 23
    }

    [Preserve(AllMembers = true)]
    public enum DataColorEquivalentMovements
    {
        ActiveChannel = 0,

        NoMove = 1,
        WristSupination = 2,
        WristPronation = 3,
        HandCloseWristFlexion = 4,
        HandOpenWristExtension = 5,
        FinePinch = 6,
        UlnarDeviationWAdduct = 7,
        HandOpen = 8,
        White = 9,
        KeyGrip = 10,
        RadialDeviationWAbduct = 11,
        ChartAxisColor = 12,
        ChartAxisBackgroundColor = 13,
        ChartBackgroundColor = 14
    }
}
