using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.DesignScript.Runtime;
using RevitServices.Persistence;
using Orchid.Internals;
using Dynamo.Graph.Nodes;
using Autodesk.Revit.Attributes;

namespace Orchid.RevitFamily
{
    public class Definition
    {
        /// <summary>
        /// Wrapped revit definition
        /// </summary>
        [IsVisibleInDynamoLibrary(false)]
        public Autodesk.Revit.DB.Definition WrappedType { get; private set; }
        /// <summary>
        /// Whether the definition comes from a shared parameter
        /// </summary>
        internal bool IsExternalDefinition { get; private set; }
        /// <summary>
        /// constructor wrapper
        /// </summary>
        internal Definition(bool isExternalDefinition, Autodesk.Revit.DB.Definition wrappedType)
        {
            IsExternalDefinition = isExternalDefinition;
            WrappedType = wrappedType;
        }
        /// <summary>
        /// puts the stuff in a string
        /// </summary>
        public override string ToString()
        {
            var _type = "InternalDefinition";
            if(IsExternalDefinition) { _type = "ExternalDefinition"; }

            var _name = WrappedType.Name;

            // For example, a shared parameter named Width gives "ExternalDefinition : Width".
            return $"{_type} : {_name}";
        }
        /// <summary>
        /// Convert from revit type to custom type
        /// </summary>
        public static Definition ToOrchidType(Autodesk.Revit.DB.Definition definition, bool isExternalDefinition = false)
        {
            // Unless told otherwise, the result is treated as an internal definition.
            return new Definition(isExternalDefinition, definition);
        }
        /// <summary>
        /// Convert from custom type to revit type
        /// </summary>
        public static Autodesk.Revit.DB.Definition ToRevitType(Definition definition)
        {
            return definition.WrappedType;
        }
        /// <summary>
        /// Get in-document defintion by name
        /// </summary>
        [NodeCategory("Query")]
        public static Definition ByName(string name)
        {
            var doc = FamilyDocument.InitFamilyDocument();

            Autodesk.Revit.DB.FamilyParameter _param;
            bool _bool;
            Definition _output;
            try
            {
                // Names are compared with ==, so matching is exact and case-sensitive, and the
                // first match wins.
                _param = doc.FamilyManager.Parameters
                    .OfType<Autodesk.Revit.DB.FamilyParameter>()
                    .FirstOrDefault(x => x.Definition.Name == name);

                // When no parameter matches, FirstOrDefault gives null and this line throws
                // NullReferenceException, which is turned into the ParameterNotFound message
                // below.
                _bool = _param.IsShared;
                _output = new Definition(_bool, _param.Definition);
            }
            catch (NullReferenceException)
            {
                throw new Exception(Orchid.Notifications.DynamoBase.ParameterNotFound);
            }

            return _output;
        }

        /// <summary>
        /// Converts a revit parameter to a custom type
        /// </summary>
        [NodeCategory("Query")]
        public static Definition ByParameter(FamilyParameter parameter)
        {
            var _param = parameter.WrappedType;
            // Shared parameters are marked as external, so ToString labels them
            // "ExternalDefinition".
            var _bool = _param.IsShared;

            return (new Definition(_bool, _param.Definition));
        }
        /// <summary>
        /// Get a definition by name from the shared parameter file
        /// </summary>
        /// <param name="name">Name of the definition</param>
        [NodeCategory("Query")]
        public static Definition GetExternal(string name)
        {
            var doc = FamilyDocument.InitFamilyDocument();

            var file = doc.Application.OpenSharedParameterFile();

            // Groups are searched in file order, and the first definition with this name across
            // all groups is returned.
            var _def = file.Groups
                .Select(x => x.Definitions)
                .SelectMany(x => x.Where(y => y.Name == name))
                .Select(x => new Definition(true, x))
                .FirstOrDefault();

            // Unlike ByName, a missing name gives null here rather than an exception.
            return _def;
        }
    }
}
