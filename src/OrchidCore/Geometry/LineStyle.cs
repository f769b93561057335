/*
 * Reads line styles, which are the subcategories of the built-in Lines category, from a Revit
 * document and deletes the ones no curve element draws with. Collector is shared with
 * LinePattern.Purge, which reads the projection line pattern of each style.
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
    public class LineStyle
    {
        private LineStyle()
        {
        }

        #region Internal Methods
        /// <summary>
        /// Returns each subcategory of OST_Lines as a Revit Category; these subcategories are the
        /// document's line styles.
        /// </summary>
        internal static IEnumerable<Category> Collector(Autodesk.Revit.DB.Document document)
        {
            var lStyle = document.Settings.Categories.get_Item(
                BuiltInCategory.OST_Lines);
            return lStyle.SubCategories.OfType<Category>();
        }
        #endregion

        #region Public Methods

        [NodeCategory("Query")]
        public static List<Revit.Elements.Category> InDocument(
            [DefaultArgument("null")] Document document
        )
        {
            var _document = RevitProject.Common.Document.InitGenericDocument(document);
            var l = Collector(_document)
                .OrderBy(x => x.Name);

            IEnumerable<Revit.Elements.Category> lsCollector;
            // The active document uses the single-argument conversion; any other document is also
            // passed to the conversion.
            if (RevitProject.Common.Document.IsActive(_document))
            {
                lsCollector = l.Select(Internals.Convert.ToDynamoType);
            }
            else
            {
                lsCollector = l.Select(x => Internals.Convert.ToDynamoType(x, _document));
            }

            return lsCollector.ToList();

        }

        [NodeCategory("Query")]
        public static Revit.Elements.Category ByName(string name)
        {
            // Always searches the document InitGenericDocument returns for a null argument and
            // takes the first exact, case-sensitive name match. When nothing matches, null is
            // handed to ToDynamoType.
            var _document = RevitProject.Common.Document.InitGenericDocument(null);
            var result = Collector(_document).Where(x => x.Name == name).FirstOrDefault();
            return Internals.Convert.ToDynamoType(result);
        }

        public static string Purge(
            [DefaultArgument("null")] Document document
        )
        {
            var methodName =
                $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";
            var _document = RevitProject.Common.Document.InitGenericDocument(document);


            var rule = new ElementClassFilter(typeof(CurveElement));

            // Maps the line style of every curve element to its graphics style category id;
            // Distinct leaves one id per line style in use.
            var overrides = new FilteredElementCollector(_document)
                .WherePasses(rule)
                .OfType<CurveElement>()
                .Select(x => x.LineStyle as GraphicsStyle)
                .Select(x => x.GraphicsStyleCategory.Id)
                .Distinct();

            var deleteList = Collector(_document)
                .Select(x => x.Id)
                .Except(overrides)
                .Where(x => x.IntegerValue > 0);

            var deleteNum = deleteList.Count();

            // Deletion runs between TransactionEnsure and TransactionClose; a failing Delete
            // rethrows before the close call.
            Internals.Services.TransactionEnsure(_document, methodName);
            try
            {
                _document.Delete(deleteList.ToList());
            }
            catch(Exception)
            {
                throw;
            }
            Internals.Services.TransactionClose();

            var result = $"{deleteNum} line style(s) is deleted!";

            return result;
        }

        #endregion
    }
}
