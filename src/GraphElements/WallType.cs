/*
 * Reads properties of the Revit wall type behind a Dynamo element. Function and Kind return enum
 * member names, and Width returns the type's width.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

using RevitUIUtil=Revit.UI.Util;

using Dynamo.Graph.Nodes;
using Autodesk.DesignScript.Runtime;

using Orchid.RevitProject.Common;
using Orchid.Internals;

using CTG=Autodesk.Revit.DB;

namespace Orchid.RevitProject.Elements
{
    public class WallType
    {
        private WallType(){}

        [NodeCategory("Query")]
        public static string Function(Revit.Elements.Element wallType)
        {
            var rvtWallType = wallType.InternalElement as CTG.WallType;
            return rvtWallType.Function.ToString();
        }

        [NodeCategory("Query")]
        public static string Kind(Revit.Elements.Element wallType)
        {
            var rvtWallType = wallType.InternalElement as CTG.WallType;

            return rvtWallType.Kind.ToString();
        }

        [NodeCategory("Query")]
        public static double Width(Revit.Elements.Element wallType)
        {
            var document = Orchid.RevitProject.Common.Document.InitProjectDocument(null);
            var docUnit = document.DisplayUnitSystem.ToString();

            var rvtWallType = wallType.InternalElement as CTG.WallType;

            var width = rvtWallType.Width;
            // Width is in Revit internal units. Only when the project's display unit system prints
            // as "METRIC" is it multiplied by the factor from Specimens.FromInternalUnits for
            // Length, so other projects get the internal value unchanged.
            if (docUnit == "METRIC")
            {
                width *= Specimens.FromInternalUnits("Length", ConvertBy.SpecType);
            }

            return width;
        }
    }
}
