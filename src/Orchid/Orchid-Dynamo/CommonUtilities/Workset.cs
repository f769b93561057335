using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.DesignScript.Runtime;
using Autodesk.Revit.DB;
using Dynamo.Graph.Nodes;
using Orchid.Internals;
using RevitServices.Persistence;

using Document = Orchid.RevitProject.Common.Document;
using Workset = Orchid.RevitProject.Common.Workset;

namespace Orchid.RevitProject.Common
{
    public class Workset
    {
        #region Properties

        /// <summary>
        /// The Revit internal workset.
        /// </summary>
        [IsVisibleInDynamoLibrary(false)]
        public Autodesk.Revit.DB.Workset WrappedType { get; private set; }

        /// <summary>
        /// The name of this workset.
        /// </summary>
        public string Name => WrappedType.Name;

        /// <summary>
        /// The ID number of this workset.
        /// </summary>
        public int Id => WrappedType.Id.IntegerValue;

        /// <summary>
        /// The unique ID of this workset.
        /// </summary>
        public string UniqueId => WrappedType.UniqueId.ToString();

        #endregion Properties

        #region InitConstructor

        internal Workset(Autodesk.Revit.DB.Workset wrappedType)
        {
            WrappedType = wrappedType;
        }

        #endregion InitConstructor

        /// <summary>
        /// Get the string representation of the Workset.
        /// </summary>
        /// <returns name="string">A string description of the Workset.</returns>
        public override string ToString()
        {
            return $"Workset : {Name} [ {Id} ]";
        }

        /// <summary>
        /// Wrap a Revit Workset.
        /// </summary>
        /// <param name="workset"></param>
        /// <returns name="Workset">Orchid Workset.</returns>
        [Obsolete("\"Workset.ToOrchidType\" is deprecated, please use \"Object.ToOrchidType\" instead.")]
        public static Workset ToOrchidType(Autodesk.Revit.DB.Workset workset)
        {
            return new Workset(workset);
        }

        /// <summary>
        /// Get the internal Revit Workset
        /// </summary>
        /// <returns name="Workset">Revit Workset.</returns>
        [Obsolete("\"Workset.ToRevitType\" is deprecated, please use \"Object.ToRevitType\" instead.")]
        public static Autodesk.Revit.DB.Workset ToRevitType(Workset workset)
        {
            return workset.WrappedType;
        }

        /// <summary>
        /// Create a new user-defined workset.
        /// </summary>
        /// <param name="name">Name of new workset.</param>
        /// <returns name="(Workset)">New workset.</returns>
        [NodeCategory("Create")]
        public static Workset Create(string name)
        {
            var txName = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";
            var doc = Document.InitProjectDocument();
            Services.TransactionEnsure(doc, txName);
            var workSet = Autodesk.Revit.DB.Workset.Create(doc, name);
            Services.TransactionClose();
            return new Workset(workSet);
        }

        /// <summary>
        /// Try to check out input workset.
        /// </summary>
        /// <param name="workset">Workset to check out.</param>
        /// <returns name="Workset List">Workset List.</returns>
        public static List<Workset> SetOwner(List<Workset> workset)
        {
            var doc = Document.InitProjectDocument();
            var revit_workset = workset.Select(x => x.WrappedType.Id).ToList();
            Services.KillTransactionManager();
            WorksharingUtils.CheckoutWorksets(doc, revit_workset);
            return workset;
        }

        public static List<Workset> Relinquish(IList waitFor)
        {
            var wait = waitFor.Count;
            var doc = Document.InitProjectDocument();
            var transOptions = new TransactWithCentralOptions();
            var options = new RelinquishOptions(true)
            {
                CheckedOutElements = false
            };
            var result = WorksharingUtils.RelinquishOwnership(doc, options, transOptions);
            return result.GetRelinquishedWorksets()
                .Select(x => new Workset(doc.GetWorksetTable().GetWorkset(x))).ToList();
        }

        /// <summary>
        /// Get Workset in the document.
        /// </summary>
        /// <returns name="List Workset">Orchid.Workset List.</returns>
        [NodeCategory("Query")]
        public static List<Workset> InDocument()
        {
            var doc = Document.InitProjectDocument();
            var user_ws = new FilteredWorksetCollector(doc)
                .OrderBy(x => x.Kind)
                .Select(x => new Workset(x))
                .ToList();
            return user_ws;
        }

        /// <summary>
        /// Get "User"-kind Worksets in the document.
        /// </summary>
        /// <returns name="List Workset">Orchid.Workset List.</returns>
        [NodeCategory("Query")]
        public static List<Workset> UserWorkset()
        {
            var doc = Document.InitProjectDocument();
            var user_ws = new FilteredWorksetCollector(doc)
                .OfKind(WorksetKind.UserWorkset)
                .Select(x => new Workset(x))
                .ToList();

            return user_ws;
        }

        /// <summary>
        /// Get active workset in the document.
        /// </summary>
        /// <returns name="Orchid.Workset">Active Orchid.Workset.</returns>
        [NodeCategory("Query")]
        public static Workset Active()
        {
            var doc = Document.InitProjectDocument();
            var workset_id = doc.GetWorksetTable().GetActiveWorksetId();
            var workset = doc.GetWorksetTable().GetWorkset(workset_id);
            return new Workset(workset);
        }

        /// <summary>
        /// Get "User"-kind workset in the document by it's name.
        /// </summary>
        /// <param name="name">Workset name.</param>
        /// <returns name="Orchid.Workset">Orchid.Workset.</returns>
        [NodeCategory("Query")]
        public static Workset ByName(string name)
        {
            var doc = Document.InitProjectDocument();
            var user_ws = new FilteredWorksetCollector(doc)
                .OfKind(WorksetKind.UserWorkset)
                .Select(x => new Workset(x))
                .FirstOrDefault(x => x.Name == name);

            return user_ws;
        }

        /// <summary>
        /// Get workset in the document by it's Revit ID.
        /// </summary>
        /// <param name="id">Workset ID.</param>
        /// <returns name="Orchid.Workset">Orchid.Workset.</returns>
        [NodeCategory("Query")]
        public static Workset ById(int id)
        {
            var doc = Document.InitProjectDocument();
            var revitWorksetId = new WorksetId(id);
            Autodesk.Revit.DB.Workset revitWorkset;

            // Check if the generated WorksetId is valid.
            if (revitWorksetId == WorksetId.InvalidWorksetId)
            {
                // If it's not valid, it doesn't exist, so it's null.
                revitWorkset = null;
            }
            else
            {
                // Otherwise, it's valid, and we try to get the retrieved workset.
                revitWorkset = doc.GetWorksetTable().GetWorkset(revitWorksetId);
            }

            return revitWorkset == null ? null : new Workset(revitWorkset);
        }
    }
}
