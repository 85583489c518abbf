/*
 * Draws the measured values as a filled polygon and any template value sets as outlined polygons.
 * Each polygon joins one point per axis, placed by the base class from the current axis length and
 * origin. The data polygon is rebuilt on every draw. Template polygons are cached by index and
 * rebuilt when the base class reports a scale change, since their points depend on it. Outline
 * color and width come from the container's DataLayers, matched by template index.
 */
using System;
using System.Collections.Generic;
using WelmeVel.Common;
using SkiaSharp;
using Xamarin.Forms.Internals;

namespace WelmeVel.Controls.SpiderPlot.Internals
{
    internal class DataChart : SpiderPlotBase
    {
        private SKPath dataPath = new SKPath();
        private readonly ObSpiderChartView pContainer;
        private readonly SKPaint paint = new SKPaint { IsAntialias = true };
        internal SKColor skDataPathColor;
        /// <summary>
        /// The keys are the template indexes 0..n-1 as built by UpdateTemplateData, which OnDraw
        /// reads back by loop index.
        /// </summary>
        private IDictionary<int, SKPath> templatePaths = new SortedDictionary<int, SKPath>();

        internal DataChart(ObSpiderChartView pContainer) : base(pContainer)
        {
            this.pContainer = pContainer;
        }

        internal void UpdateTemplateData()
        {
            try
            {
                float[][] data = pContainer.TemplateData;
                // Null or empty template data leaves the existing paths as they are and skips the
                // re-measure.
                if (data != null && data.Length > 0)
                {
                    for (int i = 0; i < data.Length; i++)
                    {
                        BuildTemplatePath(i);
                    }

                    InvalidateMeasure();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }

        private void BuildDataPath()
        {
            dataPath.Reset();
            // With fewer values than axes the path stays empty and nothing visible is drawn;
            // values beyond the axis count are ignored.
            if (container.ChartData.Length >= container.ChartNumberOfAxis)
            {
                dataPath.MoveTo(GetAxisPoint(0, container.ChartData[0]));
                for (int t = 1; t < container.ChartNumberOfAxis; t++)
                {
                    dataPath.LineTo(GetAxisPoint(t, container.ChartData[t]));
                }
            }

            dataPath.Close();
        }

        private void BuildTemplatePath(int index)
        {
            // Paths are reused across rescales, and Reset below clears the previous shape.
            if (!templatePaths.ContainsKey(index))
            {
                templatePaths.Add(index, new SKPath());
            }

            templatePaths[index].Reset();
            float[] linedata = container.TemplateData[index];
            if (linedata.Length >= container.ChartNumberOfAxis)
            {
                templatePaths[index].MoveTo(GetAxisPoint(0, linedata[0]));
                for (int t = 1; t < container.ChartNumberOfAxis; t++)
                {
                    templatePaths[index].LineTo(GetAxisPoint(t, linedata[t]));
                }
            }

            templatePaths[index].Close();
        }

        protected override void OnScaleChanged()
        {
            base.OnScaleChanged();
            UpdateTemplateData();
        }

        protected override void OnDraw(SKSurface surface, int width, int height)
        {
            try
            {
                if (container.ChartData != null)
                {
                    BuildDataPath();
                    paint.Style = SKPaintStyle.StrokeAndFill;
                    paint.IsStroke = false;
                    paint.Color = skDataPathColor;
                    surface.Canvas.DrawPath(dataPath, paint);

                    if (container.ShowTemplates)
                    {
                        for (int index = 0; index < templatePaths.Count
                                            && index < (container.DataLayers?.Length ?? -1); index++)
                        {
                            paint.Style = SKPaintStyle.Stroke;
                            paint.IsStroke = true;

                            paint.Color = container.DataLayers[index].DataPenColor;
                            paint.StrokeWidth = container.DataLayers[index].DataPenWidth;

                            // The highlight index is offset by 2 from the template index, so
                            // HighlightTemplateIndex 3 thickens template 1 by 5.
                            if (index + 2 == container.HighlightTemplateIndex)
                            {
                                paint.StrokeWidth += 5;
                            }

                            surface.Canvas.DrawPath(templatePaths[index], paint);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are only logged, so a failing frame stays partly drawn instead of
                // crashing.
                Console.WriteLine(e);
            }
        }

        protected override void OnDispose()
        {
            paint.Dispose();
            dataPath.Dispose();
            dataPath = null;
            templatePaths.ForEach(p => p.Value.Dispose());
            templatePaths.Clear();
            templatePaths = null;
        }
    }
}
