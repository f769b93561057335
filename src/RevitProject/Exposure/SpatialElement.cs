/*
 * Exposes Revit rooms, spaces and other spatial elements to Dynamo as static nodes that collect
 * them from the project, create rooms and spaces, edit names, numbers, limits and offsets, and
 * read areas, volumes, status and boundaries. Inputs arrive as Dynamo element wrappers whose
 * InternalElement is cast to the Revit type, and results are wrapped back through
 * Orchid.Internals.Convert.ToDynamoType. Each editing method builds a transaction name from its
 * class and method name and calls TransactionEnsure before its change, followed by a closing
 * helper. Setters scale lengths with Value, while getters multiply by FromInternalUnits factors.
 * The boundary nodes share GetSegments, which GetElements and GetBoundaries each call, so their
 * two outputs follow the same segment order.
 */
using System;
using System.Collections.Generic;
using Dynamo.Graph.Nodes;
using System.Linq;
using DynamoUnits = Autodesk.DesignScript.Geometry;
using RevitServices.Persistence;
using RevitServices.Transactions;
using RevitUnits = Autodesk.Revit.DB;
using Autodesk.DesignScript.Runtime;
using System.Reflection;
using Orchid.Notifications;
using Revit.Application;
using Revit.Elements;
using Revit.GeometryConversion;
using Orchid.RevitProject.Common;
using Document = Revit.Application.Document;

namespace Orchid.RevitProject.Elements
{
    ///<summary>Spatial elements exposure class.</summary>
    public class SpatialElement
    {   
        /// <summary>
        /// The private constructor stops instances from being created, so the class is used only
        /// through its static members.
        /// </summary>
        private SpatialElement()
        {
        }

        /// <summary>
        /// Return all SpatialElement from document
        /// </summary>
        /// <returns name="SpatialElements">List of SpatialElements</returns>
        [NodeCategory("Query")]
        public static List<Revit.Elements.Element> InDocument()
        {
            // The no-argument form of InitProjectDocument is used, so this overload always reads
            // from the document that helper picks by default.
            RevitUnits.Document Document = Common.Document.InitProjectDocument();
            // An ElementClassFilter on the SpatialElement base class matches every subclass the
            // collector meets, such as Room, Space and Area.
            RevitUnits.ElementClassFilter filterSpatialElements = new RevitUnits.ElementClassFilter(typeof(RevitUnits.SpatialElement));
            
            // Sorting by runtime type name groups the results by kind, for example all Area
            // elements first, then Room, then Space, since the names compare alphabetically.
            return new RevitUnits.FilteredElementCollector(Document)
                    .WherePasses(filterSpatialElements)
                    .OrderBy(x => x.GetType().Name)
                    .Select(x => Orchid.Internals.Convert.ToDynamoType(x))
                    .ToList();
        }

        /// <summary>
        /// Return all SpatialElement from document <see cref="SpatialElementType"/>
        /// </summary>
        /// <param name="spatialType">Found spatial element types</param>
        /// <returns name="SpatialElements">List of SpatialElements</returns>
        [NodeCategory("Query")]
        public static List<Revit.Elements.Element> InDocument([DefaultArgument("Util.Def(\"SpatialElementType.Room\")")] object spatialType)
        {
            // This overload also reads from the default project document, because no document
            // argument is passed.
            RevitUnits.Document Document = Common.Document.InitProjectDocument();
            // ParseToEnum turns the Dynamo input into a SpatialElementType value, and ToString
            // gives its enum name, for example "Room", which is then compared with each element's
            // class name.
            var _spatialType = Orchid.Internals.Services.ParseToEnum(typeof(RevitUnits.SpatialElementType), spatialType).ToString();
            // The class filter is the same as in the parameterless overload, and the type
            // narrowing happens afterwards in the Where clause.
            RevitUnits.ElementClassFilter filterSpatialElements = new RevitUnits.ElementClassFilter(typeof(RevitUnits.SpatialElement));
             
            // Elements are kept only when their runtime class name equals the enum name exactly,
            // so "Space" keeps Mechanical.Space elements. Unlike the other overload, the result is
            // not sorted.
            return new RevitUnits.FilteredElementCollector(Document)
                    .WherePasses(filterSpatialElements)
                    .Where(x => x.GetType().Name == _spatialType)
                    .Select(x => Orchid.Internals.Convert.ToDynamoType(x))
                    .ToList();
        }
        
