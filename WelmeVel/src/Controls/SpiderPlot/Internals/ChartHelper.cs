/*
 * Supplies the spider chart geometry: the length of an axis that fits the canvas, and the pixel
 * point at a fraction of that length along a given axis.
 */
using System;
using SkiaSharp;

namespace WelmeVel.Controls.SpiderPlot.Internals
{
    public static class ChartHelper
    {
        public static void CalcScaleAndAxisLength(int width,
                                                  int height,
                                                  double webChartRotation,
                                                  byte numberOfAxis,
                                                  double scalingFactor,
                                                  out int calcAxisLength)
        {
            double smallerSide = (width < height ? width : height)*scalingFactor;
            // Takes half the scaled shorter side and divides it by the cosine of the rotation's
            // remainder modulo one axis step. Example: 400 x 600 with factor 0.8 gives 320, and a
            // rotation that is a whole number of steps (cosine 1) yields 160.
            calcAxisLength = (int)(smallerSide/2.0/Math.Cos(webChartRotation%(Math.PI/numberOfAxis)));
        }

        /// <summary>
        ///     clockwise 0: N,
        ///     1: UL,
        ///     2: LL,
        ///     3: L,
        ///     4: LR,
        ///     5: UR,
        /// </summary>
        /// <param name="axisIndex">position of Axis</param>
        /// <param name="radius">radius </param>
        /// <param name="webChartRotation">angle of rotation of axis</param>
        /// <param name="clockwise">mirrored</param>
        public static SKPoint GetAxisPoint(int axisIndex,
                                           double radius,
                                           double webChartRotation,
                                           byte numberOfAxis,
                                           bool clockwise,
				                           double axisLength,
				                           SKPoint webOrigin
			                               )
        {
            int pClockwise = clockwise ? numberOfAxis - 1 - axisIndex : axisIndex;
            // Angle 0 points straight up because y is subtracted, and growing angles move left, so
            // rising indexes go counterclockwise unless clockwise reverses them. Example: with 4
            // axes and rotation 0, index 1 lands axisLength*radius to the left of the origin.
            double x = webOrigin.X - axisLength*radius*Math.Sin(pClockwise*2*Math.PI/numberOfAxis + webChartRotation);
            double y = webOrigin.Y - axisLength*radius*Math.Cos(pClockwise*2*Math.PI/numberOfAxis + webChartRotation);
            return new SKPoint((float)x, (float)y);
        }
    }
}
