/*
 * Wraps Revit family instances as static Dynamo nodes that create, query and retype them. Each
 * creation node reads the document from the family type's symbol. It activates the symbol if
 * needed and calls a Revit `NewFamilyInstance` overload between `Services.TransactionEnsure` and
 * `Services.TransactionClose`, then converts the result with `ToDynamoType`. The query nodes read
 * flip state, references, reference planes and spatial calculation points from the wrapped
 * `Autodesk.Revit.DB.FamilyInstance`. Several of them return `MultiReturn` dictionaries whose
 * `d0`/`d1`/`d2` entries are built from the same reference sequence, so they stay parallel by
 * index.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Windows.Media;
using Autodesk.DesignScript.Runtime;
using RevitServices.Persistence;
using RevitServices.Transactions;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Document = Autodesk.Revit.DB.Document;
using Element = Autodesk.Revit.DB.Element;
using View = Autodesk.Revit.DB.View;
using Orchid.Internals;
using Autodesk.DesignScript.Geometry;
using Revit.GeometryConversion;
using Dynamo.Graph.Nodes;
using Orchid.RevitProject.Datums;
using Orchid.Notifications;
using Orchid.Geometry;
using Face = Autodesk.Revit.DB.Face;
using Solid = Autodesk.Revit.DB.Solid;

namespace Orchid.RevitProject.Elements
{
    /// <summary>
    /// Static node library over Revit family instances; it shares its name with the Revit API type,
    /// so the Revit type is always written fully qualified.
    /// </summary>
    public class FamilyInstance
    {
        /// <summary>
        /// The private constructor leaves the static methods as the only way to use the class.
        /// </summary>
        private FamilyInstance() { }

        /// <summary>
        /// Checks if family instance of type given
        /// </summary>
        /// <param name="familyInstance"> Revit FamilyInstance</param>
        /// <returns></returns>
        [NodeCategory(ProtoCore.DSASM.CategoryName.kQuery)]
        public static bool IsTypeOf(Revit.Elements.Element familyInstance)
        {
            // The `as` cast gives null for any element that is not a Revit family instance, which
            // is the only case that returns false.
            var a = familyInstance.InternalElement as Autodesk.Revit.DB.FamilyInstance;
            if (a == null)
                return false;
            return true;
        }

        [NodeCategory(ProtoCore.DSASM.CategoryName.kCreate)]
        public static Revit.Elements.AbstractFamilyInstance ByLineReference(Revit.Elements.FamilyType familyType, Revit.Elements.Level level, Autodesk.DesignScript.Geometry.Point point,Autodesk.DesignScript.Geometry.Vector direction)
        {
            // Builds a label such as "FamilyInstance.ByLineReference", which is passed to
            // `TransactionEnsure` as the transaction name.
            var mName = string.Format("{0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            var familySymbol = familyType.InternalElement as Autodesk.Revit.DB.FamilySymbol;
            var doc = familySymbol.Document;
            var _Point = GeometryPrimitiveConverter.ToXyz(point, true);
            // Keeps only the Z of the placement point; it is used below as a vertical translation
            // vector, not as a location.
            var _Point1 = new XYZ(0, 0, _Point.Z);
            var _Vector = GeometryPrimitiveConverter.ToXyz(direction, false);
            // The unbound line runs through the converted point along the direction; the reversed
            // copy is what actually drives placement.
            var _Line = Autodesk.Revit.DB.Line.CreateUnbound(_Point, _Vector);
            var _Reverse = _Line.CreateReversed();
            var _level = level.InternalElement as Autodesk.Revit.DB.Level;
            var _StructuralType = StructuralType.NonStructural;
            
            Services.TransactionEnsure(doc, mName);
            // Revit requires a family symbol to be active before it can be placed, so activation
            // happens inside the open transaction and before creation.
            if (!familySymbol.IsActive) { familySymbol.Activate(); }
           // Uses the curve-plus-level overload, which places the instance along the reversed line
           // on the given level as non-structural.
           var _FamilyInstance = doc.Create.NewFamilyInstance(_Reverse, familySymbol, _level, _StructuralType);
            
            // Moves the new instance by (0, 0, Z). For example, a point at Z = 3 shifts the
            // instance up by 3 from where the level-based placement put it.
            ElementTransformUtils.MoveElement(doc, _FamilyInstance.Id, _Point1);
            Services.TransactionClose(); 
            // Converts the Revit element to its Dynamo wrapper; the `as` cast yields null if the
            // wrapper is not an `AbstractFamilyInstance`.
            return (_FamilyInstance as Autodesk.Revit.DB.Element).ToDynamoType() as Revit.Elements.AbstractFamilyInstance;
        }


        [NodeCategory(ProtoCore.DSASM.CategoryName.kCreate)]
        public static Revit.Elements.AbstractFamilyInstance ByHostAndPoint(Revit.Elements.FamilyType familyType, Revit.Elements.Element host, Autodesk.DesignScript.Geometry.Point point)
        {
            // Same naming pattern as in ByLineReference, giving "FamilyInstance.ByHostAndPoint" as
            // the transaction name.
            var mName = string.Format("{0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            var _FamilySymbol = familyType.InternalElement as Autodesk.Revit.DB.FamilySymbol;
            var doc = _FamilySymbol.Document;
            var _Host = host.InternalElement;                       
            // Point conversion passes true while direction conversions elsewhere pass false, so
            // points and vectors take different conversion paths.
            var _Point = GeometryPrimitiveConverter.ToXyz(point, true);            
            var _StructuralType = StructuralType.NonStructural;


            Services.TransactionEnsure(doc, mName);
            if (!_FamilySymbol.IsActive) { _FamilySymbol.Activate(); }
            // Uses the point-and-host overload: the instance is placed at the point on the host
            // element, with no explicit orientation.
            var _FamilyInstance = doc.Create.NewFamilyInstance(_Point, _FamilySymbol, _Host, _StructuralType);           
            Services.TransactionClose();
            return (_FamilyInstance as Autodesk.Revit.DB.Element).ToDynamoType() as Revit.Elements.AbstractFamilyInstance;
        }

        [NodeCategory(ProtoCore.DSASM.CategoryName.kCreate)]
        public static Revit.Elements.AbstractFamilyInstance ByHostAndReference(Revit.Elements.FamilyType familyType, Revit.Elements.Element host, Autodesk.DesignScript.Geometry.Point point ,Autodesk.DesignScript.Geometry.Vector direction)
        {
            // Same naming pattern as in ByLineReference, giving
            // "FamilyInstance.ByHostAndReference" as the transaction name.
            var mName = string.Format("{0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            var _FamilySymbol = familyType.InternalElement as Autodesk.Revit.DB.FamilySymbol;
            var doc = _FamilySymbol.Document;           
            var _Host = host.InternalElement;
            var _Point = GeometryPrimitiveConverter.ToXyz(point, true);
            // The direction is converted as a vector and used as the reference direction that
            // orients the instance on its host.
            var _Direction = GeometryPrimitiveConverter.ToXyz(direction, false);            
            var _StructuralType = StructuralType.NonStructural;

            Services.TransactionEnsure(doc, mName);
            if (!_FamilySymbol.IsActive) { _FamilySymbol.Activate(); }
            // Uses the overload taking location, symbol, reference direction, host and structural
            // type, in that order.
            var _FamilyInstance = doc.Create.NewFamilyInstance(_Point, _FamilySymbol, _Direction, _Host, _StructuralType);            
            Services.TransactionClose();
            return (_FamilyInstance as Autodesk.Revit.DB.Element).ToDynamoType() as Revit.Elements.AbstractFamilyInstance;
        }

        [NodeCategory(ProtoCore.DSASM.CategoryName.kCreate)]
        public static Revit.Elements.AbstractFamilyInstance ByHostFace(Revit.Elements.FamilyType familyType, Revit.Elements.Element host, Autodesk.DesignScript.Geometry.Point point, Autodesk.DesignScript.Geometry.Vector direction)
        {
            // Same naming pattern as in ByLineReference, giving "FamilyInstance.ByHostFace" as the
            // transaction name.
            var mName = string.Format("{0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            var _FamilySymbol = familyType.InternalElement as Autodesk.Revit.DB.FamilySymbol;
            var doc = _FamilySymbol.Document;                                
            var _Host = host.InternalElement;           
            // Extracts the host's geometry as Revit solids; only the first solid is searched for a
            // face, so geometry held in later solids is ignored.
            var _GeomStructs = OcSolid.ToRevitSolid(OcSolid.ToRevitGeometry(_Host));
            var _Host1 = _GeomStructs.FirstOrDefault();
            var _Point = GeometryPrimitiveConverter.ToXyz(point, true);
            var _Direction = GeometryPrimitiveConverter.ToXyz(direction, false);
            // A bound segment from the point to point + direction. For example, point (0,0,0) and
            // direction (0,0,2) give a segment up to (0,0,2), so the direction's length sets how
            // far faces are probed.
            var _Line = Autodesk.Revit.DB.Line.CreateBound(_Point, _Point + _Direction);
            Face _Face = null;
            // Every face is tested and each non-disjoint one overwrites the choice, so when
            // several faces touch the segment the last one enumerated is used.
            foreach (Face _Face2 in _Host1.Faces)
            {   
                if (_Face2.Intersect(_Line) == SetComparisonResult.Disjoint)
                {                    
                   continue;
                }
                _Face = _Face2;
            }
            var _Reference = _Face.Reference;

                      
            // For a host from a linked model, the face reference must be converted into a link
            // reference before it can host an instance in the current document.
            if (_Host.Document.IsLinked == true)
            {
                var _Filter = new ElementClassFilter(typeof(RevitLinkInstance));
                // Chooses the first link instance in the current document whose name starts with
                // the linked document's title.
                var _RevitLink = new FilteredElementCollector(doc).WherePasses(_Filter).Where(x => x.Name.StartsWith(_Host.Document.Title)).FirstOrDefault() as RevitLinkInstance;                
                _Reference = _Face.Reference.CreateLinkReference(_RevitLink);
            }
           
            Services.TransactionEnsure(doc, mName);
            if (!_FamilySymbol.IsActive) { _FamilySymbol.Activate(); }
            // Uses the face-reference overload; here the direction serves as the reference
            // direction on the face, and no structural type or level is given.
            var _FamilyInstance = doc.Create.NewFamilyInstance(_Reference, _Point, _Direction, _FamilySymbol);
            Services.TransactionClose();
            var _Family = (_FamilyInstance as Autodesk.Revit.DB.Element).ToDynamoType() as Revit.Elements.AbstractFamilyInstance;
            return _Family;
        }

        /// <summary>
        /// Get status of hand flip of element
        /// </summary>
        /// <param name="familyInstance"></param>
        /// <returns></returns>
        [NodeCategory(ProtoCore.DSASM.CategoryName.kQuery)]
        public static Boolean IsHandFlipped(Revit.Elements.AbstractFamilyInstance familyInstance)
        {
            var FamilyInstance = familyInstance.InternalElement as Autodesk.Revit.DB.FamilyInstance;
            // True when exactly one of HandFlipped and FacingFlipped is set. For example,
            // hand-flipped and facing-flipped together give false, and hand-flipped alone gives
            // true.
            return !(FamilyInstance.HandFlipped == FamilyInstance.FacingFlipped);
        }

        /// <summary>
        /// Get status of face flip of element
        /// </summary>
        /// <param name="familyInstance"></param>
        /// <returns></returns>
        [NodeCategory(ProtoCore.DSASM.CategoryName.kQuery)]
        public static Boolean IsFaceFlipped(Revit.Elements.AbstractFamilyInstance familyInstance)
        {
            var FamilyInstance = familyInstance.InternalElement as Autodesk.Revit.DB.FamilyInstance;
            // Reports the raw FacingFlipped flag without combining it with the hand flip.
            return (FamilyInstance.FacingFlipped);
        }

        internal static IEnumerable<Autodesk.Revit.DB.Reference> GetFamilyInstanceReferences(Autodesk.Revit.DB.FamilyInstance item)
        {
            // Queries references for every reference-type enum value and concatenates the results;
            // the query is lazy, so it runs again each time the sequence is enumerated.
            var _Reference = Enum.GetValues(typeof(FamilyInstanceReferenceType)).Cast<FamilyInstanceReferenceType>().SelectMany(x => item.GetReferences(x));
            return _Reference;
        }

        internal static FamilyInstanceReferenceType GetReferenceType(Object referenceType)
        {          
            // A null input has no type to inspect and is rejected with the library's
            // type-not-found message.
            if (referenceType == null)
            {            
                throw new Exception(DynamoBase.TypeNotFound);
            }

            // Any input that is neither the enum nor a string falls through and returns
            // NotAReference.
            FamilyInstanceReferenceType _ReferenceType = FamilyInstanceReferenceType.NotAReference;

            if (referenceType.GetType() == typeof(Autodesk.Revit.DB.FamilyInstanceReferenceType))
            {
                _ReferenceType = (FamilyInstanceReferenceType)referenceType;
            }
            else if (referenceType.GetType() == typeof(string))
            {
                // Parses by enum member name, so "Left" maps to Left; a name that matches no
                // member makes Enum.Parse throw.
                _ReferenceType = (FamilyInstanceReferenceType)Enum.Parse(typeof(FamilyInstanceReferenceType), (string)referenceType);
                
            }            
            return _ReferenceType;
        }
        /// <summary>
        /// Returns every reference of the instance together with the name and plane of each.
        /// </summary>
        [NodeCategory(ProtoCore.DSASM.CategoryName.kQuery)]
        [MultiReturn(new[] { "d0", "d1", "d2"})]
        public static Dictionary<string, Object> Reference(Revit.Elements.AbstractFamilyInstance familyInstance, bool condense = true)
        {
            var _FamilyInstance = familyInstance.InternalElement as Autodesk.Revit.DB.FamilyInstance;
            // Each of the three selections below enumerates this lazy sequence separately, so the
            // outputs line up index for index only because every pass yields the same references
            // in the same order.
            var _Reference = Orchid.RevitProject.Elements.FamilyInstance.GetFamilyInstanceReferences(_FamilyInstance);
            var _Reference1 = _Reference.Select(x => new RevitProject.Datums.Reference(x, _FamilyInstance));
            var _ReferenceName = _Reference.Select(x => _FamilyInstance.GetReferenceName(x));
            var _Plane = _Reference.Select(x => RevitProject.Datums.Reference.GetPlane(x));

            // With condense true each output goes through SingleOrSeveral; otherwise each is
            // materialized as a plain list.
            return new Dictionary<string, Object>()
            {
                { "d0", condense ? _Reference1.SingleOrSeveral() : _Reference1.ToList() },
                { "d1", condense ? _ReferenceName.SingleOrSeveral() : _ReferenceName.ToList()},
                { "d2", condense ? _Plane.SingleOrSeveral() : _Plane.ToList()}
            };
        }

        /// <summary>
        /// Returns the references whose name equals the given name, with their planes.
        /// </summary>
        [NodeCategory(ProtoCore.DSASM.CategoryName.kQuery)]
        [MultiReturn(new[] {"d0", "d1"})]
        public static Dictionary<string,Object> ByReferenceName(Revit.Elements.AbstractFamilyInstance familyInstance, string referenceName, bool condense = true)
        {
            var _FamilyInstance = familyInstance.InternalElement as Autodesk.Revit.DB.FamilyInstance;
            // Exact, case-sensitive string comparison of reference names; a name that matches
            // nothing yields empty sequences.
            var _Reference = Orchid.RevitProject.Elements.FamilyInstance.GetFamilyInstanceReferences(_FamilyInstance).Where(x => _FamilyInstance.GetReferenceName(x) == referenceName);
            var _Reference1 = _Reference.Select(x => new RevitProject.Datums.Reference(x, _FamilyInstance));
            var _Plane = _Reference.Select(x => RevitProject.Datums.Reference.GetPlane(x));

            return new Dictionary<string,Object>() 
            {
                { "d0", condense ? _Reference1.SingleOrSeveral() : _Reference1.ToList() },
                { "d1", condense ? _Plane.SingleOrSeveral() : _Plane.ToList()}
            };
        }

        /// <summary>
        /// Returns the references of a single reference type, given as either the enum value or its
        /// name, together with their planes.
        /// </summary>
        [NodeCategory(ProtoCore.DSASM.CategoryName.kQuery)]
        [MultiReturn(new[] {"d0", "d1"})]
        public static Dictionary<string,Object> ByReferenceType(Revit.Elements.AbstractFamilyInstance familyInstance, object referenceType, bool condense = true)
        {
            // Rejects null input and turns an unparsable string into an exception before the
            // instance is read.
            var _ReferenceType = Orchid.RevitProject.Elements.FamilyInstance.GetReferenceType(referenceType);
            var _FamilyInstance = familyInstance.InternalElement as Autodesk.Revit.DB.FamilyInstance;
            var _Reference = _FamilyInstance.GetReferences(_ReferenceType);
            var _Reference1 = _Reference.Select(x => new RevitProject.Datums.Reference(x, _FamilyInstance));
            var _Plane = _Reference.Select(x => RevitProject.Datums.Reference.GetPlane(x));
            // Called before the lazy reference selections are enumerated; they are only evaluated
            // when the dictionary below is built.
            Orchid.Internals.Services.KillTransactionManager();

            return new Dictionary<string, Object>()
            {
                { "d0", condense ? _Reference1.SingleOrSeveral() : _Reference1.ToList() },
                { "d1", condense ? _Plane.SingleOrSeveral() : _Plane.ToList()}
            };
        }

        /// <summary>
        /// Returns a reference built for the instance itself, plus its insertion point.
        /// </summary>
        [NodeCategory(ProtoCore.DSASM.CategoryName.kQuery)]
        [MultiReturn(new[] {"d0", "d1"})]
        public static Dictionary<string,Object> ReferenceOrigin(Revit.Elements.AbstractFamilyInstance familyInstance)
        {            
            var _FamilyInstance = familyInstance.InternalElement as Autodesk.Revit.DB.FamilyInstance;
            var _Document = _FamilyInstance.Document;
            // Builds a stable representation string from the instance's and its type's UniqueId
            // values, then parses it back into a Reference for this document.
            var _ReferenceRepresentation = String.Format("{0}:0:INSTANCE:{1}:1:SURFACE", _FamilyInstance.UniqueId, _FamilyInstance.Symbol.UniqueId);
            var _Reference = Autodesk.Revit.DB.Reference.ParseFromStableRepresentation(_Document, _ReferenceRepresentation);
            // Needs a point-based location; for an instance located by a curve, the `as` cast
            // gives null.
            var _Location = _FamilyInstance.Location as LocationPoint; 
            var _Point = _Location.Point.ToPoint();
            return new Dictionary<string, Object>()
            {
                { "d0",  new Orchid.RevitProject.Datums.Reference(_Reference, _FamilyInstance)},
                { "d1",  _Point}
            };           
        }

        /// <summary>
        /// Lists every reference-type enum value.
        /// </summary>
        [NodeCategory(ProtoCore.DSASM.CategoryName.kQuery)]
        public static List<FamilyInstanceReferenceType> ReferenceType()
        {
            // Enum.GetValues orders the values by their underlying numbers, not by name.
            return  Enum.GetValues(typeof(FamilyInstanceReferenceType)).Cast<FamilyInstanceReferenceType>().ToList();
        }

        /// <summary>
        /// Get a specific reference type by name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        [NodeCategory(ProtoCore.DSASM.CategoryName.kQuery)]
        public static FamilyInstanceReferenceType ReferenceTypeByName(string name)
        {
            // Matches the exact member name; if nothing matches, FirstOrDefault returns the enum's
            // default (zero) value rather than failing.
            return Enum.GetValues(typeof(FamilyInstanceReferenceType)).Cast<FamilyInstanceReferenceType>().FirstOrDefault(x => x.ToString() == name); 
        }

        /// <summary>
        /// Checks if a calculation point exists for a performance analysis
        /// </summary>
        /// <param name="familyInstance"></param>
        /// <returns></returns>
        [NodeCategory(ProtoCore.DSASM.CategoryName.kQuery)]
        public static Boolean HasSpatialCalculationPoint(Revit.Elements.AbstractFamilyInstance familyInstance)
        {
            var _FamilyInstance = familyInstance.InternalElement as Autodesk.Revit.DB.FamilyInstance;
            // Reads the flag directly from the Revit instance.
            return _FamilyInstance.HasSpatialElementCalculationPoint;
        }

        /// <summary>
        /// Checks if a from and to calculation positions exist for a performance analysis
        /// </summary>
        /// <param name="familyInstance"></param>
        /// <returns></returns>
        [NodeCategory(ProtoCore.DSASM.CategoryName.kQuery)]
        public static Boolean HasFromToCalculationPoints(Revit.Elements.AbstractFamilyInstance familyInstance)
        {
            var _FamilyInstance = familyInstance.InternalElement as Autodesk.Revit.DB.FamilyInstance;
            // Reads the flag directly from the Revit instance.
            return _FamilyInstance.HasSpatialElementFromToCalculationPoints;
        }

        /// <summary>
        /// Get calculation point
        /// </summary>
        /// <param name="familyInstance"></param>
        /// <returns></returns>
        [NodeCategory(ProtoCore.DSASM.CategoryName.kQuery)]
        public static Autodesk.DesignScript.Geometry.Point GetSpatialCalculationPoint(Revit.Elements.AbstractFamilyInstance familyInstance)
        {
            var _FamilyInstance = familyInstance.InternalElement as Autodesk.Revit.DB.FamilyInstance;
            // Converts the Revit calculation point to a Dynamo point.
            return (_FamilyInstance.GetSpatialElementCalculationPoint()).ToPoint();
        }

        /// <summary>
        /// Get from and to calculation points
        /// </summary>
        /// <param name="familyInstance"></param>
        /// <returns></returns>
        [NodeCategory(ProtoCore.DSASM.CategoryName.kQuery)]
        public static List<Autodesk.DesignScript.Geometry.Point> GetFromToCalculationPoints(Revit.Elements.AbstractFamilyInstance familyInstance)
        {
            var _FamilyInstance = familyInstance.InternalElement as Autodesk.Revit.DB.FamilyInstance;
            // Converts each from/to point in the order Revit returns them.
            return _FamilyInstance.GetSpatialElementFromToCalculationPoints().Select(x => x.ToPoint()).ToList();
        }

        /// <summary>
        /// Get nested components by family instance
        /// </summary>
        /// <param name="familyInstance"></param>
        /// <returns></returns>
        public static System.Collections.IEnumerable GetNestedComponent(List<Revit.Elements.AbstractFamilyInstance> familyInstance)
        {
            // Produces one inner sequence per input instance, each holding the wrapped
            // sub-component elements; the result is lazy and is evaluated only when it is
            // enumerated.
            var component = familyInstance.Select(x => x.InternalElement as Autodesk.Revit.DB.FamilyInstance)
                 .Select(x =>x.GetSubComponentIds())
                                  .Select(x=>x.Select(y=>y.ToDynamoType()));
            return component;
        }

        /// <summary>
        /// Change family type of family instance
        /// </summary>
        /// <param name="familyType"></param>
        /// <param name="familyInstance"></param>
        /// <returns></returns>
        public static Revit.Elements.AbstractFamilyInstance SetType(Revit.Elements.AbstractFamilyInstance familyInstance,Revit.Elements.FamilyType familyType)
        {
            // Same naming pattern as in ByLineReference, giving "FamilyInstance.SetType" as the
            // transaction name.
            var _CurrentMethodName = String.Format("{0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            var _FamilyInstance = familyInstance.InternalElement as Autodesk.Revit.DB.FamilyInstance;
            var _FamilySymbol = familyType.InternalElement as Autodesk.Revit.DB.FamilySymbol;

            var doc = _FamilyInstance.Document;
            Services.TransactionEnsure(doc, _CurrentMethodName);
            // Assigning Symbol changes the instance's type in place, so the wrapper that was
            // passed in is returned instead of a new one.
            _FamilyInstance.Symbol = _FamilySymbol;
            Services.TransactionClose();
            return familyInstance;
        }

        [MultiReturn(new[] { "d0", "d1" })]
        [NodeCategory(ProtoCore.DSASM.CategoryName.kQuery)]
        public static Dictionary<string,Object> HandFlipped(List<Revit.Elements.AbstractFamilyInstance> familyInstance)
        {
            // Applies the same rule as IsHandFlipped to each instance: hand and facing flips must
            // differ.
            var conditions = familyInstance.Select(x => x.InternalElement as Autodesk.Revit.DB.FamilyInstance)
                .Select(x => !(x.HandFlipped == x.FacingFlipped));
            // Pairs each input wrapper with its flag so the filters below keep the original order.
            var zips = familyInstance.Zip(conditions, (item, key) => new { item, key });
            var listTrue = zips.Where(x => x.key == true).Select(x => x.item);
            var listFalse = zips.Where(x => x.key != true).Select(x => x.item);
            // d0 holds the instances that pass the rule and d1 the rest; both are lazy sequences
            // that are not materialized here.
            return new Dictionary<string,Object>() { {"d0",listTrue},{"d1",listFalse} };
        }

        [MultiReturn(new[] { "d0", "d1" })]
        [NodeCategory(ProtoCore.DSASM.CategoryName.kQuery)]
        public static Dictionary<string,Object> FaceFlipped(List<Revit.Elements.AbstractFamilyInstance> familyInstance)
        {
            // Uses only the FacingFlipped flag of each instance, unlike HandFlipped.
            var conditions = familyInstance.Select(x => x.InternalElement as Autodesk.Revit.DB.FamilyInstance)
                .Select(x => x.FacingFlipped);
            var zips = familyInstance.Zip(conditions, (item, key) => new { item, key });
            var listTrue = zips.Where(x => x.key == true).Select(x => x.item);
            var listFalse = zips.Where(x => x.key != true).Select(x => x.item);
            // d0 holds face-flipped instances and d1 the others, both kept in input order and left
            // as lazy sequences.
            return new Dictionary<string,Object> (){{ "d0" ,listTrue},{ "d1" ,listFalse }};
        }

        [NodeCategory(ProtoCore.DSASM.CategoryName.kQuery)]
        public static Autodesk.DesignScript.Geometry.Vector HandOrientation(Revit.Elements.AbstractFamilyInstance familyInstance)
        {
            var _FamilyInstance = familyInstance.InternalElement as Autodesk.Revit.DB.FamilyInstance;
            // Reads the hand direction that Revit reports for the instance.
            var _HandOrientation = _FamilyInstance.HandOrientation;
            // Converts the Revit direction to a Dynamo vector.
            var handOrientationDS = _HandOrientation.ToVector();
            return handOrientationDS;
        }
    }
}
