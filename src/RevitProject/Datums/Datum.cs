/*
 * Static Dynamo node methods that unwrap a Dynamo element and view into a Revit DatumPlane and
 * View and query or change how the datum propagates to other views. The read methods call the
 * DatumPlane API directly. The setter wraps its change between Services.TransactionEnsure and
 * Services.TransactionClose. Both propagation methods first check CanBeVisibleInView; when it
 * fails they return null or false and change nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.DesignScript.Runtime;
using Autodesk.Revit.DB;
using Dynamo.Graph.Nodes;
using Orchid.Internals;
using Convert = Orchid.Internals.Convert;

namespace Orchid.RevitProject.Datums
{
    /// <summary>
    /// Wrapper for managing DatumPlane objects in Revit 
    /// Methods for Element or Revit.Element when element is a DatumPlane
    /// </summary>
    public class Datum
    {
        /// <summary>
        /// The private constructor prevents instances from outside the class, so only the static
        /// methods are exposed.
        /// </summary>
        private Datum() { }

        [NodeCategory("Query")]
        public static bool IsVisibleInView(Revit.Elements.Element element, Revit.Elements.Views.View view)
        {
            // The element must wrap a DatumPlane; for any other element the as-cast yields null.
            DatumPlane datumPlane = element.InternalElement as DatumPlane;
            Autodesk.Revit.DB.View _view = view.InternalElement as Autodesk.Revit.DB.View;

            return datumPlane.CanBeVisibleInView(_view);
        }

        [NodeCategory("Query")]
        public static object GetPropagationView(Revit.Elements.Element element, Revit.Elements.Views.View view, bool condense = true)
        {
            DatumPlane datumPlane = element.InternalElement as DatumPlane;
            Autodesk.Revit.DB.View _view = view.InternalElement as Autodesk.Revit.DB.View;

            // Starts as an empty list so that when the datum cannot be visible in the view, the
            // Any() check below sends the method to the null return.
            IEnumerable<object> viewIds = new List<object>();
            if (datumPlane.CanBeVisibleInView(_view)) viewIds = datumPlane.GetPropagationViews(_view);

            if (viewIds.Any())
            {
                // Revit returns the propagation targets as ElementIds, and each one is converted
                // into a Dynamo element wrapper.
                IEnumerable<Revit.Elements.Element> viewsFormated = viewIds.Cast<ElementId>().Select(x => Convert.ToDynamoType(x));
                // With condense false the result is always a List, even when there is only one
                // view.
                return condense ? Services.SingleOrSeveral(viewsFormated) : viewsFormated.ToList();
            }
            return null;
        }

        public static bool SetPropagationView(Revit.Elements.Element element, Revit.Elements.Views.View view, System.Collections.IEnumerable target)
        {
            // The transaction name is built from the class and method names, for example
            // "Datum.SetPropagationView".
            string _invokedMethodName = string.Format("{0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            Document _document = Common.Document.InitProjectDocument();

            DatumPlane datumPlane = element.InternalElement as DatumPlane;
            Autodesk.Revit.DB.View _view = view.InternalElement as Autodesk.Revit.DB.View;
            // OfType drops any items in target that are not Dynamo elements, and the HashSet
            // merges duplicate ids.
            ISet<ElementId> ids = new HashSet<ElementId>(target.OfType<Revit.Elements.Element>().Select(x => x.InternalElement.Id));
            bool wasSet = false;

            // The transaction is ensured before the visibility check, so it is opened and closed
            // even when nothing is propagated.
            Services.TransactionEnsure(_document, _invokedMethodName);
            if (datumPlane.CanBeVisibleInView(_view)) { datumPlane.PropagateToViews(_view, ids); wasSet = true; }
            Services.TransactionClose();

            return wasSet;
        }
    }
}
