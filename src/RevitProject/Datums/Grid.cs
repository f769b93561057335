/*
 * Exposes Revit grid datums to Dynamo by collecting the project's grids, reading a grid's top and
 * bottom Z extents, and setting or shifting those extents. Each method unwraps the Dynamo element
 * to the Revit grid and converts lengths only when the document's display unit system is metric.
 * Reads convert from internal units and writes convert to them. Edits run between
 * Services.TransactionEnsure and Services.TransactionClose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using Dynamo.Graph.Nodes;
using Orchid.Internals;
using Autodesk.DesignScript.Runtime;
using Element = Revit.Elements.Element;
using Convert = Orchid.Internals.Convert;

namespace Orchid.RevitProject.Datums
{
    public class Grid
    {
        /// <summary>
        /// The private constructor leaves the static methods as the only way to use the class.
        /// </summary>
        private Grid() { }

        public static object InDocument(bool condense = true)
        {
            Document _document = Common.Document.InitProjectDocument();

            ElementClassFilter elementFilter = new ElementClassFilter(typeof(Autodesk.Revit.DB.Grid));
            // WhereElementIsNotElementType drops grid types, so only placed grids are collected
            // and each is wrapped as a Dynamo element.
            IEnumerable<Element> grids = new FilteredElementCollector(_document).WherePasses(elementFilter).WhereElementIsNotElementType().Select(x => Convert.ToDynamoType(x));

            // With condense set, Services.SingleOrSeveral shapes the result. Otherwise it is
            // always a list, which is empty when the project has no grids.
            return condense ? Services.SingleOrSeveral(grids) : grids.ToList();
        }

        [NodeCategory("Query")]
        [MultiReturn(new[] { "d0", "d1", "d2" })]
        public static Dictionary<string, object> GetVerticalExtents(Element grid)
        {
            Autodesk.Revit.DB.Grid _grid = grid.InternalElement as Autodesk.Revit.DB.Grid;
            Document _document = _grid.Document;

            // The Z values of the bounding box's maximum and minimum points are the top and bottom
            // heights, in internal units.
            double topExtent = _grid.GetExtents().MaximumPoint.Z;
            double bottomExtent = _grid.GetExtents().MinimumPoint.Z;

            string units = _document.DisplayUnitSystem.ToString();

            // Only the METRIC display system is scaled. Under any other system the raw internal
            // values are returned.
            if (units == "METRIC")
            {
                topExtent = topExtent * Specimens.FromInternalUnits("Length", ConvertBy.SpecType);
                bottomExtent = bottomExtent * Specimens.FromInternalUnits("Length", ConvertBy.SpecType);
            }

            // The keys match the MultiReturn names, so Dynamo maps them to output ports.
            return new Dictionary<string, object>
            { { "d0", Convert.ToDynamoType(_grid) }, { "d1", topExtent }, { "d2", bottomExtent } };
        }

        public static Element SetVerticalExtents(Element grid, double topExtent, double bottomExtent)
        {
            // The "Grid.SetVerticalExtents" name built here becomes the transaction's name.
            string _invokedMethodName = string.Format("{0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            Autodesk.Revit.DB.Grid _grid = grid.InternalElement as Autodesk.Revit.DB.Grid;
            Document _document = _grid.Document;

            string units = _document.DisplayUnitSystem.ToString();

            if (units == "METRIC")
            {
                topExtent = topExtent * Specimens.ToInternalUnits("Length", ConvertBy.SpecType);
                bottomExtent = bottomExtent * Specimens.ToInternalUnits("Length", ConvertBy.SpecType);
            }

            Services.TransactionEnsure(_document, _invokedMethodName);
            // Revit takes the bottom extent first, which is the reverse of this method's parameter
            // order.
            _grid.SetVerticalExtents(bottomExtent, topExtent);
            Services.TransactionClose();

            return grid;
        }

        public static Element MoveVerticalExtents(Element grid, double distance)
        {
            string _invokedMethodName = string.Format("{0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            Autodesk.Revit.DB.Grid _grid = grid.InternalElement as Autodesk.Revit.DB.Grid;
            Document _document = _grid.Document;

            double topExtent = _grid.GetExtents().MaximumPoint.Z;
            double bottomExtent = _grid.GetExtents().MinimumPoint.Z;

            string units = _document.DisplayUnitSystem.ToString();

            if (units == "METRIC")
            {
                // Only the distance needs converting, because the extents read above are already
                // internal. For example, extents 0 and 30 with an internal distance of 5 become 5
                // and 35.
                distance = distance * Specimens.ToInternalUnits("Length", ConvertBy.SpecType);
            }

            Services.TransactionEnsure(_document, _invokedMethodName);
            // Both ends shift by the same amount, so the grid's height is kept, and a negative
            // distance moves it down.
            _grid.SetVerticalExtents(bottomExtent + distance, topExtent + distance);
            Services.TransactionClose();

            return grid;
        }
    }

}
