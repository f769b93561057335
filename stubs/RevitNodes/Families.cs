// Stand-in for DynamoRevit's Document.Current, which family nodes take when no family document is given.
using RevitServices.Persistence;

namespace Revit.Application
{
    public partial class Document
    {
        /// <summary>The active document, wrapped.</summary>
        public static Document Current => new Document(DocumentManager.Instance.CurrentDBDocument);
    }
}
