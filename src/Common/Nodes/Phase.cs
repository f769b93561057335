namespace Orchid.RevitProject.Common
{
    #region Namespaces

    using Revit.Elements;
    using Autodesk.Revit.DB;
    using System.Linq;
    using Orchid.Internals;
    using Element = Revit.Elements.Element;

    #endregion

    /// <summary>
    /// Provides methods to collect all phases
    /// in a project and to create a <see cref="Revit.Elements.Element">Element</see> of type "Phase".
    /// </summary>
    public class Phase
    {
        private Phase()
        {
        }

        #region Query

        #region ByName

        /// <summary>
        /// Gets an Element of type "Phase" from a phase name
        /// </summary>
        /// <param name="name">name of a phase. Click on the small blue arrow to the right to display the available types</param>
        /// <returns name="Element">new element of type "Phase"</returns>
        public static Element ByName(string name)
        {
            var document = Orchid.RevitProject.Common.Document.InitProjectDocument();
            var phaseElement = document.Phases
                .OfType<Autodesk.Revit.DB.Phase>()
                .Where(x => x.Name == name)
                .FirstOrDefault();

            return phaseElement.ToDynamoType();
        }

        #endregion

        #endregion
    }
}
