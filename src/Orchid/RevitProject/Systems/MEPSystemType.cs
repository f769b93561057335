/*
 * Finds MEPSystemType elements in the project document and wraps them as Dynamo elements, either
 * all of them or one by name. Both methods filter a FilteredElementCollector by that class over
 * the document returned by InitProjectDocument.
 */
using Autodesk.Revit.DB;
using DynamoUnits = Autodesk.DesignScript.Geometry;
using Revit.Elements;
using Autodesk.DesignScript.Runtime;
using Dynamo.Graph.Nodes;
using System;
using System.Linq;
using System.Collections.Generic;
using SystemIO = System.IO;
using Element = Revit.Elements.Element;
using static Orchid.RevitProject.Common.Document;
using static Orchid.Internals.Convert;

namespace Orchid.RevitProject.Systems
{
    public class MEPSystemType
    {
        private MEPSystemType()
        {
            //Intentionally left blank
        }

        [NodeCategory("Query")]
        public static List<Revit.Elements.Element> InDocument()
        {
            var _document = InitProjectDocument();

            ElementClassFilter _systemFilter = new ElementClassFilter(typeof(Autodesk.Revit.DB.MEPSystemType));

            // Filtering, wrapping and ToList run in one chain, so the list is fully built before
            // it is returned.
            List<Revit.Elements.Element> _systemCollector = new FilteredElementCollector(_document).WherePasses(_systemFilter).Select(x => x.ToDynamoType()).ToList();

            return _systemCollector;
        }

        public static Revit.Elements.Element ByName(string name)
        {
            var _document = InitProjectDocument();

            ElementClassFilter _systemFilter = new ElementClassFilter(typeof(Autodesk.Revit.DB.MEPSystemType));

            FilteredElementCollector _systemCollector = new FilteredElementCollector(_document).WherePasses(_systemFilter);

            // The match is exact and case-sensitive; the first of several same-named types is
            // returned, and null reaches ToDynamoType when none matches.
            var system = _systemCollector.FirstOrDefault(x => x.Name == name);

            return system.ToDynamoType();
        }
    }
}
