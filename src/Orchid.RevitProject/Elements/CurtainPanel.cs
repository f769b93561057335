using System.Collections.Generic;
using System.Linq;
using Autodesk.DesignScript.Runtime;
using Autodesk.Revit.DB;
using Dynamo.Graph.Nodes;
using Orchid.Internals;
using Orchid.RevitProject.Common;
using Revit.Elements;

namespace Orchid.RevitProject.Elements
{
    public class CurtainPanel
    {
        private CurtainPanel()
        {
        }

        internal static IEnumerable<object> GetPanels
        {
            get
            {
                var document = Common.Document.InitProjectDocument();
                var filter = new ElementClassFilter(typeof(Autodesk.Revit.DB.Wall));

                var elements = new FilteredElementCollector(document).WherePasses(filter)
                    .OfType<Autodesk.Revit.DB.Wall>().Where(x => x.WallType.Kind == WallKind.Curtain)
                    .Select(x => x.CurtainGrid.GetPanelIds())
                    .SelectMany(ids => ids.Select(x => document.GetElement(x)));

                return elements;
            }
        }

        /// <summary>
        /// Get All Elements in Document.
        /// </summary>
        /// <param name="condense">A List is returned if 'condense' is True for more than one outcome. Otherwise 'SINGLE' is return.</param>
        [NodeCategory("Query")]
        public static object InDocument(bool condense = true)
        {
            var values = GetPanels.OfType<Autodesk.Revit.DB.Element>().Select(x => x.ToDynamoType());

            return condense ? values.SingleOrSeveral() : values.ToList();
        }

        /// <summary>
        /// Get All Family Instance in document.
        /// </summary>
        /// <param name="condense">A List is returned if 'condense' is True for more than one outcome. Otherwise 'SINGLE' is return.</param>
        [NodeCategory("Query")]
        [MultiReturn("d0", "d1")]
        public static Dictionary<string, object> FamilyInstances(bool condense = true)
        {
            var collector = GetPanels.OfType<Autodesk.Revit.DB.Element>().Where(x => x.GetType() == typeof(Autodesk.Revit.DB.FamilyInstance))
                .Select(x => x.ToDynamoType())
                .GroupBy(x => x.GetCategory)
                .Select(x => new {x.Key, x});

            var data = collector.Select(x => x.x);
            var category = collector.Select(x => x.Key).Distinct();

            return new Dictionary<string, object>
            {
                { "d0", condense ? data.SingleOrSeveral() : data.ToList() },
                { "d1", condense ? category.SingleOrSeveral() : category.ToList() }
            };
        }

        /// <summary>
        /// Get Doors in Document.
        /// </summary>
        /// <param name="condense">A List is returned if 'condense' is True for more than one outcome. Otherwise 'SINGLE' is return.</param>
        [NodeCategory("Query")]
        public static object Doors(bool condense = true)
        {
            var elements = GetPanels.OfType<Autodesk.Revit.DB.Element>().Where(x => x.GetType() == typeof(Autodesk.Revit.DB.FamilyInstance))
                .Where(x => x.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors)
                .Select(x => x.ToDynamoType());

            return condense ? elements.SingleOrSeveral() : elements.ToList();
        }

        /// <summary>
        /// Get Window in Document.
        /// </summary>
        /// <param name="condense">A List is returned if 'condense' is True for more than one outcome. Otherwise 'SINGLE' is return.</param>
        [NodeCategory("Query")]
        public static object Windows(bool condense = true)
        {
            var elements = GetPanels.OfType<Autodesk.Revit.DB.Element>().Where(x => x.GetType() == typeof(Autodesk.Revit.DB.FamilyInstance))
                .Where(x => x.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows)
                .Select(x => x.ToDynamoType());

            return condense ? elements.SingleOrSeveral() : elements.ToList();
        }

        /// <summary>
        /// Get Walls in Document.
        /// </summary>
        /// <param name="condense">A List is returned if 'condense' is True for more than one outcome. Otherwise 'SINGLE' is return.</param>
        [NodeCategory("Query")]
        public static object Walls(bool condense = true)
        {
            var document = Common.Document.InitProjectDocument();
            var filter = new ElementClassFilter(typeof(Autodesk.Revit.DB.Wall));

            var walls = new FilteredElementCollector(document).WherePasses(filter).OfType<Autodesk.Revit.DB.Wall>();
            var curtainIds = walls.Where(x => x.WallType.Kind == WallKind.Curtain).Select(x => x.Id).ToList();

            var values = walls.Where(x => x.WallType.Kind == WallKind.Basic)
                .Where(x => curtainIds.Contains(x.StackedWallOwnerId))
                .Select(x => x.ToDynamoType());

            return condense ? values.SingleOrSeveral() : values.ToList();
        }
    }
}
