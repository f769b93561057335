using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Autodesk.DesignScript.Geometry;
using Autodesk.DesignScript.Runtime;
using Dynamo.Graph.Nodes;

using Autodesk.Revit.DB;

using Revit.Application;
using Revit.Elements;

using Orchid.Internals;
using Runtime = Dynamo.Graph.Nodes;
using Document = Revit.Application.Document;

using static Orchid.Notifications.OrchidBase;

namespace Orchid.RevitFamily
{
    /// <summary>
    /// Class containing methods to work with <see cref="SharedParameter">SharedParameters</see>
    /// </summary>
    public class SharedParameter
    {
        /// <summary>
        /// Create a shared parameter externally
        /// </summary>
        /// <param name="familyDocument">Family document</param>
        /// <param name="parameterName">Name of parameter. Required</param>
        /// <param name="groupName">Name of parameter group</param>
        /// <param name="type">Parameter type</param>
        ///  <param name="group">Parameter group</param>
        ///  <param name="instance">Instance type parameter</param>
        ///  <param name="tooltip">Tooltip for the parameter</param>
        ///  <param name="reporting">Reporting type parameter</param>
        ///  <param name="condense">Condense output if certain</param>
        /// <returns>Parameter</returns>
        [NodeCategory("Create")]
        public static object Create([DefaultArgument("null")] Document familyDocument, List<string> parameterName, string groupName,  Object type, Object group, [DefaultArgument("null")] string tooltip, bool instance = false, bool reporting = false, bool condense = true)
        {
            // Label handed to the parameter-file service with this call; Add and the other nodes
            // pass their own names.
            const string method = "SharedParameter.Create";

            // familyDocument may be null, which is the node default; InitFamilyDocument decides
            // which family is edited.
            var _family = FamilyDocument.InitFamilyDocument(familyDocument);

            // type and parameter group conversion.
            var _type = (type.GetType() == typeof(ParameterType))
                ? type
                : ((string)type).PTtoSpecType();

            // group accepts a BuiltInParameterGroup or its name as a string. Any other type fails
            // the string cast with InvalidCastException, and a null group throws at GetType().
            dynamic _group = (group.GetType() == typeof(BuiltInParameterGroup))
                ? group 
                : ((string)group).PGtoGroupType();

            // Create passes true here together with a type and a tooltip. Add passes false with
            // both set to null. Those three arguments are the only differences between the two
            // calls. parameterName is a list, so one call can yield several parameters.
            List<object> parameter = FamilyServices.EditableParameterFile(
                _family,
                parameterName,
                groupName,
                _type,
                _group,
                tooltip,
                instance,
                reporting,
                true,
                method);

            // With condense off the caller always gets the raw list, even for a single parameter.
            return condense ? parameter.SingleOrSeveral() : parameter;
        }
        /// <summary>
        /// Add existing shared parameter to document
        /// </summary>
        /// <param name="familyDocument">Family document</param>
        /// <param name="parameterName">Name of parameter</param>
        /// <param name="groupName">Name of parameter group</param>
        /// <param name="group">Parameter group</param>
        /// <param name="instance">Instance type parameter</param>
        /// <param name="reporting">Reporting type parameter</param>
        /// <param name="condense">Condense output if certain</param>
        public static object Add([DefaultArgument("null")] Document familyDocument, List<string> parameterName, string groupName,  Object group,  bool instance = false, bool reporting = false, bool condense = true)
        {
            const string method = "SharedParameter.Add";

            var _family = FamilyDocument.InitFamilyDocument(familyDocument);

            // Same conversion as in Create. Non-string, non-enum values throw on the cast.
            dynamic _group = (group.GetType() == typeof(BuiltInParameterGroup))
                ? group
                : ((string)group).PGtoGroupType();

            // Type and tooltip are null and the flag is false; the rest matches the Create call.
            List<object> parameter = FamilyServices.EditableParameterFile(
                _family,
                parameterName,
                groupName,
                null,
                _group,
                null,
                instance,
                reporting,
                false,
                method);