        /// <summary>
        /// Creates a room.
        /// </summary>
        /// <param name="phase">Revit phases</param>
        /// <param name="level">Revit levels</param>
        /// <param name="location">Room location</param>
        /// <param name="name">The name of the room</param>
        /// <param name="number">The number of the room</param>
        /// <returns>An element of room</returns>
        [NodeCategory("Create")]
        public static Revit.Elements.Element CreateRoom([DefaultArgument("null")] Document document, [DefaultArgument("null")] Revit.Elements.Element phase, [DefaultArgument("null")] Revit.Elements.Element level, DynamoUnits.Point location, string name = "", string number = "")
        {
            // The transaction name combines the declaring class and the method, which gives
            // "SpatialElement.CreateRoom" here. The other editing methods build their names the
            // same way.
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name;
            // The optional Dynamo document is passed through, so a null input leaves the choice of
            // document to InitProjectDocument.
            RevitUnits.Document Document = Orchid.RevitProject.Common.Document.InitProjectDocument(document);

            RevitUnits.Phase revitPhase;
            // With no phase given, the phase is read from the active view's VIEW_PHASE parameter
            // as an element id and resolved to a Phase element.
            if (phase == null)
            {
                RevitUnits.ElementId activePhaseId = Document.ActiveView.get_Parameter(RevitUnits.BuiltInParameter.VIEW_PHASE).AsElementId();
                revitPhase = Document.GetElement(activePhaseId) as RevitUnits.Phase;
            }
            else
            {
                // The as-cast yields null when the given element is not a Phase, and that null is
                // then passed on to NewRoom and get_PlanTopology.
                revitPhase = phase.InternalElement as RevitUnits.Phase;
            }

            RevitUnits.Level revitLevel;
            // With no level given, the active view's GenLevel is used, which is the level the view
            // is associated with.
            if (level == null)
            {
                revitLevel = Document.ActiveView.GenLevel;
            }
            else
            {
                // As with the phase, a non-Level element becomes null here and later breaks the
                // topology lookup and the elevation read.
                revitLevel = level.InternalElement as RevitUnits.Level;
            }

            // The Dynamo point is converted to a Revit XYZ, and the true flag asks the geometry
            // conversion to convert units into Revit internal units.
            var revitLocation = location.ToXyz(true);
            var CXYZ = new RevitUnits.UV(revitLocation.X, revitLocation.Y);

            // The room is created inside the transaction that TransactionEnsure opens under the
            // name built above.
            Orchid.Internals.Services.TransactionEnsure(Document, methodName);
            // This first NewRoom overload takes only a phase, so it makes a room with no placement
            // that is placed in a circuit below.
            RevitUnits.Architecture.Room architectureRoom = Document.Create.NewRoom(revitPhase);

            // Plan topology describes the closed circuits formed by bounding elements on the
            // chosen level in the chosen phase.
            RevitUnits.PlanTopology planTopolagy = Document.get_PlanTopology(revitLevel, revitPhase);
            // The first circuit that no room already occupies is taken. The requested location
            // plays no part in this choice and only moves the room's point afterwards.
            RevitUnits.PlanCircuit planCircuit = planTopolagy.Circuits.OfType<RevitUnits.PlanCircuit>().Where(x => !x.IsRoomLocated).FirstOrDefault();
            // When every circuit already holds a room, or no circuit exists, the method throws
            // before any placement happens.
            if (planCircuit == null)
                throw new Exception(OrchidBase.NoBoundaryFound);

            // This NewRoom overload places the room created earlier into the chosen circuit, and
            // the returned room is the one used from here on.
            RevitUnits.Architecture.Room room = Document.Create.NewRoom(architectureRoom, planCircuit);
            // A room placed in a circuit has a point location, which is why the cast to
            // LocationPoint is used without a type check.
            RevitUnits.LocationPoint locationPoint = room.Location as RevitUnits.LocationPoint;

            // The target keeps the requested X and Y but takes its Z from the level elevation. For
            // example, with a request of (12, 8), a level elevation of 3 and a current point of
            // (10, 5, 3), the move vector is (2, 3, 0).
            RevitUnits.XYZ xyz = new RevitUnits.XYZ(revitLocation.X, revitLocation.Y, revitLevel.Elevation);
            RevitUnits.XYZ point = xyz - locationPoint.Point;

            // Location.Move shifts by a vector rather than to an absolute point, hence the
            // subtraction above.
            room.Location.Move(point);
            // An empty or null name keeps the name Revit assigned, and the number below follows
            // the same rule.
            if (!string.IsNullOrEmpty(name))
            {
                room.Name = name;
            }
            if (!string.IsNullOrEmpty(number))
            {
                room.Number = number;
            }
            // Unlike the other editing methods, the closing call here receives the Dynamo document
            // argument rather than the resolved Revit document.
            Orchid.Internals.Services.TransactionEnd(document);

            // The placed room is returned wrapped as a Dynamo element.
            return Orchid.Internals.Convert.ToDynamoType(room);
        }

        /// <summary>
        /// Creates a space at the given point using the same phase and level defaults as
        /// CreateRoom: a null phase takes the active view's phase and a null level takes the active
        /// view's GenLevel. Empty name or number strings keep the values Revit assigns.
        /// </summary>
        [NodeCategory("Create")]
        public static Revit.Elements.Element CreateSpace([DefaultArgument("null")] Document document, [DefaultArgument("null")] Revit.Elements.Element phase, [DefaultArgument("null")] Revit.Elements.Element level, DynamoUnits.Point location, string name = "", string number = "")
        {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name;
            RevitUnits.Document Document = Orchid.RevitProject.Common.Document.InitProjectDocument(document);

            RevitUnits.Phase revitPhase;
            if (phase == null)
            {
                RevitUnits.ElementId activePhaseId = Document.ActiveView.get_Parameter(RevitUnits.BuiltInParameter.VIEW_PHASE).AsElementId();
                revitPhase = Document.GetElement(activePhaseId) as RevitUnits.Phase;
            }
            else
            {
                revitPhase = phase.InternalElement as RevitUnits.Phase;
            }

            RevitUnits.Level revitLevel;
            if (level == null)
            {
                revitLevel = Document.ActiveView.GenLevel;
            }
            else
            {
                revitLevel = level.InternalElement as RevitUnits.Level;
            }
            var revitLocation = location.ToXyz(true);
            // NewSpace takes a plan position, so only the converted X and Y go into the UV, and
            // height comes from the level.
            var CXYZ = new RevitUnits.UV(revitLocation.X, revitLocation.Y);

            Orchid.Internals.Services.TransactionEnsure(Document, methodName);
            // NewSpace places the space directly at the UV point on the level, so no circuit
            // search or later move is needed, unlike room creation.
            RevitUnits.Mechanical.Space space = Document.Create.NewSpace(revitLevel, revitPhase, CXYZ);
            if (!string.IsNullOrEmpty(name))
            {
                space.Name = name;
            }
            if (!string.IsNullOrEmpty(number))
            {
                space.Number = number;
            }
            Orchid.Internals.Services.TransactionClose();

            return Orchid.Internals.Convert.ToDynamoType(space);
        }

