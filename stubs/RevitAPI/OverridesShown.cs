// Stand-in for Revit's graphic overrides as a Watch shows them: the values set, each by its name.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class OverrideGraphicSettings
    {
        /// <summary>
        /// Revit's class keeps the default ToString, which gives its type name. This stub lists
        /// each value that differs from a new instance's as "name = value", joined by commas, and
        /// gives an empty string when nothing is set.
        /// </summary>
        public override string ToString()
        {
            var set = new List<string>();
            void Add(string name, object value, object unset) { if (value != null && !Equals(value, unset)) set.Add($"{name} = {value}"); }
            Add("ProjectionLinePattern", ProjectionLinePatternId, ElementId.InvalidElementId);
            Add("ProjectionLineColor", ProjectionLineColor, null);
            Add("ProjectionLineWeight", ProjectionLineWeight, -1);
            Add("SurfaceForegroundVisible", IsSurfaceForegroundPatternVisible, true);
            Add("SurfaceForegroundPattern", SurfaceForegroundPatternId, ElementId.InvalidElementId);
            Add("SurfaceForegroundColor", SurfaceForegroundPatternColor, null);
            Add("SurfaceBackgroundVisible", IsSurfaceBackgroundPatternVisible, true);
            Add("SurfaceBackgroundPattern", SurfaceBackgroundPatternId, ElementId.InvalidElementId);
            Add("SurfaceBackgroundColor", SurfaceBackgroundPatternColor, null);
            Add("Transparency", Transparency, 0);
            Add("CutLinePattern", CutLinePatternId, ElementId.InvalidElementId);
            Add("CutLineColor", CutLineColor, null);
            Add("CutLineWeight", CutLineWeight, -1);
            Add("CutForegroundVisible", IsCutForegroundPatternVisible, true);
            Add("CutForegroundPattern", CutForegroundPatternId, ElementId.InvalidElementId);
            Add("CutForegroundColor", CutForegroundPatternColor, null);
            Add("CutBackgroundVisible", IsCutBackgroundPatternVisible, true);
            Add("CutBackgroundPattern", CutBackgroundPatternId, ElementId.InvalidElementId);
            Add("CutBackgroundColor", CutBackgroundPatternColor, null);
            Add("DetailLevel", DetailLevel, ViewDetailLevel.Undefined);
            Add("Halftone", Halftone, false);
            return string.Join(", ", set);
        }
    }
}
