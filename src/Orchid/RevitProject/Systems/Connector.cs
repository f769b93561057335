using Autodesk.DesignScript.Runtime;

namespace Orchid.RevitProject.Systems
{
    public class Connector
    {
        #region Properties

        /// <summary>
        /// The Revit internal connector.
        /// </summary>
        [IsVisibleInDynamoLibrary(false)]
        public Autodesk.Revit.DB.Connector WrappedType { get; private set; }

        #endregion Properties

        #region InitConstructor

        internal Connector(Autodesk.Revit.DB.Connector wrappedType)
        {
            WrappedType = wrappedType;
        }

        #endregion InitConstructor

        /// <summary>
        /// The connector manager of a family instance, held by its MEP model.
        /// </summary>
        internal static Autodesk.Revit.DB.ConnectorManager GetConnectorManager(Autodesk.Revit.DB.FamilyInstance familyInstance)
        {
            return familyInstance.MEPModel?.ConnectorManager;
        }

        /// <summary>
        /// The connector manager of an MEP curve (duct, pipe, cable tray, conduit).
        /// </summary>
        internal static Autodesk.Revit.DB.ConnectorManager GetConnectorManager(Autodesk.Revit.DB.MEPCurve mepCurve)
        {
            return mepCurve.ConnectorManager;
        }
    }
}