        /// <summary>
        /// Scales a length into Revit internal units with the Length factor from Specimens. Setters
        /// use it, and SetBaseOffset also uses it to compare against the height limit.
        /// </summary>
        internal static double Value(double value)
        {
            // Negative inputs are negated, scaled and negated back. This gives the same result as
            // direct scaling: with a factor of 2, -1.5 becomes -3.
            if (value < 0)
            {
                double internalValue = -value * Orchid.Internals.Specimens.ToInternalUnits("Length", Orchid.Internals.ConvertBy.SpecType);
                return -internalValue;
            }
            return value * Orchid.Internals.Specimens.ToInternalUnits("Length", Orchid.Internals.ConvertBy.SpecType);
        }

        /// <summary>
        /// Set closed shell to center of spatial element
        /// </summary>
        /// <param name="spatialElement">The revit spatial element (Room, Space)</param>
        /// <returns>The revit room</returns>
        public static Revit.Elements.Element CenterLocation(Revit.Elements.Element spatialElement)
        {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name;
            // The cast yields null for elements that are not spatial elements, and the property
            // read on the next line then throws.
            RevitUnits.SpatialElement revitSpatialElement = spatialElement.InternalElement as RevitUnits.SpatialElement;
            var Document = revitSpatialElement.Document;

            // An element without a location, such as an unplaced room, is returned unchanged and
            // no transaction is started.
            if (revitSpatialElement.Location == null)
                return spatialElement;

            RevitUnits.XYZ Center;
            try
            {
                // ClosedShell is read through dynamic because Room and Space each expose it while
                // the SpatialElement base does not. An element without it throws here, and the
                // catch turns that into InvalidElementLocation.
                var ClosedShell = ((dynamic)revitSpatialElement).ClosedShell;
                var BoundingBoxXYZ = ClosedShell.GetBoundingBox();

                // The centre is the midpoint of the bounding box corners. For example, Min (0, 0,
                // 0) and Max (10, 6, 3) give (5, 3, 1.5).
                Center = (BoundingBoxXYZ.Max + BoundingBoxXYZ.Min) / 2;
            }
            catch (Exception ex)
            {
                // Any failure while reading the shell or its box, including a missing box, is
                // reported with the same InvalidElementLocation message.
                throw new Exception(DynamoBase.InvalidElementLocation);
            }

            RevitUnits.LocationPoint locationPoint = revitSpatialElement.Location as RevitUnits.LocationPoint;

            // Only X and Y come from the shell centre, and the current Z is kept, so the point
            // moves only horizontally.
            RevitUnits.XYZ xyz = new RevitUnits.XYZ(Center.X, Center.Y, locationPoint.Point.Z);
            RevitUnits.XYZ point = xyz - locationPoint.Point;

            // The transaction is opened only after the centre has been computed, so a failed shell
            // read leaves no transaction begun by this method.
            Orchid.Internals.Services.TransactionEnsure(Document, methodName);
            revitSpatialElement.Location.Move(point);
            Orchid.Internals.Services.TransactionClose();

            return spatialElement;
        }

        /// <summary>
        /// Change the name of spatial element
        /// </summary>
        /// <param name="spatialElement">The revit spatial element (Room, Space)</param>
        /// <param name="value">The new name of the spatial element</param>
        public static Revit.Elements.Element SetName(Revit.Elements.Element spatialElement, string value)
        {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name;
            // The new name goes straight to the Revit element inside the transaction. The closing
            // helper used here is TransactionDone, not TransactionClose.
            RevitUnits.SpatialElement revitSpatialElement = spatialElement.InternalElement as RevitUnits.SpatialElement;
            var Document = revitSpatialElement.Document;

            Orchid.Internals.Services.TransactionEnsure(Document, methodName);
            revitSpatialElement.Name = value;
            Orchid.Internals.Services.TransactionDone();

            return spatialElement;
        }

        /// <summary>
        /// Change the number of spatial element
        /// </summary>
        /// <param name="spatialElement">The revit spatial element (Room, Space)</param>
        /// <param name="value">The new mumber of the spatial element</param>
        public static Revit.Elements.Element SetNumber(Revit.Elements.Element spatialElement, string value)
        {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name;
            // The number is written inside a transaction, and Revit rejects the change if another
            // element in the same category already uses that number.
            RevitUnits.SpatialElement revitSpatialElement = spatialElement.InternalElement as RevitUnits.SpatialElement;
            var Document = revitSpatialElement.Document;
            
            Orchid.Internals.Services.TransactionEnsure(Document, methodName);
            revitSpatialElement.Number = value;
            Orchid.Internals.Services.TransactionDone();

            return spatialElement;
        }

