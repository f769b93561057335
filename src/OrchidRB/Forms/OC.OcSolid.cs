/*
 * Wraps a native Revit solid so Dynamo graphs can pass it between nodes, and hosts the static
 * helpers that turn Revit elements into solids. ToRevitGeometry reads an element's geometry and
 * moves its first instance into model space. ToRevitSolid then keeps only solids with
 * non-negligible volume. The remaining nodes measure the wrapped solid, split it into faces, union
 * several solids, or test it against document elements. Area and Volumne convert the result from
 * Revit's internal units through Specimens before returning it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;

using Dynamo.Graph.Nodes;

using Transaction = Autodesk.Revit.DB.Transaction;
using Document = Orchid.RevitProject.Common.Document;

using Autodesk.DesignScript.Runtime;

using Orchid.RevitProject.Common;
using Convert = Orchid.Internals.Convert;
using Orchid.Internals;
using Revit.GeometryConversion;
using Solid = Autodesk.DesignScript.Geometry.Solid;


namespace Orchid.Geometry
{
	public class OcSolid
	{
		/// <summary>
		/// The native Revit solid this wrapper carries; only the internal constructor sets it.
		/// </summary>
		internal Autodesk.Revit.DB.Solid WrappedType { get; private set; }


		internal OcSolid(Autodesk.Revit.DB.Solid wrappedType) => WrappedType = wrappedType;


		public override string ToString() => "OcSolid";


		#region Methods

		internal static GeometryElement ToRevitGeometry(Element element)
		{
			// IncludeNonVisibleObjects also pulls in geometry that is hidden in views.
			// ComputeReferences gives the returned faces references that later Revit calls can
			// use.
			var geometry_options = new Options { ComputeReferences = true, IncludeNonVisibleObjects = true };
			var geometry = element.get_Geometry(geometry_options);

			GeometryElement output;
			try
			{
				// An element that exposes its shape through a GeometryInstance is unwrapped here:
				// the first instance's symbol geometry is moved into model space with that
				// instance's transform, and any further instances are ignored.
				var revit_geometry = geometry.OfType<GeometryInstance>()
					.Select(x => x.GetSymbolGeometry().GetTransformed(x.Transform)).FirstOrDefault();

				// When there is no instance, FirstOrDefault yields null and Any throws. The empty
				// catch absorbs that, so the element's own geometry is kept. An empty transformed
				// result also leaves the original geometry in place.
				if (revit_geometry.Any())
					geometry = revit_geometry;
			}
			catch (Exception){}

			output = geometry;
			return output;
		}


		internal static GeometryElement ToRevitGeometry(Element element, RevitLinkInstance instance)
		{
			var geometry_options = new Options { ComputeReferences = true, IncludeNonVisibleObjects = true };
			var geometry = element.get_Geometry(geometry_options);

			GeometryElement output;
			try
			{
				var revit_geometry = geometry.OfType<GeometryInstance>()
					.Select(x => x.GetSymbolGeometry().GetTransformed(x.Transform)).FirstOrDefault();

				if (revit_geometry.Any())
					geometry = revit_geometry;
			}
			catch (Exception){}

			output = geometry;
			return output;
		}


		internal static IEnumerable<Autodesk.Revit.DB.Solid> ToRevitSolid(GeometryElement geometry)
		{
			// Keeps only top-level solids whose volume isn't almost zero; solids nested inside
			// further instances are not reached. The sequence is lazy and is evaluated by each
			// caller.
			return geometry.OfType<Autodesk.Revit.DB.Solid>().Where(x => !Orchid.Common.Number.IsAlmostZero(x.Volume));
		}


		public static Autodesk.DesignScript.Geometry.Solid ToDynamoType(OcSolid ocSolid)
		{
			var solid = ocSolid.WrappedType;
			return Orchid.Geometry.Solid.ToDynamoType(solid);
		}


		[NodeCategory("Query")]
		public static double Area(OcSolid ocSolid)
		{
			var solid = ocSolid.WrappedType;
			// SurfaceArea comes in Revit's internal units, square feet, and is scaled by the
			// factor that Specimens returns for the Area spec.
			double output = solid.SurfaceArea * Specimens.FromInternalUnits("Area", ConvertBy.SpecType);

			return output;
		}


		[NodeCategory("Query")]
		public static double Volumne(OcSolid ocSolid)
		{
			var solid = ocSolid.WrappedType;
			// Volume comes in cubic feet and is scaled by the factor Specimens gives for the
			// Volume spec, the same way Area is.
			double output = solid.Volume * Specimens.FromInternalUnits("Volume", ConvertBy.SpecType);

			return output;
		}


		private static Autodesk.Revit.DB.Solid _SolidByUnion(List<Autodesk.Revit.DB.Solid> solids)
		{
			// Recursively unions all solids except the last, then unions that result with the last
			// one. For example, [A, B, C, D] becomes Union(Union(Union(A, B), C), D). With exactly
			// two solids, A and B are joined directly.
			var first = solids.Count > 2 ? _SolidByUnion(solids.GetRange(0, solids.Count - 1)) : solids.FirstOrDefault();
			var second = solids.LastOrDefault();
			var result = BooleanOperationsUtils.ExecuteBooleanOperation(first, second, BooleanOperationsType.Union);
			return result;
		}

		public static List<OcFace> OcFace(OcSolid ocSolid)
		{
			var solid = ocSolid.WrappedType;
			// Every face of the solid is wrapped in an OcFace, in the order Revit's face array
			// lists them.
			var faces = solid.Faces.OfType<Autodesk.Revit.DB.Face>().Select(x => new OcFace(x));

			return faces.ToList();
		}


		public static OcSolid Union(List<OcSolid> ocSolid)
		{
			var solids = ocSolid.Select(x => x.WrappedType).ToList();
			// With fewer than two inputs, the first wrapper is returned unchanged (or null for an
			// empty list), and no Boolean operation runs.
			if (solids.Count < 2) return ocSolid.FirstOrDefault();

			var union = _SolidByUnion(solids);
			// The union is a new Revit solid, so it gets a fresh wrapper.
			return new OcSolid(union);
		}


		[NodeCategory("Query")]
		public static object Intersect(OcSolid ocSolid, bool condense = true)
		{
			var doc = Document.InitGenericDocument();
			var solid = ocSolid.WrappedType;
			// The wrapped solid goes straight into the filter, so no geometry extraction is needed
			// here, unlike the Form nodes. The collector covers the whole document.
			var filter = new ElementIntersectsSolidFilter(solid);
			var intersected = new FilteredElementCollector(doc).WherePasses(filter)
				.Select(x => x.ToDynamoType());

			return condense ? intersected.SingleOrSeveral() : intersected.ToList();
		}


		[NodeCategory("Query")]
		public static object Intersect(OcSolid ocSolid, List<Revit.Elements.Element> elements, bool condense = true)
		{
			var doc = Document.InitGenericDocument();
			var solid = ocSolid.WrappedType;
			var ids = elements.Select(x => x.InternalElement.Id).ToList();
			var filter = new ElementIntersectsSolidFilter(solid);
			// The collector is limited to the supplied element ids, so only those elements are
			// tested against the solid.
			var intersected = new FilteredElementCollector(doc, ids).WherePasses(filter)
				.Select(x => x.ToDynamoType());

			return condense ? intersected.SingleOrSeveral() : intersected.ToList();
		}


		[NodeCategory("Query")]
		public static bool DoesIntersect(OcSolid ocSolid, List<Revit.Elements.Element> elements)
		{
			var doc = Document.InitGenericDocument();
			var solid = ocSolid.WrappedType;
			var ids = elements.Select(x => x.InternalElement.Id).ToList();
			var filter = new ElementIntersectsSolidFilter(solid);
			// Any stops at the first passing element, so the result only reports whether any of
			// the given elements intersects.
			var intersected = new FilteredElementCollector(doc, ids).WherePasses(filter).Any();

			return intersected;
		}


		[NodeCategory("Query")]
		public static bool DoesIntersect(OcSolid ocSolid, OcSolid other)
		{
			var solid = ocSolid.WrappedType;
			var other_solid = other.WrappedType;
			var result = BooleanOperationsUtils.ExecuteBooleanOperation(solid, other_solid, BooleanOperationsType.Intersect);

			// An intersection volume that is almost zero returns false, so solids that merely
			// touch do not count as intersecting.
			if (Orchid.Common.Number.IsAlmostZero(result.Volume)) return false;
			return true;
		}


		#endregion
	}
}
