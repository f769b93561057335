/*
 * Wraps a Revit Reference, optionally together with the FamilyInstance it came from, so that
 * Dynamo can carry and display it. It also provides helpers that derive a plane or a global point
 * from a reference. GetPlane creates a temporary SketchPlane inside a SubTransaction and rolls it
 * back, so the document's contents are left unchanged. ToString takes the reference type from the
 * family instance when one is attached.
 */
using System;
using Autodesk.DesignScript.Geometry;
using Autodesk.DesignScript.Runtime;
using Autodesk.Revit.DB;
using Dynamo.Graph.Nodes;
using Orchid.Internals;

namespace Orchid.RevitProject.Datums
{
    public class Reference
    {
        [IsVisibleInDynamoLibrary(false)]
        public Autodesk.Revit.DB.Reference WrappedType { get; private set; }

        /// <summary>
        /// When set, ToString asks this family instance for the reference type instead of using the
        /// reference's own ElementReferenceType.
        /// </summary>
        internal FamilyInstance WrappedItem { get; private set; }

        internal Reference(Autodesk.Revit.DB.Reference wrappedType, FamilyInstance wrappedItem = null)
        {
            WrappedType = wrappedType;
            WrappedItem = wrappedItem;
        }

        public override string ToString()
        {
            string type = WrappedItem == null ?
                WrappedType.ElementReferenceType.ToString() :
                WrappedItem.GetReferenceType(WrappedType).ToString();

            return string.Format("Reference : {0}", type);
        }

        [Obsolete("\"Reference.ToOrchidType\" is deprecated, please use \"Object.ToOrchidType\" instead.")]
        public static Reference ToOrchidType(Autodesk.Revit.DB.Reference reference, FamilyInstance wrappedItem = null) { return new Reference(reference, wrappedItem); }

        [Obsolete("\"Reference.ToRevitType\" is deprecated, please use \"Object.ToRevitType\" instead.")]
        public static Autodesk.Revit.DB.Reference ToRevitType(Reference reference) { return reference.WrappedType; }

        internal static Autodesk.DesignScript.Geometry.Plane GetPlane(Autodesk.Revit.DB.Reference reference)
        {
            Document document = Orchid.RevitProject.Common.Document.InitProjectDocument();
            // A Revit SubTransaction can only start inside an already active Transaction on the
            // document, so callers need one open.
            SubTransaction trans = new SubTransaction(document);
            trans.Start();
            var tmpPlane = Autodesk.Revit.DB.SketchPlane.Create(document, reference);
            // The plane geometry is converted before the rollback, so the Dynamo plane does not
            // depend on the temporary sketch plane.
            var plane = Revit.GeometryConversion.GeometryPrimitiveConverter.ToPlane(tmpPlane.GetPlane());
            // Rolling back removes the sketch plane created above.
            trans.RollBack();
            tmpPlane.Dispose();

            return plane;
        }
        
        [NodeCategory("Query")]
        public static Autodesk.DesignScript.Geometry.Point GlobalPoint(Reference element)
        {
            var reference = element.WrappedType;
            // The reference's global point, a Revit XYZ, is converted into a Dynamo point.
            return Revit.GeometryConversion.GeometryPrimitiveConverter.ToPoint(reference.GlobalPoint);
        }
    }
}