        /// <summary>
        /// Change the upper limit of spatial element
        /// </summary>
        /// <param name="spatialElement">The revit spatial element (Room, Space)</param>
        /// <param name="level">The level to which spatialElement is bound</param>
        /// <returns name="spatialElement">The revit room</returns>
        public static Revit.Elements.Element SetUpperLimit(Revit.Elements.Element spatialElement, Revit.Elements.Element level)
        {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name;
            // The element is handled as dynamic because UpperLimit is declared on Room and Space
            // rather than on SpatialElement. VerifyIsNotArea runs first so it can reject input
            // before any property access.
            dynamic element = spatialElement.InternalElement;
            ProjectServices.VerifyIsNotArea(element);
            var Document = element.Document;

            Orchid.Internals.Services.TransactionEnsure(Document, methodName);
            // A level argument that is not a Level becomes null through the as-cast before it is
            // assigned.
            element.UpperLimit = level.InternalElement as RevitUnits.Level;
            Orchid.Internals.Services.TransactionClose();

            return spatialElement;
        }

        /// <summary>
        /// Change the base offset of spatial element
        /// </summary>
        /// <param name="spatialElement">The revit spatial element (Room, Space)</param>
        /// <param name="value">The new bas offset of the spatial element</param>
        /// <returns name="spatialElement">The revit room</returns>
        public static Revit.Elements.Element SetBaseOffset(Revit.Elements.Element spatialElement, double value)
        {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name;
            // BaseOffset, LimitOffset, Level and UpperLimit are all read through dynamic, after
            // the same VerifyIsNotArea guard used by the other height members.
            dynamic element = spatialElement.InternalElement;
            ProjectServices.VerifyIsNotArea(element);
            var Document = element.Document;

            // This is the element's top height measured from its base level, in internal units.
            // With an upper limit elevation of 10, a limit offset of 2 and a base level elevation
            // of 0, it comes to 12.
            var level = element.UpperLimit.Elevation + element.LimitOffset - element.Level.Elevation;

            // A new offset above the top height is ignored and the element is returned unchanged
            // without a transaction: with a top of 12, an offset converting to 13 is dropped while
            // 5 is applied.
            if (Value(value) > level)
            {
                return spatialElement;
            }

            Orchid.Internals.Services.TransactionEnsure(Document, methodName);
            // The input is converted again with Value, so the compared value and the stored value
            // are the same.
            element.BaseOffset = Value(value);
            Orchid.Internals.Services.TransactionClose();

            return spatialElement;
        }

        /// <summary>
        /// Change the limit offset of spatial element
        /// </summary>
        /// <param name="spatialElement">The revit spatial element (Room, Space)</param>
        /// <param name="value">The new limit offset of the spatial element</param>
        /// <returns name="spatialElement">The revit room</returns>
        public static Revit.Elements.Element SetLimitOffset(Revit.Elements.Element spatialElement, double value)
        {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name;
            // Unlike SetBaseOffset, this setter does not check the new offset against the base
            // before writing it.
            dynamic element = spatialElement.InternalElement;
            ProjectServices.VerifyIsNotArea(element);
            var Document = element.Document;

            Orchid.Internals.Services.TransactionEnsure(Document, methodName);
            element.LimitOffset = Value(value);
            Orchid.Internals.Services.TransactionClose();

            return spatialElement;
        }

        /// <summary>
        /// Set the area calculation boundary
        /// </summary>
        /// <param name="document">Revit document</param>
        /// <param name="boundaryLocation">Boundary <see cref="SpatialElementBoundaryLocation"/></param>
        /// <param name="spatialType">Spatial type <see cref="SpatialElementType"/></param>
        public static void SetBoundaryConditions([DefaultArgument("null")] Document document, [DefaultArgument("Util.Def(\"SpatialElementBoundaryLocation.Finish\")")] object boundaryLocation, [DefaultArgument("Util.Def(\"SpatialElementType.Room\")")] object spatialType)
        {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name + "." + System.Reflection.MethodBase.GetCurrentMethod().Name;
            // InitProjectDocument resolves the document, and ParseToEnum turns each Dynamo input
            // into its Revit enum so the casts below are valid.
            RevitUnits.Document Document = Orchid.RevitProject.Common.Document.InitProjectDocument(document);
            RevitUnits.SpatialElementBoundaryLocation revitBoundaryLocation = (RevitUnits.SpatialElementBoundaryLocation)Orchid.Internals.Services.ParseToEnum(typeof(RevitUnits.SpatialElementBoundaryLocation), boundaryLocation);
            RevitUnits.SpatialElementType spatialElementType = (RevitUnits.SpatialElementType)Orchid.Internals.Services.ParseToEnum(typeof(RevitUnits.SpatialElementType), spatialType);
            
            Orchid.Internals.Services.TransactionEnsure(Document, methodName);
            // The AreaVolumeSettings change applies to the whole document for the chosen spatial
            // element type, not to any single element.
            var areaVolumeSettings = RevitUnits.AreaVolumeSettings.GetAreaVolumeSettings(Document);
            areaVolumeSettings.SetSpatialElementBoundaryLocation(revitBoundaryLocation, spatialElementType);
            
            Orchid.Internals.Services.TransactionDone();
        }

