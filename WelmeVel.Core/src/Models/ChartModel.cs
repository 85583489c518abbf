using Xamarin.Forms;

namespace WelmeVel.Core.Models
{
    /// <summary>
    /// One slice of a statistics chart.
    /// </summary>
    public class ChartModel
    {
        public string Name { get; set; }

        public int Number { get; set; }

        public Color ChartColor { get; set; }
    }
}
