/*
 * Carries the 0 to 5 scaled values that ClassifierClass reads for one class.
 */
using System.Collections.Generic;

namespace BrivaNex.Classifier
{
    public class ElectrodePatternTemplate
    {
        public List<float> MeanElectrodeValues { get; set; }
    }
}