        /// <summary>
        /// Returns spatial element name
        /// </summary>
        [NodeCategory("Query")]
        public static string Name(Revit.Elements.Element spatialElement)
        {
            // The name is read from the base Element, so this works for any wrapped element, not
            // only spatial ones.
            return spatialElement.InternalElement.Name;
        }

        /// <summary>
        /// Returns spatial element number
        /// </summary>
        [NodeCategory("Query")]
        public static string Number(Revit.Elements.Element spatialElement)
        {
            // Non-spatial input gives null from the cast, and reading Number then throws.
            RevitUnits.SpatialElement room = spatialElement.InternalElement as RevitUnits.SpatialElement;
            return room.Number;
        }

        /// <summary>
        /// Returns spatial element area
        /// </summary>
        [NodeCategory("Query")]
        public static double Area(Revit.Elements.Element spatialElement)
        {
            RevitUnits.SpatialElement room = spatialElement.InternalElement as RevitUnits.SpatialElement;


            // Revit reports Area in internal units, and the Area factor from Specimens converts it
            // for Dynamo.
            return room.Area * Orchid.Internals.Specimens.FromInternalUnits("Area", Orchid.Internals.ConvertBy.SpecType);
        }

        /// <summary>
        /// Returns spatial element height
        /// </summary>
        [NodeCategory("Query")]
        public static double Height(Revit.Elements.Element spatialElement)
        {
            // UnboundedHeight exists on Room and Space but not on the base class, hence the
            // dynamic access behind the guard.
            dynamic element = spatialElement.InternalElement;
            ProjectServices.VerifyIsNotArea(element);

            return element.UnboundedHeight * Orchid.Internals.Specimens.FromInternalUnits("Length", Orchid.Internals.ConvertBy.SpecType);
        }

        /// <summary>
        /// Returns spatial element volume
        /// </summary>
        [NodeCategory("Query")]
        public static double Volume(Revit.Elements.Element spatialElement)
        {
            // The volume is converted with the Volume factor from Specimens, just as height uses
            // the Length factor.
            dynamic element = spatialElement.InternalElement;
            ProjectServices.VerifyIsNotArea(element);

            return element.Volume * Orchid.Internals.Specimens.FromInternalUnits("Volume", Orchid.Internals.ConvertBy.SpecType);
        }

        /// <summary>
        /// Spatial element location
        /// </summary>
        /// <param name="spatialElement">The revit spatialElement</param>
        /// <returns name="location">Spatial element location</returns>
        [NodeCategory("Query")]
        public static DynamoUnits.Point Location(Revit.Elements.Element spatialElement)
        {
            // Only point locations are converted, with the true flag scaling them to Dynamo units.
            // A null location or any other location kind returns null.
            RevitUnits.SpatialElement room = spatialElement.InternalElement as RevitUnits.SpatialElement;
            if (room.Location is RevitUnits.LocationPoint)
            {
                RevitUnits.LocationPoint loc = room.Location as RevitUnits.LocationPoint;
                return loc.Point.ToPoint(true);
            }
            return null;
        }

        /// <summary>
        /// Returns the base level of the spatial element as a Dynamo element.
        /// </summary>
        [NodeCategory("Query")]
        public static Revit.Elements.Element Level(Revit.Elements.Element spatialElement)
        {
            RevitUnits.SpatialElement room = spatialElement.InternalElement as RevitUnits.SpatialElement;
            return Orchid.Internals.Convert.ToDynamoType(room.Level);
        }
        
        /// <summary>
        /// Returns the phase stored in the element's "Phase" parameter, accepting only elements
        /// whose runtime type is exactly Room or Space and throwing SpatialElementNotSupported for
        /// any other type.
        /// </summary>
        [NodeCategory("Query")]
        public static Revit.Elements.Element Phase(Revit.Elements.Element spatialElement)
        {
            RevitUnits.SpatialElement room = spatialElement.InternalElement as RevitUnits.SpatialElement;
            var document = room.Document;
            var type = room.GetType();

            if (type == typeof(RevitUnits.Architecture.Room) || type == typeof(RevitUnits.Mechanical.Space))
            {
                // The parameter is looked up by its display name and read as an element id, which
                // the document then resolves to the phase element.
                RevitUnits.ElementId phaseId = room.LookupParameter("Phase").AsElementId();
                RevitUnits.Element phaseElement = document.GetElement(phaseId);
                return Orchid.Internals.Convert.ToDynamoType(phaseElement);
            }
            else
            {
                throw new Exception(OrchidBase.SpatialElementNotSupported);
            }
        }

        /// <summary>
        /// Room status
        /// </summary>
        /// <param name="spatialElement">The revit spatial element (Room, Space)</param>
        /// <returns name="name">Room status</returns>
        [NodeCategory("Query")]
        public static string Status(Revit.Elements.Element spatialElement)
        {
            // The boundary segments are computed up front with default options, even though they
            // are needed only for the last two cases.
            RevitUnits.SpatialElement room = spatialElement.InternalElement as RevitUnits.SpatialElement;
            RevitUnits.SpatialElementBoundaryOptions boundaryOptions = new RevitUnits.SpatialElementBoundaryOptions();
            var BoundaryArray = room.GetBoundarySegments(boundaryOptions);

            // The order of the checks matters. Any positive area counts as placed first, a missing
            // location then means unplaced, no boundary loops mean the room is not enclosed, and a
            // location with loops but zero area is reported as redundant.
            if (room.Area > 0)
            {
                return "placed";
            }
            else if (room.Location == null)
            {
                return "unplaced";
            }
            else if (BoundaryArray == null || BoundaryArray.Count == 0)
            {
                return "notEnclosed";
            }
            else
            {
                return "redundant";
            }
        }

