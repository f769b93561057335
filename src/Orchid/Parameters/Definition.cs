/*
 * Wraps a Revit parameter definition together with a flag telling whether it comes from a shared
 * parameter, and builds such wrappers from a parameter name, a parameter element, a Dynamo
 * parameter or the shared parameter file. ToOrchidType and ToRevitType convert between the wrapper
 * and the raw Revit object, and GetCategory uses the wrapped definition to read back the
 * categories its project binding covers. Name lookups and binding reads run against the project
 * document obtained through InitProjectDocument.
 */
using System;
using System.Linq;

using Autodesk.DesignScript.Runtime;
using Autodesk.Revit.DB;
using Dynamo.Graph.Nodes;
using Orchid.Internals;
using Orchid.RevitProject.Common;

namespace Orchid.RevitProject.Parameters
{
    public class Definition
    {
        [IsVisibleInDynamoLibrary(false)]
        public Autodesk.Revit.DB.Definition WrappedType { get; private set; }
        /// <summary>
        /// True for definitions from shared parameters; ToString labels those ExternalDefinition
        /// and all others InternalDefinition.
        /// </summary>
        internal bool IsExternalDefinition { get; private set; }

        internal Definition(bool isExternalDefinition, Autodesk.Revit.DB.Definition wrappedType)
        {
            IsExternalDefinition = isExternalDefinition;
            WrappedType = wrappedType;
        }

        public override string ToString()
        {
            var type = "InternalDefinition";
            if (IsExternalDefinition) type = "ExternalDefinition";
            var name = WrappedType.Name;
            return $"{type} : {name}";
        }

        /// <summary>
        /// Defaults to external, so callers wrapping a project-internal definition must pass false.
        /// </summary>
        public static Definition ToOrchidType(Autodesk.Revit.DB.Definition definition, bool isExternalDefinition = true)
        {
            return new Definition(isExternalDefinition, definition);
        }

        public static Autodesk.Revit.DB.Definition ToRevitType(Definition definition)
        {
            return definition.WrappedType;
        }

        [NodeCategory("Query")]
        public static Definition ByName(string name)
        {
            var doc = Common.Document.InitProjectDocument();

            try
            {
                var parameterElementFilter = new ElementClassFilter(typeof(ParameterElement));
                var parameter = (from ParameterElement x in new FilteredElementCollector(doc).WherePasses(parameterElementFilter) where x.Name == name select x).FirstOrDefault();
                // When no element has the name, FirstOrDefault gives null and this GetType call
                // throws, which the catch below turns into the parameter-not-found message.
                var isExternalDefinition = parameter.GetType() == typeof(SharedParameterElement);
                return new Definition(isExternalDefinition, parameter.GetDefinition());
            }
            catch (NullReferenceException)
            {
                throw new Exception(Notifications.DynamoBase.ParameterNotFound);
            }
        }

        [NodeCategory("Query")]
        public static Definition ByParameter(Revit.Elements.Element parameter)
        {
            var revitParameterElement = parameter.InternalElement as ParameterElement;
            // A SharedParameterElement marks the definition external; any other ParameterElement
            // is treated as internal.
            var isExternalDefinition = revitParameterElement.GetType() == typeof(SharedParameterElement);
            var revitType = (InternalDefinition)revitParameterElement.GetDefinition();
            return new Definition(isExternalDefinition, revitType);
        }

        [NodeCategory("Query")]
        public static Definition ByParameter(Revit.Elements.Parameter parameter)
        {
            var revitType = parameter.ToRevitType();
            var revitDefinition = revitType.Definition;
            var isExternalDefinition = revitType.IsShared;
            return new Definition(isExternalDefinition, revitDefinition);
        }

        [NodeCategory("Query")]
        public static object GetCategory(Definition definition, bool condense = true)
        {
            var doc = Common.Document.InitProjectDocument();

            var revitDefinition = definition.WrappedType;
            // The binding map is keyed by the Revit definition; a null result is reported as
            // parameter not found.
            var binding = doc.ParameterBindings[revitDefinition];
            if (binding == null)
                throw new Exception(Notifications.DynamoBase.ParameterNotFound);
            CategorySet categorySet;

            // Any binding that is not a TypeBinding is cast as an InstanceBinding to read its
            // categories.
            if (binding.GetType() == typeof(TypeBinding))
                categorySet = (binding as TypeBinding).Categories;
            else
                categorySet = (binding as InstanceBinding).Categories;

            var categoryList = categorySet.OfType<Autodesk.Revit.DB.Category>().Select(x => Orchid.Internals.Convert.ToDynamoType(x));

            return condense ? Services.SingleOrSeveral(categoryList) : categoryList.ToList();
        }

        [NodeCategory("Query")]
        public static Definition GetExternal(string name)
        {
            var doc = Common.Document.InitProjectDocument();

            var definitionFile = doc.Application.OpenSharedParameterFile();
            // Searches every definition group of the shared parameter file and keeps the first
            // definition with a matching name, so the result is null when nothing matches.
            var parameter = (from definition in
                    (from definitionGroup in definitionFile.Groups select definitionGroup.Definitions).SelectMany(x => from y in x where y.Name == name select y)
                select new Definition(true, definition)).FirstOrDefault();
            return parameter;
        }
    }
}
