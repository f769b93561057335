/*
 * Dynamo nodes for reference planes in the current project document: listing them, finding one by
 * name, and returning a reference to one together with its plane geometry. Lookups run a
 * FilteredElementCollector with a ReferencePlane class filter and convert results through
 * Convert.ToDynamoType. The Reference node combines the Datums.Reference wrapper with
 * Reference.GetPlane.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Dynamo.Graph.Nodes;
using Orchid.Internals;
using Autodesk.DesignScript.Runtime;
using Element = Revit.Elements.Element;
using Convert = Orchid.Internals.Convert;

namespace Orchid.RevitProject.Datums
{
    public class ReferencePlane
    {
        private ReferencePlane() { }

        [NodeCategory("Query")]
        public static List<Element> InDocument()
        {
            Document _document = Common.Document.InitProjectDocument();
            ElementClassFilter elementFilter = new ElementClassFilter(typeof(Autodesk.Revit.DB.ReferencePlane));

            IEnumerable<Element> referencePlanes = new FilteredElementCollector(_document).WherePasses(elementFilter).Select(x => Convert.ToDynamoType(x));

            return referencePlanes.ToList();
        }

        [NodeCategory("Query")]
        public static Element ByName(string name)
        {
            Document _document = Common.Document.InitProjectDocument();
            ElementClassFilter elementFilter = new ElementClassFilter(typeof(Autodesk.Revit.DB.ReferencePlane));

            // The second condition tests the requested name, not the element's name. Asking for
            // "Reference Plane" therefore matches nothing and always reaches the throw below.
            IEnumerable<Autodesk.Revit.DB.Element> referencePlanes = new FilteredElementCollector(_document).WherePasses(elementFilter).Where(x => x.Name == name && name != "Reference Plane");

            // Throws when nothing matches. If several planes share the name, the first one
            // collected is returned.
            if (!referencePlanes.Any()) { throw new Exception(Notifications.OrchidBase.ElementNotFound); }
            return Convert.ToDynamoType(referencePlanes.FirstOrDefault());
        }

        [NodeCategory("Query")]
        [MultiReturn(new[] { "d0", "d1" })]
        public static Dictionary<string, object> Reference(Element referencePlane)
        {
            Autodesk.Revit.DB.ReferencePlane _referencePlane = referencePlane.InternalElement as Autodesk.Revit.DB.ReferencePlane;

            var revitReference = _referencePlane.GetReference();
            // It is wrapped without a FamilyInstance, so its ToString reports the
            // ElementReferenceType.
            var reference = new Orchid.RevitProject.Datums.Reference(revitReference, null);
            // GetPlane starts a SubTransaction, so this node needs an active transaction on the
            // document.
            var plane = Orchid.RevitProject.Datums.Reference.GetPlane(revitReference);

            return new Dictionary<string, object>
            { { "d0", reference }, { "d1", plane } };
        }
    }
}