        /// <summary>
        /// Get the upper limit of spatial element 
        /// </summary>
        /// <param name="spatialElement">The revit spatial element (Room, Space)</param>
        /// <returns name="level">The revit level</returns>
        [NodeCategory("Query")]
        public static Revit.Elements.Element GetUpperLimit(Revit.Elements.Element spatialElement)
        {
            dynamic element = spatialElement.InternalElement;
            ProjectServices.VerifyIsNotArea(element);

            // A non-Level UpperLimit would become null here, and the conversion then receives
            // null.
            RevitUnits.Level level = element.UpperLimit as RevitUnits.Level;

            return Orchid.Internals.Convert.ToDynamoType(level);
        }

        /// <summary>
        /// Get the base offset of spatial element 
        /// </summary>
        /// <param name="spatialElement">The revit spatial element (Room, Space)</param>
        /// <returns name="offset">The base offset</returns>
        [NodeCategory("Query")]
        public static double GetBaseOffset(Revit.Elements.Element spatialElement)
        {
            dynamic element = spatialElement.InternalElement;
            ProjectServices.VerifyIsNotArea(element);

            // BaseOffset is stored in internal units and converted with the Length factor, the
            // reverse of the Value call in SetBaseOffset.
            return element.BaseOffset * Orchid.Internals.Specimens.FromInternalUnits("Length", Orchid.Internals.ConvertBy.SpecType);
        }

        /// <summary>
        /// Get the limit offset of spatial element 
        /// </summary>
        /// <param name="spatialElement">The revit spatial element (Room, Space)</param>
        /// <returns name="offset">The limit offset</returns>
        [NodeCategory("Query")]
        public static double GetLimitOffset(Revit.Elements.Element spatialElement)
        {
            dynamic element = spatialElement.InternalElement;
            ProjectServices.VerifyIsNotArea(element);

            // The limit offset is converted with the Length factor, the same as the base offset.
            return element.LimitOffset * Orchid.Internals.Specimens.FromInternalUnits("Length", Orchid.Internals.ConvertBy.SpecType);
        }

        /// <summary>
        /// Flattens every boundary loop of the element into one sequence of segments measured at
        /// the given boundary location. Segments whose ElementId is invalid have no bounding
        /// element and are dropped. GetBoundarySegments runs when this is called, but the filtering
        /// waits until the result is enumerated.
        /// </summary>
        internal static IEnumerable<RevitUnits.BoundarySegment> GetSegments(RevitUnits.SpatialElement spatialElement, RevitUnits.SpatialElementBoundaryLocation position)
        {
            // StoreFreeBoundaryFaces is set so that free boundary faces are included when Revit
            // computes the boundaries.
            var spatialElementBoundaryOptions = new RevitUnits.SpatialElementBoundaryOptions{ SpatialElementBoundaryLocation = position, StoreFreeBoundaryFaces = true };

            return spatialElement
                .GetBoundarySegments(spatialElementBoundaryOptions)
                .SelectMany(segments  => segments
                .Where(x => x.ElementId != RevitUnits.ElementId.InvalidElementId));
        }

        /// <summary>
        /// Maps each kept segment to its bounding element, looked up in the document
        /// InitProjectDocument resolves from the optional argument rather than in the spatial
        /// element's own document.
        /// </summary>
        internal static IEnumerable<Revit.Elements.Element> GetElements(RevitUnits.SpatialElement spatialElement, RevitUnits.SpatialElementBoundaryLocation position, Document document = null)
        {
            RevitUnits.Document _document = Orchid.RevitProject.Common.Document.InitProjectDocument(document);

            return GetSegments(spatialElement, position)
                .Select(x => Orchid.Internals.Convert.ToDynamoType(_document.GetElement(x.ElementId)));
        }

        /// <summary>
        /// Maps each kept segment to its curve converted into Dynamo geometry, in the same order as
        /// GetElements because both read the same GetSegments sequence.
        /// </summary>
        internal static IEnumerable<DynamoUnits.Curve> GetBoundaries(RevitUnits.SpatialElement spatialElement, RevitUnits.SpatialElementBoundaryLocation position)
        {
            return GetSegments(spatialElement, position)
                .Select(x => x.GetCurve().ToProtoType());
        }

