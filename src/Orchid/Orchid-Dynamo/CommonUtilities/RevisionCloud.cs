/*
 * Lists the revision clouds of the current project document as Dynamo elements, and deletes them
 * one at a time or all together. Each deletion records whether the parent revision is issued and
 * clears that flag. It then deletes inside a transaction opened by Services.TransactionEnsure and
 * restores the saved flag before Services.TransactionClose. Failures are caught, the transaction
 * is still closed, and the outcome comes back as a message string rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Dynamo.Graph.Nodes;
using Orchid.Internals;

using Document = Orchid.RevitProject.Common.Document;

namespace Orchid.RevitProject.Common
{
    public class RevisionCloud
    {
        /// <summary>
        /// The private constructor means only the static node methods are used.
        /// </summary>
        private RevisionCloud() { }

        /// <summary>
        /// Get RevisionCloud in the document.
        /// </summary>
        /// <returns name="List RevisionCloud">Revit.Elements.RevisionCloud List.</returns>
        [NodeCategory("Query")]
        public static List<Revit.Elements.RevisionCloud> InDocument()
        {
            var doc = Document.InitProjectDocument();
            var filter = new Autodesk.Revit.DB.ElementClassFilter(typeof(Autodesk.Revit.DB.RevisionCloud));

            // Only placed instances pass, not types; each is wrapped for Dynamo, and a wrapper
            // that is not a RevisionCloud becomes null in the list.
            var elements = new Autodesk.Revit.DB.FilteredElementCollector(doc)
                .WherePasses(filter)
                .WhereElementIsNotElementType()
                .Select(x => Orchid.Internals.Convert.ToDynamoType(x) as Revit.Elements.RevisionCloud)
                .ToList();

            return elements;
        }

        /// <summary>
        /// RevisionCloud deletion.
        /// </summary>
        /// <param name="revisionCloud">RevisionCloud to be deleted.</param>
        /// <returns name="(string)">Detail about RevisionCloud deletion.</returns>
        public static string Delete(
            Revit.Elements.RevisionCloud revisionCloud)
        {
            // The transaction name is the class and method name, here RevisionCloud.Delete.
            var txName = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";
            var doc = Document.InitProjectDocument();
            var revit_revisionCloud = revisionCloud.InternalElement as Autodesk.Revit.DB.RevisionCloud;
            var parentRevision = doc.GetElement(revit_revisionCloud.RevisionId) as Autodesk.Revit.DB.Revision;
            // Saved so the revision's issued state can be put back after the delete.
            var parentIssuance = parentRevision.Issued;
            Services.TransactionEnsure(doc, txName);
            try
            {
                // Cleared before deleting, because Revit does not allow the clouds of an issued
                // revision to be changed.
                parentRevision.Issued = false;

                doc.Delete(revisionCloud.InternalElement.Id);

                parentRevision.Issued = parentIssuance;

                Services.TransactionClose();
                return "RevisionCloud successfully deleted";
            }
            catch (Exception)
            {
                Services.TransactionClose();
                return "RevisionCloud deletion failed";
            }
        }

        /// <summary>
        /// RevisionCloud deletion.
        /// </summary>
        /// <returns name="(string)">Detail about RevisionCloud deletion.</returns>
        public static string DeleteAll()
        {
            var txName = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";
            var doc = Document.InitProjectDocument();
            var revisionClouds = InDocument();
            var revit_revisionClouds = revisionClouds.Select(x => x.InternalElement as Autodesk.Revit.DB.RevisionCloud);

            var revit_revisionCloudsIds = revit_revisionClouds.Select(x => x.Id).ToList();
            // Distinct keeps one entry per revision when several clouds share it, which the
            // ToDictionary below needs to avoid duplicate keys.
            var parentRevisions = revit_revisionClouds.Select(x => doc.GetElement(x.RevisionId) as Autodesk.Revit.DB.Revision).Distinct().ToList();
            var parentIssuances = parentRevisions.Select(x => x.Issued).ToList();

            var parentIssuance = parentRevisions.Zip(parentIssuances, (k, v) => new { k, v }).ToDictionary(x => x.k, x => x.v).ToList();

            Services.TransactionEnsure(doc, txName);
            try
            {
                parentRevisions.ForEach(x => x.Issued = false);

                // All clouds are removed in one Delete call inside the same transaction.
                doc.Delete(revit_revisionCloudsIds);

                // Restores each revision's own saved flag, so revisions that were not issued stay
                // that way.
                parentIssuance.ForEach(x => x.Key.Issued = x.Value);

                Services.TransactionClose();
                return "RevisionCloud successfully deleted";
            }
            catch (Exception)
            {
                Services.TransactionClose();
                return "RevisionCloud deletion failed";
            }
        }
    }
}
