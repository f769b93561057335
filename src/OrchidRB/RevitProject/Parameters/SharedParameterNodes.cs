/*
 * Adds shared parameters to Revit documents and reads shared parameter files as nested lists for
 * Dynamo nodes. Create and Add accept a parameter type and group either as Revit enum values or as
 * strings converted through Specimens, then pass the work to
 * ParameterServices.EditableParameterFile. AddByGroup, AddByFile and AddIFC loop over the given
 * documents, or the current one, and call ParameterServices.FixedParameterFile once per document.
 * The query nodes all go through SharedParameterFile, which writes the chosen path into the
 * application's SharedParametersFilename before opening it. Because that setting belongs to the
 * application, a later call with no path reads whichever file was set last.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

using Autodesk.DesignScript.Runtime;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

using Orchid.Internals;
using Orchid.Notifications;
using Orchid.RevitProject.Common;

using Dynamo.Graph.Nodes;

using RevitServices.Persistence;
using RevitServices.Transactions;

using Convert = Orchid.Internals.Convert;
using Document = Autodesk.Revit.DB.Document;
using RevitElements = Revit.Elements;


namespace Orchid.RevitProject.Parameters
{

    /// <summary>
    /// Holds only static members; the private constructor below stops instances from being made.
    /// </summary>
    public class SharedParameter
    {
        #region Create

        /// <summary>
        /// Passes a ParameterType or BuiltInParameterGroup through unchanged and converts any other
        /// value as a string, so a non-string input fails at the cast. Passes true as the tenth
        /// argument where Add passes false, together with the resolved type and the tooltip.
        /// </summary>
        [NodeCategory("Create")]
        public static dynamic Create(List<string> parameterName, string groupName, dynamic type, dynamic group, [DefaultArgument("null")]string tooltip, [DefaultArgument("false")]bool instance, [DefaultArgument("false")]bool vary, [DefaultArgument("null")]List<RevitElements.Category> category, bool condense = true)
        {
            // Builds a label from the declaring type and method, e.g. "SharedParameter.Create",
            // which is handed on to the service call.
            string _query = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";
            Document _doc = Common.Document.InitProjectDocument();

            dynamic _type;
            // The test is exact type equality, so only a real ParameterType skips the string
            // conversion.
            if (type.GetType() == typeof(ParameterType))
            {
                _type = type;
            }
            else
            {
                _type = Specimens.PTtoSpecType((string)type);
            }
            dynamic _group;
            if (group.GetType() == typeof(BuiltInParameterGroup))
            {
                _group = group;
            }
            else
            {
                _group = Specimens.PGtoGroupType((string)group);
            }
            List<dynamic> _createdParameters = ParameterServices.EditableParameterFile(_doc, parameterName, groupName, _type, _group, tooltip, instance, vary, category, true, _query);
            // With condense set, the list goes through Services.SingleOrSeveral; otherwise the raw
            // list is returned.
            return condense ? Services.SingleOrSeveral(_createdParameters) : _createdParameters;
        }

        /// <summary>
        /// Same flow as Create, but passes null for the parameter type and the tooltip and false as
        /// the tenth argument, so only the group has to be resolved here.
        /// </summary>
        [NodeCategory("Create")]
        public static dynamic Add(List<string> parameterName, string groupName, dynamic group, [DefaultArgument("false")]bool instance, [DefaultArgument("false")]bool vary, [DefaultArgument("null")]List<RevitElements.Category> category, bool condense = true)
        {
            string _query = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";
            Document _doc = Common.Document.InitProjectDocument();

            dynamic _group;
            if (group.GetType() == typeof(BuiltInParameterGroup))
            {
                _group = group;
            }
            else
            {
                _group = Specimens.PGtoGroupType((string)group);
            }
            List<dynamic> _addedParameters = ParameterServices.EditableParameterFile(_doc, parameterName, groupName, null, _group, null, instance, vary, category, false, _query);
            return condense ? Services.SingleOrSeveral(_addedParameters) : _addedParameters;
        }

        /// <summary>
        /// Runs FixedParameterFile with no file path for each document and returns its first two
        /// result entries per document under the keys d0 and d1.
        /// </summary>
        [NodeCategory("Create")]
        [MultiReturn(new[] { "d0", "d1" })]
        public static Dictionary<string, dynamic> AddByGroup([DefaultArgument("null")]List<Revit.Application.Document> document, List<string> groupName, List<dynamic> group, [DefaultArgument("null")]List<bool> instance, [DefaultArgument("null")]List<bool> vary, [DefaultArgument("null")]List<RevitElements.Category> category, bool condense = true)
        {
            string _query = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";

            int l = groupName.Count;
            // A null list or a single false is expanded to one false per group name, e.g. three
            // names give [false, false, false]. A single true is not expanded, so it passes the
            // length check only when there is exactly one group name.
            if (instance == null || ((instance.Count == 1) && (!instance[0])))
            {
                instance = Enumerable.Repeat(false, l).ToList();
            }
            if (vary == null || ((vary.Count == 1) && (!vary[0])))
            {
                vary = Enumerable.Repeat(false, l).ToList();
            }

            // Every list must have as many entries as groupName, because the entries are matched
            // by position.
            IList[] _listsToCompare = { groupName, group, instance, vary };
            if (!_listsToCompare.All(list => list.Count == _listsToCompare[0].Count))
            {
                throw new ArgumentException(OrchidBase.InvalidKeysLenghtErrorMessage + " Length of groupName, group, instance, and vary must be the same");
            }

            // A null document list means the current document only.
            List<Revit.Application.Document> _docs = document;
            if (document == null)
            {
                _docs = new List<Revit.Application.Document>();
                _docs.Add(Revit.Application.Document.Current);
            }

            // Converts each group entry separately, so enum values and strings may be mixed in one
            // list.
            List<dynamic> _groupTypes = group.Select<object, object>(x => x.GetType() == typeof(BuiltInParameterGroup) ? x : Specimens.PGtoGroupType((string)x)).OfType<dynamic>().ToList();

            List<dynamic> _d0 = new List<dynamic>();
            List<dynamic> _d1 = new List<dynamic>();
            foreach (Revit.Application.Document d in _docs)
            {
                // Only entries 0 and 1 of the service result are kept, one pair per document.
                List<dynamic> _dd = ParameterServices.FixedParameterFile(d.ToRevitType(), null, null, groupName, _groupTypes, instance, vary, category, false, _query);
                _d0.Add(_dd[0]);
                _d1.Add(_dd[1]);
            }
            // With condense, a single document yields its values directly instead of a one-item
            // list.
            Dictionary<string, dynamic> _dict = new Dictionary<string, dynamic>
            {
                { "d0", condense ? Services.SingleOrSeveral(_d0) : _d0 },
                {"d1", condense ? Services.SingleOrSeveral(_d1) : _d1 }
            };
            return _dict;
        }

        /// <summary>
        /// Identical to AddByGroup except that the file path is passed to FixedParameterFile as its
        /// second argument.
        /// </summary>
        [NodeCategory("Create")]
        [MultiReturn(new[] { "d0", "d1" })]
        public static Dictionary<string, dynamic> AddByFile([DefaultArgument("null")]List<Revit.Application.Document> document, string file, List<string> groupName, List<dynamic> group, [DefaultArgument("null")]List<bool> instance, [DefaultArgument("null")]List<bool> vary, [DefaultArgument("null")]List<RevitElements.Category> category, bool condense = true)
        {
            string _query = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";

            int l = groupName.Count;
            // Same expansion rule as AddByGroup: null or a single false becomes one false per
            // group name.
            if (instance == null || ((instance.Count == 1) && (!instance[0])))
            {
                instance = Enumerable.Repeat(false, l).ToList();
            }
            if (vary == null || ((vary.Count == 1) && (!vary[0])))
            {
                vary = Enumerable.Repeat(false, l).ToList();
            }

            IList[] _listsToCompare = { groupName, group, instance, vary };
            if (!_listsToCompare.All(list => list.Count == _listsToCompare[0].Count))
            {
                throw new ArgumentException(OrchidBase.InvalidKeysLenghtErrorMessage + " Length of groupName, group, instance, and vary must be the same");

            }

            List<Revit.Application.Document> _docs = document;
            if (document == null)
            {
                _docs = new List<Revit.Application.Document>();
                _docs.Add(Revit.Application.Document.Current);
            }

            List<dynamic> _groupTypes = group.Select<object, object>(x => x.GetType() == typeof(BuiltInParameterGroup) ? x : Specimens.PGtoGroupType((string)x)).OfType<dynamic>().ToList();

            List<dynamic> _d0 = new List<dynamic>();
            List<dynamic> _d1 = new List<dynamic>();
            foreach (Revit.Application.Document d in _docs)
            {
                // The file path is the only argument that differs from the AddByGroup call.
                List<dynamic> _dd = ParameterServices.FixedParameterFile(d.ToRevitType(), file, null, groupName, _groupTypes, instance, vary, category, false, _query);
                _d0.Add(_dd[0]);
                _d1.Add(_dd[1]);
            }
            Dictionary<string, dynamic> _dict = new Dictionary<string, dynamic>
            {
                { "d0", condense ? Services.SingleOrSeveral(_d0) : _d0 },
                {"d1", condense ? Services.SingleOrSeveral(_d1) : _d1 }
            };
            return _dict;
        }

        /// <summary>
        /// Adds two fixed parameters in the PG_IFC group to each document: "IFC Properties" as
        /// instance and "IFC Type Properties" as type. Only the first entry of each service result
        /// is returned.
        /// </summary>
        public static dynamic AddIFC(
            [DefaultArgument("null")]List<Revit.Application.Document> document,
            [DefaultArgument("null")]List<RevitElements.Category> category,
            bool condense = true)
        {
            string _query = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";

            dynamic _group = Specimens.PGtoGroupType("PG_IFC");
            List<Revit.Application.Document> _docs = document;
            if (document == null)
            {
                _docs = new List<Revit.Application.Document>();
                _docs.Add(Revit.Application.Document.Current);
            }

            // The four lists are parallel: index 0 is the instance parameter and index 1 the type
            // parameter, neither varying by group.
            List<string> n = new List<string>{ "IFC Properties", "IFC Type Properties" };
            List<dynamic> g = new List<dynamic> { _group, _group };
            List<bool> i = new List<bool> { true, false };
            List<bool> v = new List<bool> { false, false };

            List<dynamic> _d0 = new List<dynamic>();
            foreach (Revit.Application.Document d in _docs)
            {
                // Passes true as the tenth argument, unlike AddByGroup and AddByFile.
                List<dynamic> _dd = ParameterServices.FixedParameterFile(d.ToRevitType(), null, null, n, g, i, v, category, true, _query);
                _d0.Add(_dd[0]);
            }
            return condense ? Services.SingleOrSeveral(_d0) : _d0;
        }
        #endregion

        #region Query
        /// <summary>
        /// No instances are needed, because every member is static.
        /// </summary>
        private SharedParameter() { }

        /// <summary>
        /// Resolves the path, makes it the application's shared parameter file and opens it. Throws
        /// when neither the given path nor the current setting names an existing file.
        /// </summary>
        private static DefinitionFile SharedParameterFile(string file, string transactionName)
        {
            Document _doc = Common.Document.InitProjectDocument();

            if (file != null)
            {
                // Expands environment variables, so a path such as "%USERPROFILE%\params.txt"
                // points into the user's profile folder.
                file = Environment.ExpandEnvironmentVariables(file);
            }
            // A null file falls back to the filename already set in the application.
            string _path = file ?? _doc.Application.SharedParametersFilename;
            if (_path == null || !File.Exists(_path))
            {
                throw new Exception(DynamoBase.NoSharedParameterFileFound);
            }

            // The filename change is wrapped in the transaction helpers under the caller's label.
            Services.TransactionEnsure(_doc, transactionName);
            //Set the shared parameter file
            _doc.Application.SharedParametersFilename = _path;
            Services.TransactionClose();

            // Opens whatever file the application now points to, which is the path just set.
            return _doc.Application.OpenSharedParameterFile();
        }

        /// <summary>
        /// Reads the current setting without opening or checking the file.
        /// </summary>
        [NodeCategory("Query")]
        public static string GetFile()
        {
            Document _doc = Common.Document.InitProjectDocument();

            return _doc.Application.SharedParametersFilename;
        }

        /// <summary>
        /// Returns one entry per group in the file: d0 group names, then d1 to d4 as per-group
        /// lists of parameter names, types, wrapped definitions and GUID strings, all in the same
        /// order.
        /// </summary>
        [NodeCategory("Query")]
        [MultiReturn(new[] { "d0", "d1", "d2", "d3", "d4" })]
        public static Dictionary<string, dynamic> ByFile([DefaultArgument("null")]string file)
        {
            string _query = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";

            var _definitionFile = SharedParameterFile(file, _query);
            // These are deferred LINQ queries, so the definition file is enumerated when the
            // results are consumed, not here.
            var _groups = _definitionFile.Groups.Select(x => x);
            var _defs = _groups.Select(x => x.Definitions);
            var _names = _groups.Select(x => x.Name);
            var _parameterNames = _defs.Select(x => x.Select(y => y.Name));
            var _types = _defs.Select(x => x.Select(y => y.ParameterType));
            // Wraps each Revit definition in this project's Definition type with the flag set to
            // true.
            var _definition = _defs.Select(x => x.Select(y => new Definition(true, y)));
            // The cast assumes every definition read from a shared parameter file is an
            // ExternalDefinition, which is what carries the GUID and owner group.
            var _guids = _defs.Select(x => x.Select(y => ((ExternalDefinition)y).GUID.ToString()));

            return new Dictionary<string, dynamic>
            {
                {"d0", _names },
                {"d1", _parameterNames },
                {"d2", _types },
                {"d3", _definition },
                {"d4", _guids }
            };
        }

        /// <summary>
        /// Sets and opens the file, then returns the filename the opened DefinitionFile reports.
        /// </summary>
        public static string SetFile([DefaultArgument("null")]string file)
        {
            string _query = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";

            return SharedParameterFile(file, _query).Filename;
        }

        /// <summary>
        /// Flattens all definitions in file order into parallel lists, groups them by parameter
        /// type, and within each type groups them by owner group name.
        /// </summary>
        [MultiReturn(new[] { "d0", "d1", "d2", "d3", "d4" })]
        public static Dictionary<string, dynamic> GroupByTypeAndGroupName([DefaultArgument("null")]string file)
        {
            string _query = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";

            var _definitionFile = SharedParameterFile(file, _query);
            var _groups = _definitionFile.Groups.Select(x => x);
            var _defs = _groups.Select(x => x.Definitions);
            var _types = _defs.SelectMany(x => x.Select(y => y.ParameterType));
            var _ngroups = _defs.SelectMany(x => x.Select(y => ((ExternalDefinition)y).OwnerGroup.Name)).ToList();
            var _names = _defs.SelectMany(x => x.Select(y => y.Name)).ToList();
            var _definition = _defs.SelectMany(x => x.Select(y => new Definition(true, y))).ToList();
            var _guids = _defs.SelectMany(x => x.Select(y => ((ExternalDefinition)y).GUID.ToString())).ToList();

            // Joins the parallel lists by index i, so every list must come from the same
            // flattening order.
            var _tgrouped = _types.Select((type, i) => new { type, group = _ngroups[i], name = _names[i], def = _definition[i], guid = _guids[i] })
                .GroupBy(x => x.type)
                .Select(x => x.GroupBy(y => y.group));
            // Distinct and GroupBy both keep first-seen order, so d0 lines up with the outer level
            // of d1 to d4. For types [Length, Text, Length] in groups [A, A, B], d0 is [Length,
            // Text], d1 is [[A, B], [A]] and d2 is [[[n1], [n3]], [[n2]]].
            var _distinctTypes = _types.Distinct();

            // Each inner group holds a single group name, so Distinct reduces it to one name and
            // the result is a flat list of group names per type.
            var _distinctGroups = _tgrouped.Select(x => x.SelectMany(y => y.Select(z => z.group).Distinct()));
            var _definitions = _tgrouped.Select(x => x.Select(y => y.Select(z => z.def)));
            var _names_ = _tgrouped.Select(x => x.Select(y => y.Select(z => z.name)));
            var _guids_ = _tgrouped.Select(x => x.Select(y => y.Select(z => z.guid)));

            return new Dictionary<string, dynamic>
            {
                {"d0", _distinctTypes },
                {"d1", _distinctGroups },
                { "d2", _names_ },
                {"d3", _definitions },
                {"d4", _guids_ }
            };
        }

        /// <summary>
        /// Keeps the file's group order and splits each group's definitions by parameter type.
        /// Returns d0 as the group names and d1 to d4 nested as group, then type, then parameter.
        /// </summary>
        [MultiReturn(new[] { "d0", "d1", "d2", "d3", "d4" })]
        public static Dictionary<string, dynamic> GroupByGroupNameAndType([DefaultArgument("null")]string file)
        {
            string _query = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";

            var _definitionFile = SharedParameterFile(file, _query);
            var _groups = _definitionFile.Groups.Select(x => x);
            var _ngroups = _groups.Select(x => x.Name);
            // GroupBy keeps the order in which each type is first seen within a group.
            var _tgrouped = _groups
                .Select(x => x.Definitions)
                .Select(x => x.GroupBy(y => y.ParameterType));

            // The type is repeated once per parameter rather than once per type, e.g. a group
            // holding Length, Text, Length gives [[Length, Length], [Text]].
            var _parameterTypes = _tgrouped.Select(x => x.Select(y => y.Select(z => z.ParameterType)));
            var _names = _tgrouped.Select(x => x.Select(y => y.Select(z => z.Name)));
            var _definitions = _tgrouped.Select(x => x.Select(y => y.Select(z => new Definition(true, z))));
            var _guids = _tgrouped.Select(x => x.Select(y => y.Select(z => ((ExternalDefinition)z).GUID.ToString())));

            return new Dictionary<string, dynamic>
            {
                {"d0", _ngroups },
                {"d1", _parameterTypes },
                { "d2", _names },
                {"d3", _definitions },
                { "d4", _guids }
            };
        }
        #endregion
    }
}