        /// <summary>
        /// Get all separation lines grouped by category
        /// </summary>
        /// <returns name="SpatialElements">List of SpatialElements</returns>
        [NodeCategory("Query")]
        [MultiReturn(new String[] { "d0", "d1"})]
        public static Dictionary<string, object> SeparationLines()
        {
            // Separation lines are collected from the default project document, since this node
            // takes no document input.
            RevitUnits.Document Document = Common.Document.InitProjectDocument();
            RevitUnits.ElementClassFilter filterModelLine = new RevitUnits.ElementClassFilter(typeof(RevitUnits.CurveElement));

            // The class filter admits every CurveElement, and OfType then keeps only ModelLine
            // instances whose line style is room separation, space separation or area boundary.
            var items = new RevitUnits.FilteredElementCollector(Document)
                .WherePasses(filterModelLine)
                .OfType<RevitUnits.ModelLine>()
                .Where(x => x.CurveElementType == RevitUnits.CurveElementType.RoomSeparation || x.CurveElementType == RevitUnits.CurveElementType.SpaceSeparation || x.CurveElementType == RevitUnits.CurveElementType.AreaBoundary)
                .Select(x => Orchid.Internals.Convert.ToDynamoType(x));

            // Lines are grouped by the category of their Dynamo wrapper. The query runs lazily, so
            // each output re-runs the collector when it is enumerated.
            var buildInCategories = items.GroupBy(x => x.GetCategory);
            // The keys follow the group order, so the category list lines up index by index with
            // the groups in the first output.
            var categories = buildInCategories.Select(x =>x.Key);

            return new Dictionary<string, object>
            {
                { "d0", buildInCategories },
                { "d1", categories}
            };
        }

        /// <summary>
        /// Returns the boundary segments of a spatial element whose bounding element is named
        /// "Model Lines", giving the bounding elements as the first output and their curves as the
        /// second. Both outputs come from one filtered sequence, so entries match by index.
        /// </summary>
        [NodeCategory("Query")]
        [MultiReturn(new String[] { "d0", "d1" })]
        public static Dictionary<string, object> GetSeparationLine([DefaultArgument("null")] Document document, Revit.Elements.Element spatialElement)
        {
            RevitUnits.Document _document = Orchid.RevitProject.Common.Document.InitProjectDocument(document);
            RevitUnits.SpatialElement room = spatialElement.InternalElement as RevitUnits.SpatialElement;

            // Only StoreFreeBoundaryFaces is set, so the boundary location keeps its default value
            // from SpatialElementBoundaryOptions.
            RevitUnits.SpatialElementBoundaryOptions spatialElementBoundaryOptions = new RevitUnits.SpatialElementBoundaryOptions { StoreFreeBoundaryFaces = true };

            var categories = room
                .GetBoundarySegments(spatialElementBoundaryOptions)
                .SelectMany(segments => segments
                    .Where(x => x.ElementId != RevitUnits.ElementId.InvalidElementId)
                    .Where(x => _document.GetElement(x.ElementId).Name == "Model Lines")
            );

            return new Dictionary<string, object>
            {
                { "d0", categories.Select(x =>Orchid.Internals.Convert.ToDynamoType(_document.GetElement(x.ElementId))) },
                { "d1", categories.Select(x => x.GetCurve().ToProtoType()) }
            };
        }
            
        /// <summary>
        /// Get spatial element boundary
        /// </summary>
        /// <param name="spatialElement">The revit spatial element (Room, Space)</param>
        /// <returns name="categories">Room faces and curves</returns>
        [NodeCategory("Query")]
        [MultiReturn(new String[] { "d0", "d1" })]
        public static Dictionary<string, object> Boundary([DefaultArgument("null")] Document document, Revit.Elements.Element spatialElement, [DefaultArgument("Util.Def(\"SpatialElementBoundaryLocation.Finish\")")] object boundaryLocation)
        {
            // The requested boundary location is parsed once and passed to both helpers, so the
            // elements and curves describe the same boundary.
            RevitUnits.SpatialElementBoundaryLocation revitBoundaryLocation = (RevitUnits.SpatialElementBoundaryLocation)Orchid.Internals.Services.ParseToEnum(typeof(RevitUnits.SpatialElementBoundaryLocation), boundaryLocation);
            RevitUnits.SpatialElement revitSpatialElement = spatialElement.InternalElement as RevitUnits.SpatialElement;
             
            return new Dictionary<string, object>
            {
                { "d0", GetElements(revitSpatialElement, revitBoundaryLocation, document) },
                { "d1", GetBoundaries(revitSpatialElement, revitBoundaryLocation) }
            };
        }

        /// <summary>
        /// Get spatial element center boundary
        /// </summary>
        /// <param name="spatialElement">The revit spatial element (Room, Space)</param>
        /// <returns name="categories">Room faces and curves</returns>
        [NodeCategory("Query")]
        [MultiReturn(new String[] { "d0", "d1" })]
        public static Dictionary<string, object> CenterBoundary(Revit.Elements.Element spatialElement)
        {

            // The location is fixed at Center, and because no document is passed, bounding
            // elements are looked up in the default project document.
            RevitUnits.SpatialElementBoundaryLocation spatialElementBoundaryLocation = RevitUnits.SpatialElementBoundaryLocation.Center;
            RevitUnits.SpatialElement revitSpatialElement = spatialElement.InternalElement as RevitUnits.SpatialElement;

            return new Dictionary<string, object>
            {
                { "d0", GetElements(revitSpatialElement, spatialElementBoundaryLocation) },
                { "d1", GetBoundaries(revitSpatialElement, spatialElementBoundaryLocation) }
            };
        }

