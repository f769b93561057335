/*
 * Wraps Revit viewports for Dynamo nodes: it collects them from a project document, finds the view
 * and sheet each one places, moves and rotates them, swaps their label type and reads their box
 * geometry. Each editing method opens a transaction through Services.TransactionEnsure, named from
 * the declaring type and method. It makes one change and then calls Services.TransactionClose, so
 * every model change must sit between those two calls. The label queries share AllLabels, which
 * always reads from the document that InitProjectDocument(null) returns rather than from a
 * document passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.DesignScript.Geometry;
using Autodesk.DesignScript.Runtime;
using Autodesk.Revit.DB;
using Dynamo.Graph.Nodes;
using Orchid.Internals;
using Orchid.Notifications;
using Revit.GeometryConversion;
using Convert = Orchid.Internals.Convert;
using Document = Revit.Application.Document;
using Element = Revit.Elements.Element;
using Point = Autodesk.DesignScript.Geometry.Point;
using RevitDocument = Autodesk.Revit.DB.Document;
using RevitElement = Autodesk.Revit.DB.Element;
using RevitViewport = Autodesk.Revit.DB.Viewport;

namespace Orchid.RevitProject.Views
{
    public class Viewport
    {
        /// <summary>
        /// The private constructor stops instances from being made, so the class is used only
        /// through its static node methods.
        /// </summary>
        private Viewport()
        {            
        }

        /// <summary>
        /// Returns a lazily evaluated sequence of placed viewport instances only, with element
        /// types excluded; the collector runs when the result is enumerated.
        /// </summary>
        internal static IEnumerable<RevitViewport> Collector(RevitDocument document)
        {
            var filter = new ElementClassFilter(typeof(RevitViewport));

            var viewports = new FilteredElementCollector(document)
                .WhereElementIsNotElementType()
                .WherePasses(filter)
                .OfType<RevitViewport>();

            return viewports;
        }

        /// <summary>
        /// Passes a null document, which InitProjectDocument then resolves.
        /// </summary>
        [NodeCategory("Query")]
        public static object InDocument(bool condense = true) => InDocument(null, condense);

        [NodeCategory("Query")]
        public static object InDocument([DefaultArgument("null")]Document document,
                                                                          bool condense = true)
        {
            var documento = Common.Document.InitProjectDocument(document);

            // Converts each viewport to a Dynamo element first, so the ordering uses the converted
            // element's Name.
            var viewports =
                from x in Collector(documento)
                select Convert.ToDynamoType(x) into x
                orderby x.Name
                select x;


            // With condense the sorted sequence goes to Services.SingleOrSeveral; otherwise it is
            // materialised into a List.
            return condense ? Services.SingleOrSeveral(viewports) : viewports.ToList();
        }

        [NodeCategory("Query")]
        [MultiReturn(new[] { "d0", "d1" })]
        public static Dictionary<string, object> Associated(Element viewport)
        {
            // Both ids come from the same Revit viewport, so d0 holds the placed view and d1 the
            // sheet that hosts it.
            var inner = viewport.InternalElement as RevitViewport;
            Element view = Convert.ToDynamoType(inner.ViewId);
            Element sheet = Convert.ToDynamoType(inner.SheetId);

            return new Dictionary<string, object>
            {
                {"d0", view},
                {"d1", sheet}
            };
        }

        /// <summary>
        /// Sets the origin of the viewport to the supplied 2d coordiante
        /// </summary>
        /// <param name="viewport"></param>
        /// <param name="point"></param>
        /// <returns name="viewport">Viewport that has been moved</returns>
        public static Element Move(Element viewport, Point point)
        {
            // Builds the transaction name from reflection, for example "Viewport.Move".
            var m = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";

            var view = viewport.InternalElement as RevitViewport;
            var document  = view.Document;
            var revitElement = document.GetElement(view.ViewId) as Autodesk.Revit.DB.View;
            var scale = revitElement.Scale;
            var revitPoint = point.ToXyz();
            // The point is divided by the view scale, so a point at X 100 in a 1:50 view gives a
            // shift of 2 along X. MoveElement treats the vector as a translation from the current
            // position.
            var x = ((double) 1 / scale) * revitPoint.X;
            var y = ((double) 1 / scale) * revitPoint.Y;


            Services.TransactionEnsure(document, m);

            //This is required as these formula will change depending on the rotation of the viewport
            if (view.Rotation == ViewportRotation.Clockwise)
                y = -y;

            // After the clockwise branch, a counterclockwise viewport negates X instead, so a
            // vector of (2, 3) becomes (-2, 3), while clockwise gives (2, -3).
            if (view.Rotation == ViewportRotation.Counterclockwise)
            {
                x = -x;
            }

            // Z stays zero so the viewport moves only within the sheet plane.
            var xyz = new XYZ(x, y, 0);
            
            ElementTransformUtils.MoveElement(document, view.Id, xyz);

            Services.TransactionClose();

            return viewport;
        }

        /// <summary>
        /// Sets the rotation of the viewport
        /// N.B. Only has effect with a text rotation viewport label
        /// </summary>
        /// <param name="viewport"></param>
        /// <param name="rotation"></param>
        /// <returns name="viewport"></returns>
        public static Element Rotate(Element viewport,
                                     string rotation)
        {
            var m = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";

            var view = viewport.InternalElement as RevitViewport;
            var document = view.Document;
            // A null rotation leaves value at the enum's zero value rather than throwing.
            ViewportRotation value = 0;

            // Parsing ignores case, so "clockwise" matches Clockwise; any text that does not parse
            // throws before a transaction starts.
            if (rotation != null && !Enum.TryParse(rotation, true, out value))
            {
                throw new Exception($"\"{rotation}\" {OrchidBase.InvalidInput}");
            }

            Services.TransactionEnsure(document, m);

            view.Rotation = value;

            Services.TransactionClose();

            return viewport;
        }

        internal static IEnumerable<ElementType> AllLabels
        {
            get
            {
                var document = Common.Document.InitProjectDocument(null);

                var filter = new ElementClassFilter(typeof(ElementType));

                // Keeps every element type whose FamilyName equals "Viewport" exactly; the list is
                // not sorted.
                var types = new FilteredElementCollector(document)
                    .WherePasses(filter)
                    .OfType<ElementType>()
                    .Where(x => x.FamilyName == "Viewport");

                return types;
            }
        }

        [NodeCategory("Query")]
        public static List<Element> Label()
        {
            // The results come back in collector order and are all converted to Dynamo elements.
            var labels = from type in AllLabels
                select Convert.ToDynamoType(type) into x
                select x;

            return labels.ToList();
        }

        [NodeCategory("Query")]
        public static Element LabelByName(string name)
        {
            // Takes the first type whose name matches exactly, or returns null when none matches.
            var label = (from type in AllLabels
                         where type.Name == name
                         select Convert.ToDynamoType(type)).FirstOrDefault();

            return label;
        }

        /// <summary>
        /// Sets the label of the viewport.
        /// N.B. If the label is text rotation the Rotate node will also need to be called when labels are swapped.
        /// </summary>
        /// <param name="viewport"></param>
        /// <param name="label"></param>
        /// <returns name="viewport"></returns>
        public static Element SetLabel(Element viewport,
                                       Element label)
        {
            var m = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";

            // Only the label's element id is used; the viewport then changes to that type inside
            // the transaction.
            var typeId = label.InternalElement.Id;
            var element = viewport.InternalElement;
            var document = element.Document;

            Services.TransactionEnsure(document, m);

            element.ChangeTypeId(typeId);

            Services.TransactionClose();

            return viewport;
        }

        /// <summary>
        /// Gets the label being used by the viewport
        /// </summary>
        /// <param name="viewport"></param>
        /// <returns name="viewportTypes"></returns>
        [NodeCategory("Query")]
        public static Element GetLabel(Element viewport)
        {
            var element = viewport.InternalElement;
            // Reads the viewport's current type id and resolves it in the viewport's own document
            // before converting it.
            return Convert.ToDynamoType(element.Document.GetElement(element.GetTypeId()));
        }

        /// <summary>
        /// Returns the center of the viewports bounding box. 
        /// This includes text, doesn't include the viewport line.
        /// </summary>
        /// <param name="viewport"></param>
        /// <returns name="point"></returns>
        [NodeCategory("Query")]
        public static Point BoxCenter(Element viewport)
        {
            var view = viewport.InternalElement as RevitViewport;
            // The Revit XYZ center is converted to a Dynamo point through the GeometryConversion
            // extension.
            var center = view.GetBoxCenter();
            var point = center.ToPoint();
            return point;
        }

        /// <summary>
        /// Returns the extents of the boundign box of the viewport.
        /// This includes the viewport line.
        /// </summary>
        /// <param name="viewport"></param>
        /// <returns name="outline"></returns>
        [NodeCategory("Query")]
        public static BoundingBox BoxOutline(Element viewport)
        {
            var view = viewport.InternalElement as RevitViewport;
            var outline = view.GetBoxOutline();

            // The outline's minimum and maximum corners are converted separately and then give the
            // two corners for BoundingBox.ByCorners.
            var minPoint = outline.MinimumPoint.ToPoint();
            var maxPoint = outline.MaximumPoint.ToPoint();
            
            var boundingBox = BoundingBox.ByCorners(minPoint, maxPoint);
            return boundingBox;
        }
    }
}
