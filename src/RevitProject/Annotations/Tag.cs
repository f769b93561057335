/*
 * Dynamo nodes that create Revit annotation tags and move existing tags back onto their hosts. The
 * create nodes take the Dynamo wrappers' Revit elements and choose a placement. That is either the
 * centre of the element's bounding box or a supplied point scaled to Revit internal length units,
 * with Z dropped in both cases. They then look for an existing tag of the element in the same view
 * and create a new one only if none exists or duplicates are allowed. Every edit runs between
 * Services.TransactionEnsure and Services.TransactionClose. ElementByType and HostLocationPoint
 * resolve a tag's host and its location for the MoveToHostLocation overloads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.DesignScript.Geometry;
using Autodesk.DesignScript.Runtime;
using Autodesk.Revit.DB;
using Dynamo.Graph.Nodes;
using Orchid.Internals;
using Orchid.Notifications;
using Orchid.RevitProject.Common;
using Revit.Elements;
using Revit.Elements.Views;
using Revit.GeometryConversion;
using RevitServices.Persistence;
using RevitServices.Transactions;
using Element = Revit.Elements.Element;
using Point = Autodesk.DesignScript.Geometry.Point;
using UV = Autodesk.Revit.DB.UV;

namespace Orchid.RevitProject.Annotations
{
    /// <summary>
    /// A tag is annotation family hosted on an element and visible only when attached to host
    /// </summary>
    public class Tag
    {
        /// <summary>
        /// The class exposes only static nodes, so it cannot be instantiated.
        /// </summary>
        private Tag()
        {

        }

        internal static XYZ GetElementCenter(Autodesk.Revit.DB.Element element, Autodesk.Revit.DB.View view)
        {
            // The model bounding box (null view) is tried first, and the view-specific box is the
            // fallback; if both are null, reading box.Max throws.
            BoundingBoxXYZ box = element.get_BoundingBox(null);
            if (box == null)
            {
                box = element.get_BoundingBox(view);
            }
            // Example: Min (0,0,0) and Max (10,4,3) give centre (5,2,1.5), which is returned as
            // (5,2,0).
            XYZ center = (box.Max + box.Min) * 0.5;
            return new XYZ(center.X, center.Y, 0);
        }

        /// <summary>
        /// Passes a null location, so the tag is placed at the element's bounding box centre.
        /// </summary>
        [NodeCategory("Create")]
        public static Element ByElement(Revit.Elements.Views.View view, Element element, Element tagType, bool horizontal = true, bool addLeader = false, bool allowMultiple = false)
            => ByElementAndLocation(view, element, tagType, null, horizontal, addLeader, allowMultiple);

        [NodeCategory("Create")]
        public static Element ByElementAndLocation(Revit.Elements.Views.View view, Element element, Element tagType, Point location = null, bool horizontal = true, bool addLeader = false, bool allowMultiple = false)
        {

            // The "Tag.ByElementAndLocation" string is passed to TransactionEnsure as the
            // transaction name.
            string method = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";
            Autodesk.Revit.DB.Document doc = Common.Document.InitProjectDocument();
            Autodesk.Revit.DB.Element elem = element.InternalElement;
            Autodesk.Revit.DB.View v = view.InternalElement as Autodesk.Revit.DB.View;
            Autodesk.Revit.DB.Element e = tagType.InternalElement;
            // The tag is created by category, and its type is then switched to tagType after
            // creation.
            TagMode mode = TagMode.TM_ADDBY_CATEGORY;
            TagOrientation orientation = horizontal ? TagOrientation.Horizontal : TagOrientation.Vertical;
            // Rooms, spaces and areas are rejected here; they are tagged through
            // BySpatialElementAndLocation instead.
            if (elem is SpatialElement)
            {
                throw new Exception(OrchidBase.InvalidType);
            }

            ElementClassFilter tagFilter = new ElementClassFilter(typeof(IndependentTag));
            
            // This is a lazy query over every IndependentTag in the document, keeping only those
            // owned by the target view.
            IEnumerable<IndependentTag> tags = new FilteredElementCollector(doc).WherePasses(tagFilter).OfType<IndependentTag>().Where(x => x.OwnerViewId == v.Id);

            // A duplicate is an existing tag in this view whose local tagged element id equals the
            // element's id.
            bool annotationExists = tags.Any(x => x.TaggedLocalElementId == elem.Id);
            XYZ point = null;
            if (location == null)
            {
                point = GetElementCenter(elem, v);
            }
            else
            {  // pick and place is selected
                // The Dynamo coordinate is multiplied by the factor that Specimens returns for the
                // Length spec, converting it to internal units; location.Z is ignored.
                var x = location.X * Internals.Specimens.ToInternalUnits("Length", ConvertBy.SpecType);
                var y = location.Y * Internals.Specimens.ToInternalUnits("Length", ConvertBy.SpecType);
                point = new XYZ(x, y, 0);
            }
            Element dynamoTag = null;

            //ADD TRANSACTION
            Services.TransactionEnsure(doc, method);
            // The transaction is opened even when no tag is created; in that case null is
            // returned.
            if (!annotationExists || allowMultiple)
            {
                var tag = IndependentTag.Create(doc, v.Id, new Reference(elem), addLeader, mode, orientation, point);
                // tagType must be a type Revit accepts for the tagged element's category, or
                // ChangeTypeId fails.
                tag.ChangeTypeId(e.Id);
                dynamoTag = tag.ToDynamoType();
            }
            Services.TransactionClose();
            //End Transaction
            return dynamoTag;

        }

        /// <summary>
        /// Exact GetType comparisons are used, so only these four concrete tag classes match; any
        /// other tag throws InvalidType.
        /// </summary>
        private static Autodesk.Revit.DB.Element ElementByType(Autodesk.Revit.DB.Element tag)
        {
            var revitTagType = tag.GetType();
            if (revitTagType == typeof(IndependentTag))
            {
                IndependentTag indTag = tag as IndependentTag;
                return indTag.GetTaggedLocalElement();
            }
            if (revitTagType == typeof(Autodesk.Revit.DB.Architecture.RoomTag))
            {
                Autodesk.Revit.DB.Architecture.RoomTag roomTag = tag as Autodesk.Revit.DB.Architecture.RoomTag;
                return roomTag.Room;
            }
            if (revitTagType == typeof(Autodesk.Revit.DB.Mechanical.SpaceTag))
            {
                Autodesk.Revit.DB.Mechanical.SpaceTag spaceTag = tag as Autodesk.Revit.DB.Mechanical.SpaceTag;
                return spaceTag.Space;
            }
            if (revitTagType == typeof(AreaTag))
            {
                AreaTag areaTag = tag as AreaTag;
                return areaTag.Area;
            }

            throw new Exception(OrchidBase.InvalidType);

        }

        /// <summary>
        /// Moves the tag whatever view owns it; leader false strips the leader offset if the tag
        /// has a leader.
        /// </summary>
        public static Element MoveToHostLocation(Element tag, bool leader = false)
        {
            string method = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";
            Autodesk.Revit.DB.Document doc = Common.Document.InitProjectDocument();

            // The tag is dynamic, so HasLeader, get_Parameter and TagHeadPosition are bound at
            // runtime on whichever tag class it is.
            dynamic tg = tag.InternalElement;
            Autodesk.Revit.DB.Element host = ElementByType(tg);
            var hostPoint = HostLocationPoint(host);

            Services.TransactionEnsure(doc, method);
            // If the tag has no LEADER_OFFSET_SHEET parameter, get_Parameter returns null and Set
            // throws.
            if (tg.HasLeader && !leader)
            {
                tg.get_Parameter(BuiltInParameter.LEADER_OFFSET_SHEET).Set(0);
            }
            // The head goes to the host's location point, including its Z, unlike the create
            // nodes, which flatten Z.
            tg.TagHeadPosition = hostPoint;
            Services.TransactionClose();

            return tag;

        }

        /// <summary>
        /// Acts only on tags owned by the given view, or by the active view when view is null.
        /// </summary>
        public static Element MoveToHostLocation(Element tag, [DefaultArgument("null")] Revit.Elements.Views.View view, bool leader = false)
        {
            string method = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";
            Autodesk.Revit.DB.Document doc = Common.Document.InitProjectDocument();

            dynamic tg = tag.InternalElement;

            Autodesk.Revit.DB.ElementId viewId = doc.ActiveView.Id;

            if(view != null)
            {
                viewId = view.InternalElement.Id;
            }

            // A tag from another view is returned unchanged, without opening a transaction.
            if(tg.OwnerViewId != viewId)
            {
                return tag;
            }
            Autodesk.Revit.DB.Element host = ElementByType(tg);

            var hostPoint = HostLocationPoint(host);

            Services.TransactionEnsure(doc, method);
            if (tg.HasLeader && !leader)
            {
                tg.get_Parameter(BuiltInParameter.LEADER_OFFSET_SHEET).Set(0);
            }
            tg.TagHeadPosition = hostPoint;
            Services.TransactionClose();

            return tag;

        }


        /// <summary>
        /// For a curve-based host this returns the curve midpoint at normalized parameter 0.5;
        /// otherwise it returns the LocationPoint, and a host with neither makes the cast null and
        /// throws.
        /// </summary>
        private static XYZ HostLocationPoint(Autodesk.Revit.DB.Element host)
        {
            if (host.Location is Autodesk.Revit.DB.LocationCurve hostCurve)
            {
                return hostCurve.Curve.Evaluate(0.5, true);
            }
            return (host.Location as Autodesk.Revit.DB.LocationPoint).Point;
        }

        /// <summary>
        /// A whitelist of view types that can hold annotations; any other type, such as a 3D view
        /// or schedule, returns false.
        /// </summary>
        internal static bool IsAnnotationView(Autodesk.Revit.DB.View view)
        {
            switch (view.ViewType)
            {
                case ViewType.FloorPlan:
                case ViewType.CeilingPlan:
                case ViewType.Elevation:
                case ViewType.Section:
                case ViewType.Detail:
                case ViewType.EngineeringPlan:
                case ViewType.AreaPlan:
                case ViewType.DrawingSheet:
                case ViewType.DraftingView:
                case ViewType.Legend:
                    return true;
            }

            return false;
        }

        [NodeCategory("Create")]
        public static Element BySpatialElement(Revit.Elements.Views.View view, Element spatialElement, Element tagType, bool horizontal = true, bool addLeader = false, bool allowMultiple = false)
            => BySpatialElementAndLocation(view, spatialElement, tagType, null, horizontal, addLeader, allowMultiple);

        [NodeCategory("Create")]
        public static Element BySpatialElementAndLocation(Revit.Elements.Views.View view, Element spatialElement, Element tagType, Point location = null, bool horizontal = true, bool addLeader = false, bool allowMultiple = false)
        {
            string method = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";
            // A non-spatial element gives null here, and doc stays null through the
            // null-conditional until the check below throws.
            SpatialElement spatial = spatialElement.InternalElement as SpatialElement;
            Autodesk.Revit.DB.Document doc = spatial?.Document;
            Autodesk.Revit.DB.View _view = view.InternalElement as Autodesk.Revit.DB.View;
            Autodesk.Revit.DB.Element elemTagType = tagType.InternalElement;
            SpatialElementTagOrientation orientation = horizontal ? SpatialElementTagOrientation.Horizontal : SpatialElementTagOrientation.Vertical;
            if (spatial == null)
            {
                throw new Exception(OrchidBase.InvalidType);
            }
            // If view does not wrap a Revit View, _view is null and this call throws before the
            // type check.
            if (!IsAnnotationView(_view))
            {
                throw new Exception(DynamoBase.ViewDoesNotSupportAnnotations);
            }

            // The tag type must be a room, space or area tag type; which tag is created depends on
            // this type.
            if (!(elemTagType is Autodesk.Revit.DB.Architecture.RoomTagType) &&
                !(elemTagType is Autodesk.Revit.DB.Mechanical.SpaceTagType) &&
                !(elemTagType is AreaTagType))
            {
                throw new Exception(OrchidBase.InvalidType);
            }

            var tagFilter = new ElementClassFilter(typeof(SpatialElementTag));
            // All spatial element tags in the document are collected; each case below narrows them
            // to its tag class and the target view.
            var tagged = new FilteredElementCollector(doc).WherePasses(tagFilter)
                .Select(x => x);
            
            UV placement = null;
            if (location == null)
            {
                var pt = GetElementCenter(spatial, _view);
                // Only X and Y of the bounding box centre are used, since placement is a UV point
                // in the view.
                placement = new UV(pt.X, pt.Y);
            }
            else
            {
                var x = location.X * Internals.Specimens.ToInternalUnits("Length", ConvertBy.SpecType);
                var y = location.Y * Internals.Specimens.ToInternalUnits("Length", ConvertBy.SpecType);
                placement = new UV(x, y);
            }

            

            // The transaction opens before the duplicate checks and closes even when nothing is
            // created.
            Services.TransactionEnsure(doc, method);
            bool exists = false;
            Element dynamoTag = null;
            // If the tag type and the spatial element do not match, for example a RoomTagType with
            // a Space, no case creates a tag and null is returned.
            switch (elemTagType)
            {
                case Autodesk.Revit.DB.Architecture.RoomTagType rmTT:
                    if (spatial is Autodesk.Revit.DB.Architecture.Room)
                    {
                        // Room tags whose Room is null are skipped so the id comparison cannot
                        // throw.
                        exists = tagged.OfType<Autodesk.Revit.DB.Architecture.RoomTag>()
                            .Where(x => x.View.Id == _view.Id)
                            .Any(x => x.Room != null && x.Room.Id == spatial.Id);
                        if (!exists || allowMultiple)
                        {
                            // NewRoomTag takes the room as a LinkElementId and the view by id; the
                            // new tag starts with a default type that is replaced next.
                            var newTag = doc.Create.NewRoomTag(new LinkElementId(spatial.Id), placement, _view.Id);
                            newTag.RoomTagType = elemTagType as Autodesk.Revit.DB.Architecture.RoomTagType;
                            newTag.TagOrientation = orientation;
                            newTag.HasLeader = addLeader;
                            dynamoTag = newTag.ToDynamoType();
                        }
                    }
                    break;
                case Autodesk.Revit.DB.Mechanical.SpaceTagType spcTT:
                    if (spatial is Autodesk.Revit.DB.Mechanical.Space)
                    {
                        // Unlike the room case, this assumes every SpaceTag in the view has a
                        // non-null Space.
                        exists = tagged.OfType<Autodesk.Revit.DB.Mechanical.SpaceTag>()
                            .Where(x => x.View.Id == _view.Id)
                            .Any(x => x.Space.Id == spatial.Id);
                        if (!exists || allowMultiple)
                        {
                            Autodesk.Revit.DB.Mechanical.SpaceTag newTag = doc.Create.NewSpaceTag(spatial as Autodesk.Revit.DB.Mechanical.Space, placement, _view);
                            newTag.SpaceTagType = elemTagType as Autodesk.Revit.DB.Mechanical.SpaceTagType;
                            newTag.TagOrientation = orientation;
                            newTag.HasLeader = addLeader;
                            dynamoTag = newTag.ToDynamoType();
                        }
                    }
                    break;
                case AreaTagType areaTT:
                    if (spatial is Area)
                    {
                        exists = tagged.OfType<AreaTag>()
                            .Where(x => x.View.Id == _view.Id)
                            .Any(x => x.Area.Id == spatial.Id);
                        if (!exists || allowMultiple)
                        {
                            // NewAreaTag needs a ViewPlan; any other view makes the cast null.
                            AreaTag newTag = doc.Create.NewAreaTag(_view as Autodesk.Revit.DB.ViewPlan, spatial as Area, placement);
                            newTag.AreaTagType = elemTagType as AreaTagType;
                            newTag.TagOrientation = orientation;
                            newTag.HasLeader = addLeader;
                            dynamoTag = newTag.ToDynamoType();
                        }
                    }
                    break;
            }
            Services.TransactionClose();
            // The result is null when nothing was created, whether because of a duplicate without
            // allowMultiple or a type mismatch.
            return dynamoTag;
        }


    }
}
