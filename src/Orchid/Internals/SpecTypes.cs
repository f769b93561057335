/*
 * Turns a parameter spec label written in any letter case into its run-together name, e.g. "cost
 * per area" to "CostPerArea" or "yes/no" to "YesNo"; a label it does not know comes back
 * unchanged.
 */
using System;

namespace Orchid.Internals
{
    internal class SpecTypes
    {
        internal static string FromSpecTypeLabel(string label)
        {
            // The label is lower-cased with the current culture before matching, so "LENGTH" and
            // "Length" both give "Length"; a null label throws here.
            switch (label.ToLower())
            {
                // The default case may stand first without changing the result: an unmatched label
                // such as "Force" is returned exactly as given, with its own casing, not
                // normalised.
                default: return label;
                case "angle": return "Angle";
                case "area": return "Area";
                case "cost per area": return "CostPerArea";
                case "currency": return "Currency";
                case "distance": return "Distance";
                case "fill pattern": return "FillPattern";
                case "image": return "Image";
                case "integer": return "Integer";
                case "length": return "Length";
                case "load classification": return "LoadClassification";
                case "mass density": return "MassDensity";
                case "material": return "Material";
                case "multiline text": return "MultilineText";
                case "number": return "Number";
                case "rotation angle": return "RotationAngle";
                case "slope": return "Slope";
                case "speed": return "Speed";
                case "text": return "Text";
                case "time": return "Time";
                case "url": return "Url";
                case "volume": return "Volume";
                case "yes/no": return "YesNo";
            }
        }
    }
}
