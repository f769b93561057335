// Stand-in for Revit's Autodesk.Revit.Attributes: Orchid's family files only import the namespace, so it holds the transaction mode alone.
namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode
    {
        Manual = 1,
        ReadOnly = 2
    }
}
