// Stand-in for DynamoRevit's RevitServices: the documents Dynamo works on and its transaction manager.
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace RevitServices.Persistence
{
    public partial class DocumentManager
    {
        public static DocumentManager Instance { get; } = new DocumentManager();

        public UIApplication CurrentUIApplication { get; set; }

        public UIDocument CurrentUIDocument => CurrentUIApplication?.ActiveUIDocument;

        public Document CurrentDBDocument => CurrentUIDocument?.Document;
    }

    /// <summary>Binds a node to the element it made on its last run, so that a re-run edits it. The host runs each node
    /// call once, so no call has an element from an earlier run.</summary>
    public static partial class ElementBinder
    {
        public static T GetElementFromTrace<T>(Document document) where T : Element => null;

        /// <summary>
        /// Records nothing, unlike DynamoRevit, which stores the element's id in the node's trace
        /// so a re-run finds it.
        /// </summary>
        public static void SetElementForTrace(Element element) { }
    }
}

namespace RevitServices.Transactions
{
    /// <summary>One transaction at a time, kept open across the nodes of a run and committed when it closes.
    /// The stand-in model changes at once, so committing only ends the transaction.</summary>
    public partial class TransactionManager
    {
        public static TransactionManager Instance { get; } = new TransactionManager();

        /// <summary>The document whose transaction is open, or null.</summary>
        public Document OpenDocument { get; private set; }

        /// <summary>True when the node that asked for the transaction is done with it.</summary>
        public bool TaskDone { get; private set; }

        public void EnsureInTransaction(Document document)
        {
            if (OpenDocument != null && OpenDocument != document) ForceCloseTransaction();
            OpenDocument = document;
            TaskDone = false;
        }

        public void TransactionTaskDone() => TaskDone = true;

        public void ForceCloseTransaction()
        {
            OpenDocument = null;
            TaskDone = true;
        }
    }
}
