/*
 * Collects the view family types of a project document and returns them to Dynamo, grouped by view
 * family, filtered to one family, or matched by name. Collector is the shared source and orders
 * the types by their family's enum name. The dictionary-returning methods fill two outputs from
 * one sequence: d0 holds the wrapped types grouped per family and d1 the families themselves, in
 * the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.DesignScript.Runtime;
using Autodesk.Revit.DB;
using Dynamo.Graph.Nodes;
using Orchid.Internals;
using Orchid.Notifications;
using Orchid.RevitProject.Common;
using DB = Autodesk.Revit.DB;
using Document = Orchid.RevitProject.Common.Document;
using Convert = Orchid.Internals.Convert;
using RevitServices.Persistence;
using RevitServices.Transactions;
using Revit.Elements;

namespace Orchid.RevitProject.Views
{
    public class ViewFamilyType
    {
        private ViewFamilyType() { }

        internal static IEnumerable<DB.ViewFamilyType> Collector(DB.Document document)
        {
            ElementClassFilter _filter = new ElementClassFilter(typeof(DB.ViewFamilyType));
            return new FilteredElementCollector(document).
                WherePasses(_filter).
                OfType<DB.ViewFamilyType>().
                OrderBy(x => x.ViewFamily.ToString());
        }

        [NodeCategory("Query")]
        [MultiReturn("d0", "d1")]
        public static Dictionary<string, object> InDocument()
        {
            return InDocument(null);
        }

        [NodeCategory("Query")]
        [MultiReturn("d0", "d1")]
        public static Dictionary<string, object> InDocument([DefaultArgument("null")]Revit.Application.Document document)
        {

            DB.Document _document = Document.InitProjectDocument(document);
            IEnumerable<DB.ViewFamilyType> _viewFamilyTypeSet = Collector(_document);
            // The sequence is deferred, so building d0 and then d1 runs the collector over the
            // document a second time.
            IEnumerable<IEnumerable<Revit.Elements.Element>> _viewFamilyTypes = _viewFamilyTypeSet.GroupBy(x => x.ViewFamily).
                Select(x => x.Select(y => Convert.ToDynamoType(y)));
            IEnumerable<DB.ViewFamily> _viewFamilies = _viewFamilyTypeSet.Select(x => x.ViewFamily).Distinct();
            Dictionary<string, object> _output = new Dictionary<string, object>
            {
                { "d0", _viewFamilyTypes.ToList() }, { "d1", _viewFamilies.ToList() }
            };
            return _output;
        }

        [NodeCategory("Query")]
        public static List<Revit.Elements.Element> ByType(object viewFamily)
        {
            DB.Document _document = Document.InitProjectDocument(null);
            // The object input is converted to a ViewFamily value through Services.ParseToEnum
            // before filtering.
            DB.ViewFamily _viewFamily = (DB.ViewFamily)Services.ParseToEnum(typeof(DB.ViewFamily), viewFamily);

            return Collector(_document).
                Where(x => x.ViewFamily == _viewFamily).
                Select(x => Convert.ToDynamoType(x)).
                ToList();
        }

        [NodeCategory("Query")]
        [MultiReturn("d0", "d1")]
        public static Dictionary<string, object> ByName(string name)
        {
            DB.Document _document = Document.InitProjectDocument(null);
            IEnumerable<DB.ViewFamilyType> _viewFamilyTypeSet;
            try
            {
                // Every type with the exact name is kept whatever its family, so the outputs can
                // hold several groups when families share a type name.
                _viewFamilyTypeSet = Collector(_document).Where(x => x.Name == name);
            }
            catch (Exception)
            {
                throw new Exception(DynamoBase.TypeNotFound);
            }

            IEnumerable<IEnumerable<Revit.Elements.Element>> _viewFamilyTypes = _viewFamilyTypeSet.GroupBy(x => x.ViewFamily).
                Select(x => x.Select(y => Convert.ToDynamoType(y)));
            IEnumerable<DB.ViewFamily> _viewFamilies = _viewFamilyTypeSet.Select(x => x.ViewFamily).Distinct();
            Dictionary<string, object> _output = new Dictionary<string, object>
            {
                { "d0", _viewFamilyTypes.ToList() }, { "d1", _viewFamilies.ToList() }
            };
            return _output;
        }

        [NodeCategory("Query")]
        public static Revit.Elements.Element ByName(string name, object viewFamily)
        {
            DB.Document _document = Document.InitProjectDocument(null);
            DB.ViewFamily _viewFamily = (DB.ViewFamily)Services.ParseToEnum(typeof(DB.ViewFamily), viewFamily);
            DB.ViewFamilyType _viewFamilyType;
            try
            {
                // Both the family and the name must match, and only the first such type is
                // converted.
                _viewFamilyType = Collector(_document).
                    Where(x => x.ViewFamily == _viewFamily).
                    Where(x => x.Name == name).FirstOrDefault();
            }
            catch (Exception)
            {
                throw new Exception(DynamoBase.TypeNotFound);
            }

            Revit.Elements.Element _viewFamilyTypes = Convert.ToDynamoType(_viewFamilyType);
            return _viewFamilyTypes;
        }
    }
}
