/*
 * Finds a schedulable field by exact name in an untyped collection, exposed as a Dynamo query
 * node.
 */
#region Namespaces

using System.Collections;
using System.Linq;

using NodeCategory = Dynamo.Graph.Nodes.NodeCategoryAttribute;

#endregion

namespace Orchid.RevitProject.Schedules
{
    #region SchedulableField

    public class SchedulableField
    {
        #region Constructor

        /// <summary>
        /// Private, so the class is never instantiated and only its static method is used.
        /// </summary>
        private SchedulableField() { }

        #endregion

        #region Deconstructors

        [NodeCategory("Query")]
        public static Revit.Schedules.SchedulableField ByName(IEnumerable schedulableField, string name)
        {
            // OfType drops non-field items, including nulls; the name match is case-sensitive,
            // duplicates yield the first, and no match returns null.
            return schedulableField.OfType<Revit.Schedules.SchedulableField>().FirstOrDefault(x => x.Name == name);
        }

        #endregion
    }

    #endregion
}