        /// <summary>
        /// Get spatial element core boundary
        /// </summary>
        /// <param name="spatialElement">The revit spatial element (Room, Space)</param>
        /// <returns name="categories">Room faces and curves</returns>
        [NodeCategory("Query")]
        [MultiReturn(new String[] { "d0", "d1" })]
        public static Dictionary<string, object> CoreBoundary(Revit.Elements.Element spatialElement)
        {
            // CoreBoundary measures the boundary at the core faces of the bounding walls. The rest
            // matches the other fixed-location nodes.
            RevitUnits.SpatialElementBoundaryLocation spatialElementBoundaryLocation = RevitUnits.SpatialElementBoundaryLocation.CoreBoundary;
            RevitUnits.SpatialElement revitSpatialElement = spatialElement.InternalElement as RevitUnits.SpatialElement;

            return new Dictionary<string, object>
            {
                { "d0", GetElements(revitSpatialElement, spatialElementBoundaryLocation) },
                { "d1", GetBoundaries(revitSpatialElement, spatialElementBoundaryLocation) }
            };
        }

        /// <summary>
        /// Get spatial element finish boundary
        /// </summary>
        /// <param name="spatialElement">The revit spatial element (Room, Space)</param>
        /// <returns name="categories">Room faces and curves</returns>
        [NodeCategory("Query")]
        [MultiReturn(new String[] { "d0", "d1" })]
        public static Dictionary<string, object> FinishBoundary(Revit.Elements.Element spatialElement)
        {
            // Finish gives the same result as Boundary with its default location, except that the
            // document here is always the default one.
            RevitUnits.SpatialElementBoundaryLocation spatialElementBoundaryLocation = RevitUnits.SpatialElementBoundaryLocation.Finish;
            RevitUnits.SpatialElement revitSpatialElement = spatialElement.InternalElement as RevitUnits.SpatialElement;

            return new Dictionary<string, object>
            {
                { "d0", GetElements(revitSpatialElement, spatialElementBoundaryLocation) },
                { "d1", GetBoundaries(revitSpatialElement, spatialElementBoundaryLocation) }
            };
        }

        /// <summary>
        /// Get spatial element core center boundary
        /// </summary>
        /// <param name="spatialElement">The revit spatial element (Room, Space)</param>
        /// <returns name="categories">Room faces and curves</returns>
        [NodeCategory("Query")]
        [MultiReturn(new String[] { "d0", "d1" })]
        public static Dictionary<string, object> CoreCenterBoundary(Revit.Elements.Element spatialElement)
        {
            // CoreCenter uses the centre of the wall core, and both outputs share this one
            // location value.
            RevitUnits.SpatialElementBoundaryLocation spatialElementBoundaryLocation = RevitUnits.SpatialElementBoundaryLocation.CoreCenter;
            RevitUnits.SpatialElement revitSpatialElement = spatialElement.InternalElement as RevitUnits.SpatialElement;

            return new Dictionary<string, object>
            {
                { "d0", GetElements(revitSpatialElement, spatialElementBoundaryLocation) },
                { "d1", GetBoundaries(revitSpatialElement, spatialElementBoundaryLocation) }
            };
        }

        /// <summary>
        /// Returns whether a point is inside a room <see cref="Autodesk.Revit.DB.Architecture.Room.IsPointInRoom(XYZ)"/>
        /// </summary>
        /// <param name="room">The revit room</param>
        /// <param name="point">The point to test</param>
        /// <returns name="name">Returns whether the xyz point lies within this room.</returns>
        [NodeCategory("Query")]
        public static bool IsInsideRoom(Revit.Elements.Element room, DynamoUnits.Point point)
        {
            // The exact type check rejects anything that is not a Room, including spaces, before
            // IsPointInRoom is reached. The point is converted to Revit units first.
            dynamic element = room.InternalElement;
            if (element.GetType() == typeof(RevitUnits.Architecture.Room))
            {
                return element.IsPointInRoom(point.ToRevitType(true));
            }
            else
            {
                throw new Exception(OrchidBase.InvalidType);
            }
        }

        /// <summary>
        /// Returns whether a point is inside a space <see cref="Autodesk.Revit.DB.Mechanical.Space.IsPointInSpace(XYZ)"/>
        /// </summary>
        /// <param name="space">The revit space</param>
        /// <param name="point">The point to test</param>
        /// <returns name="name">Returns whether the xyz point lies within this space.</returns>
        [NodeCategory("Query")]
        public static bool IsInsideSpace(Revit.Elements.Element space, DynamoUnits.Point point)
        {
            // Only elements whose runtime type is exactly Mechanical.Space are tested, and
            // anything else throws InvalidType.
            dynamic element = space.InternalElement;
            if (element.GetType() == typeof(RevitUnits.Mechanical.Space))
            {
                return element.IsPointInSpace(point.ToRevitType(true));
            }
            else
            {
                throw new Exception(OrchidBase.InvalidType);
            }
        }

        /// <summary>
        /// Returns whether a space is occupiable <see cref="Autodesk.Revit.DB.Mechanical.Space.Occupiable"/>
        /// </summary>
        /// <param name="space">The revit space</param>
        /// <returns name="name">Returns whether a space is occupiable.</returns>
        [NodeCategory("Query")]
        public static bool Occupiable(Revit.Elements.Element space)
        {
            // Non-space input becomes null through the as-cast, so reading Occupiable throws a
            // NullReferenceException instead of the InvalidType error used by the two methods
            // above.
            RevitUnits.Mechanical.Space room = space.InternalElement as RevitUnits.Mechanical.Space;
            return room.Occupiable;
        }
    }
}
