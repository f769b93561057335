/*
 * Wraps the family parameters of a Revit family document for Dynamo nodes. The nodes look
 * parameters up by id or name, load new ones through FamilyServices, read and write values per
 * family type, and rename, delete, replace with a shared definition or associate them with element
 * parameters. Each public static node takes the given document, or Document.Current when none is
 * passed, and stores the Revit document in the static _document field before using it; every node
 * except the two Create overloads then passes it to FamilyServices.VerifyIsFamily. GetValue and
 * SetValue turn type and parameter names into Revit objects through SelectNames, SelectTypes and
 * SelectParameters. The nodes that change the document, together with HasAssociated, end by
 * calling TransactionManager.ForceCloseTransaction.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using RevitServices.Transactions;
using DSCore;
using Orchid.RevitProject.Common;
using Orchid.Internals;
using Orchid.Notifications;
using Orchid.Exceptions;
using Dynamo.Graph.Nodes;
using Autodesk.DesignScript.Runtime;
using Convert = Orchid.Internals.Convert;
using ArgumentException = System.ArgumentException;
using RevitExceptions = Autodesk.Revit.Exceptions;
using Document = Orchid.RevitProject.Common.Document;

namespace Orchid.RevitFamily
{
    public class Parameter
    {
        /// <summary>
        /// Shared by all static nodes, so it holds whichever document the last call resolved; each
        /// node overwrites it before use, while instances carry their own WrappedDocument instead.
        /// </summary>
        private static Autodesk.Revit.DB.Document _document;

        /// <summary>
        /// Document the wrapped parameter belongs to; ToString reads its FamilyManager.CurrentType
        /// to pick which type's value to show.
        /// </summary>
        internal Autodesk.Revit.DB.Document WrappedDocument { get; private set; }

        internal FamilyParameter WrappedType { get; private set; }

        /// <summary>
        /// Does not verify that the document is a family; callers run VerifyIsFamily before
        /// constructing.
        /// </summary>
        internal Parameter(Autodesk.Revit.DB.Document document, FamilyParameter wrappedType)
        {
            WrappedDocument = document;
            WrappedType = wrappedType;
        }

        public string Name { get { return WrappedType.Definition.Name; } }

        public int Id { get { return WrappedType.Id.IntegerValue; } }

        /// <summary>
        /// Shows the value for the family type that is current at the moment of the call, so the
        /// text changes when CurrentType is switched, for example by SetValue.
        /// </summary>
        public override string ToString()
        {
            try
            {
                var current = WrappedDocument.FamilyManager.CurrentType;
                object value = ToStringValue(current, WrappedType);
                return string.Format("{0} : {1}", Name, value);
            }
            catch(Exception)
            {
                // Any failure while reading or converting the value, including the exception
                // thrown for an unsupported storage type, falls back to "Name : n/a" instead of
                // failing the display.
                return string.Format("{0} : n/a", Name); 
            }
        }   

        /// <summary>
        /// Picks the accessor matching the parameter's storage type and returns a boxed value, a
        /// formatted string for element ids, or null where the type holds no value.
        /// </summary>
        internal static object ToStringValue(Autodesk.Revit.DB.FamilyType type, FamilyParameter parameter)
        {
            object result;
            switch (parameter.StorageType)
            {
                case StorageType.ElementId:
                    // The id is converted to its Dynamo element, and its name and id are joined as
                    // "name  [ id ]" with two spaces before the bracket.
                    var element = Orchid.Internals.Convert.ToDynamoType(type.AsElementId(parameter));
                    result = string.Format("{0}  [ {1} ]", element.Name, element.Id);
                    break;
                case StorageType.Integer:
                    result = type.AsInteger(parameter);
                    break;
                case StorageType.Double:
                    // AsDouble is nullable; when the type has no value, x is null and the product
                    // below stays null rather than becoming zero.
                    double? x = type.AsDouble(parameter);
                    // Revit stores doubles in internal units; the factor from the definition
                    // scales the raw value into display units before it is multiplied in.
                    double u = UnitConvert.FromInternalUnits(parameter.Definition);
                    result = x * u;
                    break;
                case StorageType.String:
                    result = type.AsString(parameter);
                    break;
                default:
                    // Any storage type without a case here, such as StorageType.None, ends in an
                    // exception naming the parameter.
                    throw new Exception(string.Format(DynamoBase.ParameterWithoutStorageType, parameter));
            }
            return result;
        }

        /// <summary>
        /// Converts a Revit <see cref="FamilyParameter"/> parameter to a Orchid <see cref="Parameter"/> parameter.
        /// </summary>
        /// <param name="parameter">Revit family parameter to convert.</param>
        /// <returns><see cref="Parameter"/></returns>
        [NodeCategory("Actions")]
        public static Parameter ToOrchidType(FamilyParameter parameter)
        {
            // Always uses the current document, not whatever document the passed parameter came
            // from, and the document must be a family or VerifyIsFamily rejects it.
            _document = Document.Current.WrappedType;
            FamilyServices.VerifyIsFamily(_document);
            return new Parameter(_document, parameter);
        }

        /// <summary>
        /// Loads a new parameter from the shared parameters bin.
        /// </summary>
        /// <param name="familyDocument">Family Document</param>
        /// <param name="type">Type parameter</param>
        /// <param name="group">Group parameter</param>
        /// <param name="tooltip">Tooltip</param>
        /// <param name="instance">Type of assignment. <c>Instance</c> or <c>Type</c></param>
        /// <param name="reporting">Type of value. <c>Reporting</c> or <c>Parameter</c></param>
        [NodeCategory("Create")]
        [AlsoKnownAs("Orchid.RevitFamily.Parameter.Add", "Orchid.RevitFamily.Parameter.AddParameter")]
        public static object Create(
            [DefaultArgument("null")] Document familyDocument, 
            IEnumerable<string> parameterName, 
            string type, 
            string group, 
            [DefaultArgument("null")]string tooltip,
            bool instance = false, 
            bool reporting = false)
        {
            // Unlike the other nodes, no VerifyIsFamily call is made here; checking the document
            // and loading the shared parameter are left to FamilyServices.LoadParameter.
            var doc = familyDocument ?? Document.Current;
            _document = doc.WrappedType;           
            // The type is passed as a string, and the final argument is true; the category
            // overload passes false in the same position.
            return FamilyServices.LoadParameter(_document, parameterName, type, group, tooltip, instance, reporting, true);
        }

        /// <summary>
        /// Loads a new parameter from the shared parameters bin.
        /// </summary>
        /// <param name="familyDocument">Family Document.</param>
        /// <param name="category">Category parameter.</param>
        /// <param name="group">Group parameter.</param>
        /// <param name="tooltip">Tooltip.</param>
        /// <param name="instance">Type of assignment. <c>Instance</c> or <c>Type</c></param>
        /// <param name="reporting">Type of value. <c>Reporting</c> or <c>Parameter</c></param>
        [NodeCategory("Create")]
        [AlsoKnownAs("Orchid.RevitFamily.Parameter.Add", "Orchid.RevitFamily.Parameter.AddParameter")]
        public static object Create(
            [DefaultArgument("null")] Document familyDocument, 
            IEnumerable<string> parameterName, 
            Revit.Elements.Category category, 
            string group, 
            [DefaultArgument("null")]string tooltip, 
            bool instance = false, 
            bool reporting = false)
        {
            var doc = familyDocument ?? Document.Current;
            _document = doc.WrappedType;
            // Same flow as the string overload, but the parameter kind is given as a Dynamo
            // category and the final argument is false.
            return FamilyServices.LoadParameter(_document, parameterName, category, group, tooltip, instance, reporting, false);
        }

        /// <summary>
        /// Accepts a mix of plain names and Orchid FamilyType objects; any other object makes the
        /// as-cast yield null and reading Name then throws. The projection is lazy and keeps input
        /// order and duplicates.
        /// </summary>
        internal static IEnumerable<string> SelectNames(IEnumerable<object> familyType) => 
            familyType.Select(x => x is string ? (string)x : (x as Orchid.RevitFamily.FamilyType).Name);
        internal static IEnumerable<Autodesk.Revit.DB.FamilyType> SelectTypes(IEnumerable<string> famNames, IEnumerable types)
        {
            // Group join plus DefaultIfEmpty is a left outer join: each requested name yields the
            // types with that name, or one null if none match. For names ["A","B"] with only type
            // "A" present the result is [A, null], which triggers the TypeNotFound check below.
            var selectedTypes = 
                from famName in famNames
                join typ in types.Cast<Autodesk.Revit.DB.FamilyType>() on famName equals typ.Name into guard
                from tt in guard.DefaultIfEmpty()
                select tt;
            // The query is lazy, so it is evaluated here and again by every later enumeration;
            // results follow the order of famNames, and a repeated name yields its type twice.
            if(selectedTypes.Any(x => x == null)) { throw new Exception(DynamoBase.TypeNotFound); }
            return selectedTypes;
        }

        /// <summary>
        /// Same left-outer-join pattern as SelectTypes, but it matches on Definition.Name and
        /// raises ParameterNotFound when any requested name has no parameter.
        /// </summary>
        internal static IEnumerable<FamilyParameter> SelectParameters(IEnumerable<string> paramNames, IEnumerable parameters)
        {            
            var typesToModify =
                from paramName in paramNames
                join selectedParameter in parameters.Cast<FamilyParameter>() on paramName equals selectedParameter.Definition.Name into guard
                from tt in guard.DefaultIfEmpty()
                select tt;
            if(typesToModify.Any(x => x == null)) { throw new Exception(DynamoBase.ParameterNotFound); }
            return typesToModify;
        }

        /// <summary>
        /// Gets the parameter with the particular id value.
        /// </summary>
        /// <param name="id">Id value of the parameter.</param>
        /// <returns><see cref="Parameter"/></returns>
        [NodeCategory("Query")]
        public static Parameter ById(int id)
        {
            // A null document makes the two-argument overload fall back to Document.Current.
            return ById(null, id);
        }

        /// <summary>
        /// Gets the parameter with the particular id value.
        /// </summary>
        /// <param name="familyDocument">Family Document.</param>
        /// <param name="id">Id value of the parameter.</param>
        /// <returns><see cref="Parameter"/></returns>
        [NodeCategory("Query")]
        public static Parameter ById([DefaultArgument("null")] Document familyDocument, int id)
        {
            var doc = familyDocument ?? Document.Current;
            _document = doc.WrappedType;
            FamilyServices.VerifyIsFamily(_document);
            FamilyParameter param = null;
            try
            {
                // Compares the integer value of each parameter's ElementId and takes the first
                // match; a NullReferenceException during the scan is reported as
                // ParameterNotFound.
                param = _document.FamilyManager.Parameters.Cast<FamilyParameter>().Where(x => x.Id.IntegerValue == id).FirstOrDefault();
            }
            catch(NullReferenceException)
            {
                throw new Exception(DynamoBase.ParameterNotFound);
            }
            // No match leaves param null, which is reported with the same ParameterNotFound error
            // as a failed scan.
            if(param == null) { throw new Exception(DynamoBase.ParameterNotFound); }
            var toOrchidParameter = new Parameter(_document, param);
            return toOrchidParameter;
        }

        /// <summary>
        ///  Gets the parameter with the particular name.
        /// </summary>
        /// <param name="name">Name of the parameter.</param>
        /// <returns><see cref="Parameter"/></returns>
        [NodeCategory("Query")]
        public static Parameter ByName(string name)
        {
            return ByName(null, name);
        }

        /// <summary>
        ///  Gets the parameter with the particular name.
        /// </summary>
        /// <param name="familyDocument">Family Document.</param>
        /// <param name="name">Name of the parameter.</param>
        /// <returns><see cref="Parameter"/></returns>
        [NodeCategory("Query")]
        public static Parameter ByName([DefaultArgument("null")] Document familyDocument, string name)
        {
            var doc = familyDocument ?? Document.Current;
            _document = doc.WrappedType;
            FamilyServices.VerifyIsFamily(_document);
            FamilyParameter param = null; 
            try
            {
                // Exact, case-sensitive string comparison on the definition name; if several
                // parameters share the name, the first in FamilyManager.Parameters order is
                // returned.
                param = _document.FamilyManager.Parameters.Cast<FamilyParameter>().Where(x => x.Definition.Name == name).FirstOrDefault();
            }
            catch(NullReferenceException)
            {
                throw new Exception(DynamoBase.ParameterNotFound);
            }
            if(param == null) { throw new Exception(DynamoBase.ParameterNotFound); }
            var toOrchidParameter = new Parameter(_document, param);
            return toOrchidParameter;
        }

        /// <summary>
        /// Gets the parameter value from types.
        /// </summary>
        /// <param name="familyDocument">Family Document.</param>
        /// <param name="familyType">Family Types.</param>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <returns>Parameter value.</returns>
        [NodeCategory("Query")]
        [MultiReturn(new[] { "d0", "d1"})]
        public static IDictionary GetValue(
            [DefaultArgument("null")] Document familyDocument, 
            [DefaultArgument("null")] ICollection<FamilyType> familyType, 
            IEnumerable<string> parameterName)
        {          
            var doc = familyDocument ?? Document.Current;
            _document = doc.WrappedType;
            FamilyServices.VerifyIsFamily(_document);
            // With no types given, the current type is used after FamilyServices.Reset; an empty
            // but non-null collection from the caller gets the current type added to it.
            familyType = familyType ?? new List<FamilyType>();
            if(!familyType.Any())
            {
                FamilyServices.Reset(_document);   
                familyType.Add(new FamilyType(_document.FamilyManager.CurrentType));
            }
            var famNames = SelectNames(familyType);
            // Throws TypeNotFound before any value is read if a requested type name does not exist
            // in the family.
            var typesToModify = SelectTypes(famNames, _document.FamilyManager.Types);
            var selectedParameters = SelectParameters(parameterName, _document.FamilyManager.Parameters);
            // Cartesian product with types outer and parameters inner: types T1,T2 and parameters
            // P1,P2 give (T1,P1),(T1,P2),(T2,P1),(T2,P2).
            var outs = 
                from type in typesToModify
                from parameter in selectedParameters
                select new { type = type, parameter = parameter };
            IEnumerable<object> valuesByParameter;
            IEnumerable<object> valuesByType;
            // With only one parameter name or one type name the product is already a flat list, so
            // both outputs are the same sequence and no grouping is needed.
            if (parameterName.Count() == 1 || famNames.Count() == 1)
            {                
                // A read that throws yields null in its slot, so one bad pair does not stop the
                // other values from being returned.
                valuesByType = outs.Select(x => {
                    try 
                    {
                        return FamilyServices.GetParameterValue(x.type, x.parameter);
                    }
                    catch(Exception)
                    {
                        return null;
                    }
                });
                valuesByParameter = valuesByType;
            }
            else
            {
                // Groups by type, giving one inner list per type in parameter order; for the
                // example above d0 is [[T1P1,T1P2],[T2P1,T2P2]].
                valuesByType = outs
                    .GroupBy(x => x.type)
                    .Select(x => x.Select(y => {
                        try 
                        {
                            return FamilyServices.GetParameterValue(y.type, y.parameter);
                        }
                        catch(Exception)
                        {
                            return null;
                        }
                    }));
                // Groups by parameter instead, giving one inner list per parameter in type order;
                // for the same example d1 is [[T1P1,T2P1],[T1P2,T2P2]].
                valuesByParameter = outs
                    .GroupBy(x => x.parameter)
                    .Select(x => x.Select(y => {
                        try 
                        {
                            return FamilyServices.GetParameterValue(y.type, y.parameter);
                        }
                        catch(Exception)
                        {
                            return null;
                        }
                    }));              
            }    
            
                       
            // The keys match the names in the MultiReturn attribute, so Dynamo exposes the by-type
            // values on d0 and the by-parameter values on d1.
            return new Dictionary<string, object>()
            {
                {"d0", valuesByType.SingleOrSeveral()},
                {"d1", valuesByParameter.SingleOrSeveral()}
            };
        }

        /// <summary>
        /// Sets the value of the particular parameter in the type.
        /// </summary>
        /// <param name="familyDocument">Family Document.</param>
        /// <param name="familyType">Type Name.</param>
        /// <param name="parameterName">Parameter Name.</param>
        /// <param name="value">Value of the parameter. Null will clear its value. 
        /// The number of values must match the number of parameter names.</param>
        /// <returns>The same parameter that was set.</returns>
        [NodeCategory("Actions")]
        public static object SetValue(
            [DefaultArgument("null")] Document familyDocument, 
            [DefaultArgument("null")] ICollection<object> familyType,
            IEnumerable<string> parameterName,
            IEnumerable<object> value)
        {         

            var doc = familyDocument ?? Document.Current;
            _document = doc.WrappedType;                       
            FamilyServices.VerifyIsFamily(_document);
            // Defaults to the current type in the same way as GetValue, including adding it to an
            // empty collection the caller passed.
            familyType = familyType ?? new List<object>();
            if (familyType.Count() == 0) 
            {
                FamilyServices.Reset(_document);
                familyType.Add(new FamilyType(_document.FamilyManager.CurrentType));
            }
            var famNames = SelectNames(familyType);
            var typesToModify = SelectTypes(famNames, _document.FamilyManager.Types);
            // ToList forces the name lookup right away, so an unknown parameter name raises
            // ParameterNotFound before the value count is checked; these wrappers are what the
            // node returns.
            var selectedParameters = SelectParameters(parameterName, _document.FamilyManager.Parameters)
                .Select(x => new Parameter(_document, x)).ToList();
            // Values are matched to parameter names by position, so for example two names with one
            // value are rejected.
            if(parameterName.Count() != value.Count())
            {
                throw new ArgumentException(OrchidBase.InvalidKeysLenghtErrorMessage + " Length of parameterName and values must be the same");
            }
            
            // Each type is paired with every parameter name and the value at the same index: types
            // T1,T2, names [P1,P2] and values [v1,v2] give
            // (T1,P1,v1),(T1,P2,v2),(T2,P1,v1),(T2,P2,v2), so each type receives the same values.
            // ToList builds all pairs before the transaction opens.
            var outs =
                (from type in typesToModify
                from parameter in parameterName.Select((parameter, i) => new { type = type, parameter = parameter, i = i})
                select new { type = parameter.type, parameter = parameter.parameter, kvValue = value.ElementAt(parameter.i)}).ToList();           

            // All writes for every type and parameter run inside one transaction, which is closed
            // after the loop.
            TransactionManager.Instance.EnsureInTransaction(_document);            
            outs.ForEach(x => {
                try 
                {
                    // Family parameter values are set on the family manager's current type, so the
                    // target type is made current before each write; after the loop the last type
                    // processed stays current.
                    _document.FamilyManager.CurrentType = x.type;
                    // The parameter is looked up again by name inside the transaction rather than
                    // reusing the wrappers built above.
                    FamilyParameter fp = _document.FamilyManager.get_Parameter(x.parameter);
                    FamilyServices.SetParameterValue(_document, fp, x.kvValue);
                }   
                catch(Exception)
                {
                    // The exception propagates out of ForEach, so pairs after the failing one are
                    // not written.
                    throw;
                }  
            });
            TransactionManager.Instance.ForceCloseTransaction();
          
            // Returns the parameter wrappers, not the values that were written.
            return selectedParameters.SingleOrSeveral(); 
        }

        /// <summary>
        /// Renames the parameter.
        /// </summary>
        /// <param name="familyDocument">Family Document.</param>
        /// <param name="sourceName">Current parameter Name.</param>
        /// <param name="targetName">Target parameter Name.</param>
        /// <returns>True if successfully, False if can't rename.</returns>
        [NodeCategory("Actions")]
        public static object Rename([DefaultArgument("null")] Document familyDocument, string sourceName, string targetName)
        {
            var doc = familyDocument ?? Document.Current;
            _document = doc.WrappedType;
            FamilyServices.VerifyIsFamily(_document);
            TransactionManager.Instance.EnsureInTransaction(_document);
            var result = false;
            try
            {
                // A name with no parameter leaves famParam null, and RenameParameter then raises
                // Revit's ArgumentNullException, which is turned into ParameterNotFound.
                var famParam = _document.FamilyManager.get_Parameter(sourceName);
                _document.FamilyManager.RenameParameter(famParam, targetName);
                result = true;
            }    
            catch(RevitExceptions.ArgumentNullException)
            {
                throw new Exception(DynamoBase.ParameterNotFound);
            }  
            catch(Exception)
            {
            }
            TransactionManager.Instance.ForceCloseTransaction();            
            return result.SingleOrSeveral();
        }

        /// <summary>
        /// Deletes the parameter.
        /// </summary>
        /// <param name="familyDocument">Family Document.</param>
        /// <param name="parameterName">Parameter to Delete.</param>
        /// <returns>True if succesfully, False if can't delete.</returns>
        [NodeCategory("Actions")]
        public static bool Delete([DefaultArgument("null")] Document familyDocument, string parameterName)
        {
            var doc = familyDocument ?? Document.Current;
            _document = doc.WrappedType;
            FamilyServices.VerifyIsFamily(_document);
            
            TransactionManager.Instance.EnsureInTransaction(_document);            
            var result = false;
            try
            {
                // Every failure, including a parameter name that does not exist, is swallowed
                // below, so the node just returns false without saying why.
                var famParam = _document.FamilyManager.get_Parameter(parameterName);
                _document.FamilyManager.RemoveParameter(famParam);
                result = true;
            }    
            catch(Exception)
            {
            }
            TransactionManager.Instance.ForceCloseTransaction();
            
            return result;
        }

        /// <summary>
        /// Replaces an existing family parameter with the shared parameter of the same name.
        /// </summary>
        /// <param name="familyDocument">Family Document.</param>
        /// <param name="definition">Definition</param>
        /// <param name="instance">Type of assignment. <c>Instance</c> or <c>Type</c></param>
        /// <returns><see cref="Parameter"/></returns>
        [NodeCategory("Actions")]
        [AlsoKnownAs("Orchid.RevitFamily.Parameter.Convert")]
        public static Parameter Convert([DefaultArgument("null")] Document familyDocument, Definition definition, bool instance = false)
        {
            var doc = familyDocument ?? Document.Current;
            _document = doc.WrappedType;
            FamilyServices.VerifyIsFamily(_document);
            // The definition must wrap an external (shared parameter) definition; its name selects
            // which family parameter gets replaced.
            var def = definition.WrappedType as ExternalDefinition;
            var paramName = def.Name;
            TransactionManager.Instance.EnsureInTransaction(_document);
            
            FamilyParameter param = null;
            try
            {
                param = _document.FamilyManager.get_Parameter(paramName);
                // The existing parameter is renamed with a "_temp" suffix first so its name is
                // free for the shared parameter; for example "Width" becomes "Width_temp", and it
                // is then replaced by the shared "Width".
                string newName = paramName + "_temp";
                _document.FamilyManager.RenameParameter(param, newName);
                // The replacement keeps the group of the parameter it replaces, while the instance
                // flag decides whether the new parameter is per instance or per type.
                param = _document.FamilyManager.ReplaceParameter(param, def, param.Definition.ParameterGroup, instance); 
            }    
            catch(RevitExceptions.ArgumentNullException)
            {
                // Raised when no family parameter has the shared definition's name, since the null
                // result reaches RenameParameter.
                throw new Exception(DynamoBase.ParameterNotFound);
            }
            TransactionManager.Instance.ForceCloseTransaction();
            
            return new Parameter(_document, param);
        }

        /// <summary>
        /// Obtains the type of assignment of parameter. <c>true</c> is a Reporting parameter and <c>false</c> is a normal parameter 
        /// </summary>
        /// <param name="familyDocument">Family Document.</param>
        /// <param name="parameterName">Parameter Name.</param>
        [NodeCategory("Query")]
        public static bool IsReporting([DefaultArgument("null")] Document familyDocument, string parameterName)
        {
            var doc = familyDocument ?? Document.Current;
            _document = doc.WrappedType;
            FamilyServices.VerifyIsFamily(_document);
            var result = false;
            try
            {
                // Read-only check, so unlike the nodes that change the document no transaction is
                // opened here.
                var param = _document.FamilyManager.get_Parameter(parameterName);
                if(param.IsReporting)
                {
                    result = true;
                }
            }    
            catch(RevitExceptions.ArgumentNullException)
            {
                throw new Exception(DynamoBase.ParameterNotFound);
            }  
            return result;
        }

        /// <summary>
        /// Associates the family parameter with an existing project parameter. Both must have the same storage type.
        /// </summary>
        /// <param name="familyDocument">Family Document.</param>
        /// <param name="parameterName">Parameter Name of the Family.</param>
        /// <param name="element">Existing Revit element.</param>
        /// <param name="elementParameter">Parameter Name of the Element.</param>
        /// <returns><see cref="Parameter"/></returns>
        [NodeCategory("Actions")]
        public static object Associate
        (
            [DefaultArgument("null")] Document familyDocument, 
            string parameterName, 
            Revit.Elements.Element element, 
            string elementParameter)
        {
            var doc = familyDocument ?? Document.Current;
            _document = doc.WrappedType;
            FamilyServices.VerifyIsFamily(_document);
            // Takes the first element parameter whose definition name matches; element and family
            // parameters are both found by exact name.
            var param2 = element.InternalElement.Parameters.Cast<Autodesk.Revit.DB.Parameter>().Where(x => x.Definition.Name == elementParameter).FirstOrDefault();
            var param1 = _document.FamilyManager.get_Parameter(parameterName);
            // Both lookups are checked before the transaction starts, so a missing name fails
            // without opening one.
            if(param1 == null || param2 == null) 
            {
                throw new Exception(DynamoBase.ParameterNotFound);
            }
            TransactionManager.Instance.EnsureInTransaction(_document);
            // The element parameter comes first and the family parameter second in this call.
            _document.FamilyManager.AssociateElementParameterToFamilyParameter(param2, param1);
            TransactionManager.Instance.ForceCloseTransaction();
            return new Parameter(_document, param1);
        }

        /// <summary>
        /// Gets the associated parameter and element.
        /// </summary>
        /// <param name="familyDocument">Family Document.</param>
        /// <param name="parameterName">Parameter Name.</param>
        /// <returns><see cref="Revit.Elements.Element"/> and Project Parameter <see cref="Parameter"/></returns>
        [NodeCategory("Query")]
        [MultiReturn(new[] { "d0", "d1"})]
        public static IDictionary GetAssociated([DefaultArgument("null")] Document familyDocument, string parameterName)
        {
            var doc = familyDocument ?? Document.Current;
            _document = doc.WrappedType;
            FamilyServices.VerifyIsFamily(_document);
            Revit.Elements.Element ele = null;
            Revit.Elements.Element prm = null;
            try
            {
                var prmf = _document.FamilyManager.get_Parameter(parameterName);
                // Only the first associated parameter is used, even when the family parameter is
                // associated with several element parameters.
                var param = prmf.AssociatedParameters.Cast<Autodesk.Revit.DB.Parameter>().FirstOrDefault();
                prm = Orchid.Internals.Convert.ToDynamoType(param);
                ele = Orchid.Internals.Convert.ToDynamoType(param.Element);
            }    
            catch(Exception)
            {   
            }
            return new Dictionary<string, object>()
            {
                {"d0", ele},
                {"d1", prm}
            };
        }

        /// <summary>
        /// Checks if a family parameter has an associated element.
        /// </summary>
        /// <param name="familyDocument">Family Document.</param>
        /// <param name="parameterName">Parameter Name.</param>
        /// <returns><c>true</c> if exists, <c>false</c> if not</returns>
        [NodeCategory("Query")]
        public static bool HasAssociated([DefaultArgument("null")] Document familyDocument, string parameterName)
        {
            var doc = familyDocument ?? Document.Current;
            _document = doc.WrappedType;
            FamilyServices.VerifyIsFamily(_document);
            var result = false;
            try
            {
                var param = _document.FamilyManager.get_Parameter(parameterName);
                var paramSet = param.AssociatedParameters;
                // The family parameter counts as associated when its AssociatedParameters set
                // holds at least one entry.
                if(paramSet.Size > 0)
                {
                    result = true;
                }
            }    
            catch(RevitExceptions.ArgumentNullException)
            {
                throw new Exception(DynamoBase.ParameterNotFound);
            }    
            TransactionManager.Instance.ForceCloseTransaction();  
            return result;
        }
    }
}
