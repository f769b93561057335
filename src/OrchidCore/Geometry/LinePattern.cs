/*
 * Lists line pattern elements in a Revit document and deletes the ones nothing refers to. Purge
 * gathers the pattern ids used by line styles and by category and element graphic overrides. It
 * subtracts those ids from all line patterns and deletes the rest inside a transaction opened and
 * closed through Internals.Services.
 */
using Autodesk.DesignScript.Runtime;
using Autodesk.Revit.DB;
using Dynamo.Graph.Nodes;
using ProtoCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Document = Revit.Application.Document;
// ReSharper disable ExplicitCallerInfoArgument

#pragma warning disable 1591

namespace Orchid.Geometry
{
    public class LinePattern
    {
        private LinePattern()
        {
        }

        #region Internal Methods

        /// <summary>
        /// Returns non-type LinePatternElement instances; the class filter narrows the collector
        /// before the OfType cast.
        /// </summary>
        private static IEnumerable<LinePatternElement> Collector(Autodesk.Revit.DB.Document document)
        {
            ElementClassFilter rule = new ElementClassFilter(typeof(LinePatternElement));

            return new FilteredElementCollector(document)
                .WherePasses(rule)
                .WhereElementIsNotElementType()
                .OfType<LinePatternElement>();
        }

        #endregion

        #region Public Methods

        [NodeCategory("Query")]
        public static List<Revit.Elements.Element> InDocument(
            [DefaultArgument("null")] Document document
        )
        {
            var _document = RevitProject.Common.Document.InitGenericDocument(document);

            // Sorts results by pattern name before converting them to Dynamo elements.
            return Collector(_document)
                .OrderBy(x => x.Name)
                .Select(x => Internals.Convert.ToDynamoType(x))
                .ToList();
        }

        public static string Purge(
            [DefaultArgument("null")] Document document
        )
        {
            // Uses the type and method name, for example LinePattern.Purge, as the transaction
            // name.
            var methodName = string.Format("{0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            var _document = RevitProject.Common.Document.InitGenericDocument(document);

            var lineStyleOptions = LineStyle
                .Collector(_document)
                .Select(x => x.GetLinePatternId(GraphicsStyleType.Projection));

            var overridePt_solidF = RevitProject.Categories.Category.GetOverrides(_document);

            var overridePt = overridePt_solidF
                .Select(x => x.ProjectionLinePatternId)
                .Distinct();

            var overridePc = overridePt_solidF
                .Select(x => x.CutLinePatternId)
                .Distinct();

            var overrideEt_solidE = RevitProject.Elements.ElementServices.GetOverrides(_document);

            var overrideEt = overrideEt_solidE
                .Select(x => x.ProjectionLinePatternId)
                .Distinct();

            var overrideEc = overrideEt_solidE
                .Select(x => x.CutLinePatternId)
                .Distinct();

            // Union also removes duplicates, so an id used by both a line style and an override
            // counts once.
            var overrideIds = lineStyleOptions
                .Union(overridePt)
                .Union(overridePc)
                .Union(overrideEt)
                .Union(overrideEc);


            // Skips ids that are not positive, because Revit gives built-in elements negative ids;
            // those patterns are never deleted, even when unused.
            var deleteList = Collector(_document)
                .Select(x => x.Id)
                .Except(overrideIds)
                .Where(x => x.IntegerValue > 0);

            // deleteList is a deferred query, so Count and the later ToList each run the collector
            // and the set difference again.
            var deleteNum = deleteList.Count();

            Internals.Services.TransactionEnsure(_document, methodName);
            // An exception from Delete is rethrown as is, and TransactionClose is not reached.
            try
            {
                _document.Delete(deleteList.ToList());
            }
            catch(Exception)
            {
                throw;
            }
            Internals.Services.TransactionClose();

            var result = string.Format("{0} line pattern(s) is deleted!", deleteNum);

            return result;
        }
        #endregion
    }
}
