/*
 * Static Dynamo nodes for Revit levels in the current project document: listing them, filtering
 * them by the structural or building-story flag, finding plan views generated from a level, and
 * reading or writing elevation and room computation height. Queries run a FilteredElementCollector
 * with a Level class filter and convert each hit with Convert.ToDynamoType. Lengths are multiplied
 * by Specimens unit factors when converting between Revit internal units and output units. Setters
 * make their change between Services.TransactionEnsure and Services.TransactionClose and then
 * return the input level. The shared _viewPlanOrder list decides how associated plan views are
 * sorted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using Dynamo.Graph.Nodes;
using Orchid.Internals;
using Element = Revit.Elements.Element;
using Convert = Orchid.Internals.Convert;

namespace Orchid.RevitProject.Datums
{
    public class Level
    {
        private Level() { }

        /// <summary>
        /// Sort priority for plan view types: FloorPlan 0, CeilingPlan 1, EngineeringPlan 2,
        /// AreaPlan 3. A type not in the list gets an IndexOf of -1, so it sorts before every
        /// listed type.
        /// </summary>
        private static List<ViewType> _viewPlanOrder = new List<ViewType>
        { ViewType.FloorPlan, ViewType.CeilingPlan, ViewType.EngineeringPlan, ViewType.AreaPlan };

        [NodeCategory("Query")]
        public static List<Element> InDocument()
        {
            Document _document = Common.Document.InitProjectDocument();
            ElementClassFilter elementFilter = new ElementClassFilter(typeof(Autodesk.Revit.DB.Level));

            IEnumerable<Element> levels = new FilteredElementCollector(_document).WherePasses(elementFilter).Select(x => Convert.ToDynamoType(x));

            return levels.ToList();
        }

        [NodeCategory("Query")]
        public static List<Element> Structural()
        {
            Document _document = Common.Document.InitProjectDocument();
            ElementClassFilter elementFilter = new ElementClassFilter(typeof(Autodesk.Revit.DB.Level));

            // LEVEL_IS_STRUCTURAL stores a yes/no flag as an integer, and 1 means yes.
            IEnumerable<Element> levels = new FilteredElementCollector(_document).WherePasses(elementFilter).Where(x => x.get_Parameter(BuiltInParameter.LEVEL_IS_STRUCTURAL).AsInteger() == 1).Select(x => Convert.ToDynamoType(x));

            return levels.ToList();
        }

        [NodeCategory("Query")]
        public static List<Element> BuildingStory()
        {
            Document _document = Common.Document.InitProjectDocument();
            ElementClassFilter elementFilter = new ElementClassFilter(typeof(Autodesk.Revit.DB.Level));

            IEnumerable<Element> levels = new FilteredElementCollector(_document).WherePasses(elementFilter).Where(x => x.get_Parameter(BuiltInParameter.LEVEL_IS_BUILDING_STORY).AsInteger() == 1).Select(x => Convert.ToDynamoType(x));

            return levels.ToList();
        }

        [NodeCategory("Query")]
        public static Element ByName(string name)
        {
            Document _document = Common.Document.InitProjectDocument();
            ElementClassFilter elementFilter = new ElementClassFilter(typeof(Autodesk.Revit.DB.Level));

            // Names are compared with exact, case-sensitive string equality.
            IEnumerable<Autodesk.Revit.DB.Element> levels = new FilteredElementCollector(_document).WherePasses(elementFilter).Where(x => x.Name == name);

            // Throws when no level has the name instead of returning null. If several levels share
            // the name, the first one collected is returned.
            if (!levels.Any()) { throw new Exception(Notifications.OrchidBase.ElementNotFound); }
            return Convert.ToDynamoType(levels.FirstOrDefault());
        }

        [NodeCategory("Query")]
        public static bool IsStructural(Element level)
        {
            Autodesk.Revit.DB.Level _level = level.InternalElement as Autodesk.Revit.DB.Level;
            return _level.get_Parameter(BuiltInParameter.LEVEL_IS_STRUCTURAL).AsInteger() == 1;
        }

        [NodeCategory("Query")]
        public static object IsBuildingStory(Element level)
        {
            Autodesk.Revit.DB.Level _level = level.InternalElement as Autodesk.Revit.DB.Level;
            return _level.get_Parameter(BuiltInParameter.LEVEL_IS_BUILDING_STORY).AsInteger() == 1;
        }

        [NodeCategory("Query")]
        public static Element AssociatedFloorPlan(Element level)
        {
            Autodesk.Revit.DB.Level _level = level.InternalElement as Autodesk.Revit.DB.Level;
            ElementId viewId = _level.FindAssociatedPlanViewId();

            // FindAssociatedPlanViewId returns InvalidElementId when the level has no associated
            // plan, and that case is mapped to null.
            if (viewId == ElementId.InvalidElementId)
            {
                return null;
            }
            return Convert.ToDynamoType(viewId);
        }

        [NodeCategory("Query")]
        public static List<Element> AssociatedPlans(Element level)
        {
            Document _document = Common.Document.InitProjectDocument();
            Autodesk.Revit.DB.Level _level = level.InternalElement as Autodesk.Revit.DB.Level;

            ElementClassFilter viewPlanFilter = new ElementClassFilter(typeof(ViewPlan));
            FilteredElementCollector collector = new FilteredElementCollector(_document);

            // Keeps non-template plan views generated from this level and sorts them by
            // _viewPlanOrder. It then groups them by ViewType and keeps the first view of each
            // group. GroupBy keeps the order in which keys first appear, so the output follows the
            // sort. For example, two floor plans and one ceiling plan give [first floor plan,
            // ceiling plan]. Because OrderBy is stable, "first" means first in collector order.
            IEnumerable<View> viewPlans = collector.WherePasses(viewPlanFilter).OfType<View>().Where(x => !x.IsTemplate && x.GenLevel.Id == _level.Id).
                                                                                               OrderBy(x => _viewPlanOrder.IndexOf(x.ViewType)).
                                                                                               GroupBy(x => x.ViewType).
                                                                                               Select(x => x.FirstOrDefault());
            return viewPlans.Select(x => Convert.ToDynamoType((Autodesk.Revit.DB.Element)x)).ToList();
        }

        [NodeCategory("Query")]
        public static List<Element> AllAssociatedPlans(Element level)
        {
            Document _document = Common.Document.InitProjectDocument();
            Autodesk.Revit.DB.Level _level = level.InternalElement as Autodesk.Revit.DB.Level;

            ElementClassFilter viewPlanFilter = new ElementClassFilter(typeof(ViewPlan));
            FilteredElementCollector collector = new FilteredElementCollector(_document);

            // Uses the same filter and ordering as AssociatedPlans but keeps every view rather
            // than one per type.
            IOrderedEnumerable<View> viewPlans = collector.WherePasses(viewPlanFilter).OfType<View>().Where(x => !x.IsTemplate && x.GenLevel.Id == _level.Id).
                                                                                                    OrderBy(x => _viewPlanOrder.IndexOf(x.ViewType));
            return viewPlans.Select(x => Convert.ToDynamoType((Autodesk.Revit.DB.Element)x)).ToList();
        }

        [NodeCategory("Query")]
        public static double GetElevation(Element level, bool origin = false)
        {
            Autodesk.Revit.DB.Level _level = level.InternalElement as Autodesk.Revit.DB.Level;

            // When origin is true, ProjectElevation (measured from the project origin) is used
            // instead of Elevation (measured from the level type's elevation base).
            if (origin)
            {
                return _level.ProjectElevation * Specimens.FromInternalUnits("Length", ConvertBy.SpecType);
            }
            else
            {
                return _level.Elevation * Specimens.FromInternalUnits("Length", ConvertBy.SpecType);
            }
        }

        public static Element SetElevation(Element level, double value)
        {
            string _invokedMethodName = string.Format("{0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            Document _document = Common.Document.InitProjectDocument();
            // The transaction is ensured before the element is unwrapped and is closed only after
            // the new elevation is assigned.
            Services.TransactionEnsure(_document, _invokedMethodName);

            Autodesk.Revit.DB.Level _level = level.InternalElement as Autodesk.Revit.DB.Level;
            // The input is in the same length units that GetElevation returns, and it is converted
            // back to internal units by multiplication.
            _level.Elevation = value * Specimens.ToInternalUnits("Length", ConvertBy.SpecType);

            Services.TransactionClose();

            return level;
        }

        [NodeCategory("Query")]
        public static double GetComputationHeight(Element level)
        {
            Document _document = Common.Document.InitProjectDocument();
            Autodesk.Revit.DB.Level _level = level.InternalElement as Autodesk.Revit.DB.Level;
            // The room computation height is a length parameter, stored as a double in internal
            // units.
            Parameter _parameter = _level.get_Parameter(BuiltInParameter.LEVEL_ROOM_COMPUTATION_HEIGHT);

            return _parameter.AsDouble() * Specimens.FromInternalUnits("Length", ConvertBy.SpecType);
        }

        public static Element SetComputationHeight(Element level, double value)
        {
            string _invokedMethodName = string.Format("{0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            Document _document = Common.Document.InitProjectDocument();
            Services.TransactionEnsure(_document, _invokedMethodName);

            Autodesk.Revit.DB.Level _level = level.InternalElement as Autodesk.Revit.DB.Level;
            Parameter _parameter = _level.get_Parameter(BuiltInParameter.LEVEL_ROOM_COMPUTATION_HEIGHT);

            // The value is converted to internal units before it is set, which mirrors
            // GetComputationHeight.
            _parameter.Set(value * Specimens.ToInternalUnits("Length", ConvertBy.SpecType));

            Services.TransactionClose();

            return level;
        }
    }
}
