// Stand-in for Revit's sub-transactions: rolling back removes the elements added since the start (changes to existing elements stay).
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum TransactionStatus
    {
        Uninitialized = 0,
        Started = 1,
        RolledBack = 2,
        Committed = 3
    }

    public partial class SubTransaction
    {
        private readonly Document document;

        private HashSet<long> before;

        public SubTransaction(Document document) { this.document = document; }

        public TransactionStatus Start()
        {
            before = new HashSet<long>(document.Elements.Keys);
            return TransactionStatus.Started;
        }

        public TransactionStatus RollBack()
        {
            document.Elements.Keys.Where(x => !before.Contains(x)).ToList().ForEach(x => document.Elements.Remove(x));
            return TransactionStatus.RolledBack;
        }
    }
}