            return condense ? parameter.SingleOrSeveral() : parameter;
        }
        /// <summary>
        /// Add a group of parameters in one shot, for different document. The lists must all have the same number of entries.
        /// </summary>
        /// <param name="familyDocument">Family document</param>
        /// <param name="groupName">Name of parameter group. Required</param>
        /// <param name="group">List of group parameter types</param>
        /// <param name="instance">List of instance bools</param>
        /// <param name="reporting">List of reporting bools. False means type.</param>
        /// <param name="condense">Condense output if certain</param>
        [MultiReturn(new[] { "d0", "d1" })]
        public static Dictionary<string, object> AddByGroup([DefaultArgument("null")] List<Document> familyDocument, List<string> groupName, List<object> group, [DefaultArgument("null")] List<bool> instance, [DefaultArgument("null")] List<bool> reporting, bool condense = true)
        {
            // groupName sets the row count that every parallel list must match.
            var _dim = groupName.Count;
            // A null list or a single false expands to one false per row. A single true stays a
            // one-item list, so with 3 group names it fails the length check below.
            if (instance == null || (instance.Count == 1 && !instance[0]))
                instance = Enumerable.Repeat<bool>(false, _dim).ToList();

            if (reporting == null || (reporting.Count == 1 && !reporting[0]))
                reporting = Enumerable.Repeat<bool>(false, _dim).ToList();

            // All four lists must line up index by index. For example, 3 names with 2 groups
            // throws before any document is touched.
            IList[] _sort = { groupName, group, instance, reporting };
            if (!_sort.All(list => list.Count == _sort[0].Count))
                throw new ArgumentException(InvalidKeysLenghtErrorMessage + " Length of groupName, group, and instance must be the same");

            // Evaluates to "SharedParameter.AddByGroup".
            string method = $"{MethodInfo.GetCurrentMethod().DeclaringType.Name}.{MethodInfo.GetCurrentMethod().Name}";
            List<Document> _doc = familyDocument;
            // With no documents given, only the current document is processed.
            if (familyDocument == null)
            {
                _doc = new List<Document>();
                _doc.Add(Document.Current);
            }
            var _ = _doc;
            // Each entry converts as in Create. OfType<object>() also drops null results, so _grp
            // can end up shorter than groupName.
            var _grp = group.Select(x => (x.GetType() == typeof(BuiltInParameterGroup)) ? x : ((string)x).PGtoGroupType()).OfType<object>().ToList();
            var _out0 = new List<object>();
            var _out1 = new List<object>();
            foreach (var doc in _)
            {
                // One call per document with no file path; AddByFile differs only by passing its
                // file here.
                var _d = FamilyServices.FixedParameterFile(
                    doc.ToRevitType(), null, null,
                    groupName,
                    _grp,
                    instance,
                    reporting,
                    false,
                    method);
                // Elements 0 and 1 of each result feed d0 and d1, so both outputs stay in document
                // order.
                _out0.Add(_d[0]);
                _out1.Add(_d[1]);
            }
            return new Dictionary<string, object>()
            {
                {"d0", condense ? _out0.SingleOrSeveral() : _out0 },
                {"d1", condense ? _out1.SingleOrSeveral() : _out1 }
            };
        }
        /// <summary>
        /// Add a group of shared parameters in one shot, all from the same document. The lists must all have the same number of entries.
        /// </summary>
        /// <param name="file">Filepath to a shared parameters document which will be temporarily set as active</param>
        /// <param name="familyDocument">Family document</param>
        /// <param name="groupName">Name of parameter group. Required</param>
        /// <param name="group">List of group parameter types</param>
        /// <param name="instance">List of instance bools</param>
        /// <param name="reporting">List of reporting bools. False means type.</param>
        /// <param name="condense">Condense output if certain</param>
        [MultiReturn(new[] { "d0", "d1" })]
        public static Dictionary<string, object> AddByFile([DefaultArgument("null")] List<Document> familyDocument, string file, List<string> groupName, List<object> group, [DefaultArgument("null")] List<bool> instance, [DefaultArgument("null")] List<bool> reporting, bool condense = true)
        {
            var _dim = groupName.Count;
            if (instance == null || (instance.Count == 1 && !instance[0]))
                instance = Enumerable.Repeat<bool>(false, _dim).ToList();

            if (reporting == null || (reporting.Count == 1 && !reporting[0]))
                reporting = Enumerable.Repeat<bool>(false, _dim).ToList();

            // Only groupName, group and instance are compared here; reporting is not part of this
            // check.
            IList[] _sort = { groupName, group, instance };
            if (!_sort.All(list => list.Count == _sort[0].Count))
                throw new ArgumentException(InvalidKeysLenghtErrorMessage + " Length of groupName, group, and instance must be the same");

            // Evaluates to "SharedParameter.AddByFile".
            string method = $"{MethodInfo.GetCurrentMethod().DeclaringType.Name}.{MethodInfo.GetCurrentMethod().Name}";
            List<Document> _doc = familyDocument;
            if (familyDocument == null)
            {
                _doc = new List<Document>();
                _doc.Add(Document.Current);
            }
            var _ = _doc;
            var _grp = group.Select(x => (x.GetType() == typeof(BuiltInParameterGroup)) ? x : ((string)x).PGtoGroupType()).OfType<object>().ToList();
            var _out0 = new List<object>();
            var _out1 = new List<object>();
            foreach (var doc in _)
            {
                var _d = FamilyServices.FixedParameterFile(
                    doc.ToRevitType(), file, null,
                    groupName,
                    _grp,
                    instance,
                    reporting,
                    false,
                    method);
                _out0.Add(_d[0]);
                _out1.Add(_d[1]);
            }
            return new Dictionary<string, object>()
            {
                {"d0", condense ? _out0.SingleOrSeveral() : _out0 },
                {"d1", condense ? _out1.SingleOrSeveral() : _out1 }
            };
        }
        /// <summary>
        /// Add IFC shared parameters in one shot for a list of documents
        /// </summary>
        /// <param name="familyDocument">Family document</param>
        /// <param name="condense">Condense output if certain</param>
        public static object AddIFC([DefaultArgument("null")] IEnumerable<Document> familyDocument, bool condense = true)
        {
            // Evaluates to "SharedParameter.AddIFC".
            string method = $"{MethodInfo.GetCurrentMethod().DeclaringType.Name}.{MethodInfo.GetCurrentMethod().Name}";
            var _grp = "PG_IFC".PGtoGroupType();
            // A null argument processes only the current document.
            var _ = familyDocument ?? (new List<Document>() { Document.Current });
            // Two parameters in the IFC group, aligned by index: the first is instance, the second
            // is type, and neither is reporting.
            var _names = new List<string>() { "IFC Properties", "IFC Type Properties" };
            var _grps = new List<object>() { _grp, _grp };
            var _inst = new List<bool>() {true,false };
            var _reps = new List<bool>() { false, false };
            var _out0 = new List<object>();
            foreach (var doc in _)
            {
                // Passes true where AddByGroup and AddByFile pass false. Only element 0 of each
                // result is kept.
                var _d = FamilyServices.FixedParameterFile(
                    doc.ToRevitType(), null, null,
                    _names,
                    _grps,
                    _inst,
                    _reps,
                    true,
                    method);
                _out0.Add(_d[0]);
            }
            return condense ? _out0.SingleOrSeveral() : _out0;
        }
        /// <summary>
        /// This Node has been Deprecated, Please use <see cref="FamilyParameter.ToggleSharedFamily"/> instead
        /// </summary>
        [System.Obsolete("\"SharedParameter.Convert\" is deprecated, please use \"FamilyParameter.ToggleSharedFamily\" instead.")]
        public static FamilyParameter Convert([DefaultArgument("null")] Document familyDocument, String parameterName, bool instance = false)
        {
            string method = $"{MethodInfo.GetCurrentMethod().DeclaringType.Name}.{MethodInfo.GetCurrentMethod().Name}";

            var _family = FamilyDocument.InitFamilyDocument(familyDocument);

            Autodesk.Revit.DB.FamilyParameter _exParameter;
            try
            {
                // Only the ArgumentNullException raised for a null name is turned into
                // ParameterNotFound.
                _exParameter = _family.FamilyManager.get_Parameter(parameterName);
            }
            catch (Autodesk.Revit.Exceptions.ArgumentNullException)
            {
                throw new Exception(Orchid.Notifications.DynamoBase.ParameterNotFound);
            }

            // store parametergroup of incoming parameter
            var _tempGroup = _exParameter.Definition.ParameterGroup;

            // The replacement is created under _tempName and then renamed to the original name. If
            // the rename does not happen, the placeholder name is what shows in the family.
            Services.TransactionEnsure(_family, method);
            var _tempParameter = _family.FamilyManager.ReplaceParameter(
                _exParameter,
                _tempName,
                _tempGroup,
                instance);

            _family.FamilyManager.RenameParameter(_tempParameter, parameterName);

            Services.TransactionEnd(familyDocument);

            _exParameter = _tempParameter;

            // Wraps the replacement parameter, not the one that was passed in.
            return new FamilyParameter(_exParameter);

        }

        #region Privates
        /// <summary>
        /// Constructor
        /// </summary>
        private SharedParameter()
        {
        }
        /// <summary>
        /// Temporary filler name
        /// </summary>
        private static string _tempName = "IfThisIsVisibleThenSomethingWentWrongPleaseRollback";
        #endregion
    }
}
