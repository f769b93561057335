/*
 * Dynamo nodes that take a Revit form element, pull its solids through the OcSolid helpers, and
 * then either return those solids or use the first one to find intersecting elements.
 * ToRevitGeometry reads and unwraps the element's geometry, and ToRevitSolid keeps only solids
 * with real volume. The results are then converted to Dynamo solids, wrapped in OcSolid, or fed to
 * Revit's ElementIntersectsSolidFilter. Get collects GenericForm elements from a document. Nodes
 * with a condense flag pass their results through SingleOrSeveral when it is true, and otherwise
 * return a plain list.
 */
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;

using Dynamo.Graph.Nodes;
using Autodesk.DesignScript.Runtime;

using Transaction = Autodesk.Revit.DB.Transaction;
using Document = Orchid.RevitProject.Common.Document;
using Element = Revit.Elements.Element;

using Orchid.Internals;
using Orchid.RevitProject.Common;

using Revit.Elements;
using Revit.GeometryConversion;

using Solid = Autodesk.DesignScript.Geometry.Solid;


namespace Orchid.Geometry
{
	public class Form
	{
		/// <summary>
		/// The private constructor prevents instances, so the class only supplies static nodes.
		/// </summary>
		private Form() { }



		#region Methods

		public static object Solid(Element form, bool condense = true)
		{
			var element = form.InternalElement;
			var geometry = Orchid.Geometry.OcSolid.ToRevitGeometry(element);
			// Only solids whose volume isn't almost zero survive ToRevitSolid, and each one is
			// converted to a Dynamo solid with ToProtoType.
			var solids = Orchid.Geometry.OcSolid.ToRevitSolid(geometry).Select(x => x.ToProtoType()).ToList();
			return condense ? solids.SingleOrSeveral() : solids;
		}


		public static object OcSolid(Element form, bool condense = true)
		{
			var element = form.InternalElement;
			var geometry = Orchid.Geometry.OcSolid.ToRevitGeometry(element);
			// Uses the same extraction as Solid, but the Revit solids stay native and are wrapped
			// in OcSolid so the OcSolid nodes can use them.
			var solids = Orchid.Geometry.OcSolid.ToRevitSolid(geometry).Select(x => new OcSolid(x)).ToList();
			return condense ? solids.SingleOrSeveral() : solids;
		}


		/// <summary>
		/// This overload passes a null document, which leaves InitGenericDocument to decide which
		/// document is searched.
		/// </summary>
		[NodeCategory("Query")]
		public static object Get(bool condense = true) => Get(document: null, condense);


		[NodeCategory("Query")]
		public static object Get([DefaultArgument("null")] Revit.Application.Document document, bool condense = true)
		{
			var doc = Document.InitGenericDocument(document);
			// Only elements of class GenericForm are collected, and the query stays lazy until it
			// is condensed or listed.
			var filter = new ElementClassFilter(typeof(GenericForm));
			var forms = new FilteredElementCollector(doc).WherePasses(filter)
				.Select(x => x.ToDynamoType());

			return condense ? forms.SingleOrSeveral() : forms.ToList();
		}


		[NodeCategory("Query")]
		public static object Intersect(Element form, bool condense = true)
		{
			var doc = Document.InitGenericDocument();
			var element = form.InternalElement;
			var geometry = Orchid.Geometry.OcSolid.ToRevitGeometry(element);
			// Only the first non-empty solid is used, so a form made of several solids is tested
			// by its first solid alone.
			var solid = Orchid.Geometry.OcSolid.ToRevitSolid(geometry).FirstOrDefault();
			var filter = new ElementIntersectsSolidFilter(solid);
			// With no id list, the collector tests every element in the document against the
			// solid.
			var intersected = new FilteredElementCollector(doc).WherePasses(filter)
				.Select(x => x.ToDynamoType());

			return condense ? intersected.SingleOrSeveral() : intersected.ToList();
		}


		[NodeCategory("Query")]
		public static object Intersect(Element form, List<Element> elements, bool condense = true)
		{
			var doc = Document.InitGenericDocument();
			var element = form.InternalElement;
			var geometry = Orchid.Geometry.OcSolid.ToRevitGeometry(element);
			var solid = Orchid.Geometry.OcSolid.ToRevitSolid(geometry).FirstOrDefault();
			var ids = elements.Select(x => x.InternalElement.Id).ToList();
			var filter = new ElementIntersectsSolidFilter(solid);
			// Building the collector from these ids means only the supplied elements are tested
			// against the solid.
			var intersected = new FilteredElementCollector(doc, ids).WherePasses(filter)
				.Select(x => x.ToDynamoType());

			return condense ? intersected.SingleOrSeveral() : intersected.ToList();
		}


		[NodeCategory("Query")]
		public static bool DoesIntersect(Element form, List<Element> elements)
		{
			var doc = Document.InitGenericDocument();
			var element = form.InternalElement;
			var geometry = Orchid.Geometry.OcSolid.ToRevitGeometry(element);
			var solid = Orchid.Geometry.OcSolid.ToRevitSolid(geometry).FirstOrDefault();
			var ids = elements.Select(x => x.InternalElement.Id).ToList();
			var filter = new ElementIntersectsSolidFilter(solid);
			// Any stops at the first element that passes, so the result only reports whether such
			// an element exists.
			var intersected = new FilteredElementCollector(doc, ids).WherePasses(filter).Any();

			return intersected;
		}


		[NodeCategory("Query")]
		public static bool DoesIntersect(Element form, object other)
		{
			var element = form.InternalElement;
			var geometry = Orchid.Geometry.OcSolid.ToRevitGeometry(element);
			var solid = Orchid.Geometry.OcSolid.ToRevitSolid(geometry).FirstOrDefault();

			// other is cast to a Revit.Elements.Element and its first non-empty solid is extracted
			// the same way as the form's.
			var other_ele = (other as Element).InternalElement;
			var other_geow = Orchid.Geometry.OcSolid.ToRevitGeometry(other_ele);
			var other_solid = Orchid.Geometry.OcSolid.ToRevitSolid(other_geow).FirstOrDefault();

			var result = BooleanOperationsUtils.ExecuteBooleanOperation(solid, other_solid, BooleanOperationsType.Intersect);
			// An intersection whose volume is almost zero counts as no intersection, so solids
			// that only touch at a face or an edge give false.
			if (Orchid.Common.Number.IsAlmostZero(result.Volume)) return false;
			return true;
		}

		#endregion
	}
}
