/*
 * Reads, writes and binds Revit parameters for the library's Dynamo nodes. GetParameters and
 * GetParameterValue turn element parameters into Dynamo objects, and SetParameterValue writes
 * values back by storage type, scaling doubles by unit factors from Specimens. The three binding
 * methods, ExternalParameter, EditableParameterFile and FixedParameterFile, follow one sequence:
 * reject family documents, open a transaction, point the application at a shared parameter file,
 * resolve definition groups and definitions, bind each definition to a category set, then close
 * the transaction. PresetParameterFile returns the shared parameter file that was active before,
 * so ResetParameterFile can restore it, because that filename is held by the application rather
 * than by a document.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using Orchid.Internals;
using Orchid.RevitProject.Categories;
using Orchid.Notifications;

using Autodesk.DesignScript.Runtime;
using Autodesk.Revit.DB;

namespace Orchid.RevitProject.Parameters
{
    /// <summary>
    /// Hidden from the Dynamo node library by the attribute; it holds only static helpers, reached
    /// through the class name.
    /// </summary>
    [IsVisibleInDynamoLibrary(false)]
	internal class ParameterServices
	{
		/// <summary>
        /// Verify if document IsFamilyDocument.
        /// Throw exceptions if it is.
        /// </summary>
        /// <param name="document">Document</param>
        private static void VerifyIsProject(Document document)
        {
            // Each binding method calls this first, so a family document is rejected before any
            // transaction is opened or any shared parameter file is changed.
            if (document.IsFamilyDocument)
            {
                throw new Exception(OrchidBase.NotRevitFamily);
            }
        }
        
        /// <summary>
        /// Get parameters from element
        /// </summary>
        /// <param name="id">Element ID</param>
        /// <returns name="parameters">Element Parameters</returns>
        internal static System.Collections.IEnumerable GetParameters(Autodesk.Revit.DB.ElementId id)
        {
            // The element is resolved in the document returned by InitGenericDocument, so the id
            // must belong to that document.
            Document doc = Orchid.RevitProject.Common.Document.InitGenericDocument();

            // An invalid id yields null rather than an empty sequence, so callers have to check
            // for null.
            if (id != Autodesk.Revit.DB.ElementId.InvalidElementId)
            {
                Autodesk.Revit.DB.Element ele = doc.GetElement(id);
                IEnumerable<Revit.Elements.Parameter> parameters = null;

                try
                {
                    // First choice: wrap the element as a Dynamo element and sort its wrapped
                    // parameters by name.
                    Revit.Elements.Element element = Internals.Convert.ToDynamoType(ele);
                    parameters = element.Parameters.OrderBy(x => x.Name);
                }
                catch (System.Exception)
                {
                    // Fallback used when the element cannot be wrapped: read the raw Revit
                    // parameters, drop any without a definition because the sort key needs
                    // Definition.Name, and wrap each one individually. Both branches build lazy
                    // LINQ queries, so the sorting and per-parameter conversion run only when the
                    // caller enumerates the result, outside this try block.
                    parameters = ele.Parameters.OfType<Autodesk.Revit.DB.Parameter>().Where(x => x.Definition != null).OrderBy(x => x.Definition.Name).Select(x => Internals.Convert.ToDynamoType(x));
                }
                return parameters;
            }
            return null;
        }

        #region GetParameterValue
        /// <summary>
        /// Get the value from parameter
        /// </summary>
        /// <param name="parameter">Revit parameter</param>
        /// <param name="document">Document</param>
        /// <returns name="element">Parameter value</returns>
        internal static object GetParameterValue(Autodesk.Revit.DB.Parameter parameter, Document document = null)
        {
            object element = null;

            switch (parameter.StorageType)
            {
                case (StorageType.ElementId):
                    // For linked documents and files with the .rte extension, the document is
                    // passed along with the id so the conversion resolves the id in that document.
                    // Otherwise the conversion receives the id alone.
                    if (document != null && (document.IsLinked || System.IO.Path.GetExtension(document.PathName) == ".rte"))
                    {
                        element = Internals.Convert.ToDynamoType(parameter.AsElementId(), document);
                    }
                    else
                    {
                        element = Internals.Convert.ToDynamoType(parameter.AsElementId());
                    }
                    break;

                case (StorageType.Integer):
                    // Integer storage is returned without conversion.
                    element = parameter.AsInteger();

                    break;

                case (StorageType.Double):
                    // Revit stores doubles in internal units. The value is multiplied by the
                    // factor that Specimens.FromInternalUnits gives for this definition; for
                    // example, a factor of 2 turns a stored 1.5 into 3.
                    element = parameter.AsDouble() * Specimens.FromInternalUnits(parameter.Definition);

                    break;

                case (StorageType.String):
                    element = parameter.AsString();
                    break;

                default:
                    // Any other storage type, such as None, is rejected, and the parameter is
                    // included in the message.
                    throw new Exception(string.Format(DynamoBase.ParameterWithoutStorageType, parameter));
            }
            return element;
        }
        #endregion

        #region SetParameterValue
        /// <summary>
        /// Assign value for parameter
        /// </summary>
        /// <param name="parameter">Parameter</param>
        /// <param name="value">Value</param>
        internal static void SetParameterValue(Autodesk.Revit.DB.Parameter parameter, object value)
        {
            // Mirror of GetParameterValue: the value is converted to match the parameter's storage
            // type. Storage types without a case here leave the parameter unchanged, and no
            // exception is raised.
            switch (parameter.StorageType)
            {
                case (StorageType.ElementId):
                    // For ElementId storage the value must be a Dynamo element; the id of the
                    // Revit element it wraps is stored.
                    Revit.Elements.Element element = value as Revit.Elements.Element;
                    parameter.Set(element.InternalElement.Id);
                    break;

                case (StorageType.Integer):
                    // Convert.ToInt32 accepts numbers, booleans and numeric strings. Fractional
                    // doubles are rounded to the nearest even integer on ties, so 2.5 becomes 2
                    // and 3.5 becomes 4.
                    parameter.Set(System.Convert.ToInt32(value));
                    break;

                case (StorageType.Double):
                    // Inverse of the read path: the value in user units is multiplied by the
                    // Specimens.ToInternalUnits factor before it is stored. For example, a factor
                    // of 0.5 turns 3 into 1.5.
                    double doubleValue = System.Convert.ToDouble(value) * Specimens.ToInternalUnits(parameter.Definition);
                    parameter.Set(doubleValue);
                    break;

                case (StorageType.String):
                    parameter.Set(System.Convert.ToString(value));
                    break;
            }
        }
        #endregion

        #region Shared Parameter
        #region SharedParameterFile
        /// <summary>
        /// Set preset parameter temp file if embedded or a new file if global
        /// </summary>
        /// <param name="document">Document</param>
        /// <param name="embedded">Type True if wants to use embedded parameters or False if not</param>
        /// <param name="file">Revit-addition shared parameter file</param>
        /// <returns></returns>
        private static string PresetParameterFile(Document document, bool embedded, string file = null)
        {
            // Captured before any change so the caller can restore it later through
            // ResetParameterFile. It may be null when no file is configured.
            string documentSharedParameterFile = document.Application.SharedParametersFilename;

            // Without the embedded option or an explicit file, the currently configured file is
            // used as it is, so it has to exist on disk.
            if (!embedded && file == null)
            {
                if (documentSharedParameterFile == null || !System.IO.File.Exists(documentSharedParameterFile))
                {
                    throw new Exception(DynamoBase.NoSharedParameterFileFound);
                }
            }

            // The embedded option takes precedence over an explicit file: when both are given, the
            // file argument is ignored.
            if (embedded)
            {
                string embeddedResource = "Orchid.Internals.SharedParameters.txt";
                string temporaryFile = System.IO.Path.GetTempFileName();
                using (System.IO.File.Create(temporaryFile)) { } //Must close the stream in order to work on the file
                // The embedded resource is copied into the temporary file, and the application is
                // pointed at that copy for the rest of the operation.
                Services.GetEmbeddedResourceFile(temporaryFile, embeddedResource);
                document.Application.SharedParametersFilename = temporaryFile;
            }
            else if (file != null)
            {
                // Environment variables in the path, written like %NAME%, are expanded before the
                // existence check.
                file = System.Environment.ExpandEnvironmentVariables(file);

                if (!System.IO.File.Exists(file))
                {
                    throw new Exception(DynamoBase.NoSharedParameterFileFound);
                }
                document.Application.SharedParametersFilename = file;
            }

            // The returned value is the file that was active on entry, not the one set above.
            return documentSharedParameterFile;
        }

        /// <summary>
        /// Reset preset parameter file
        /// </summary>
        /// <param name="document">Document</param>
        /// <param name="presetFile">File</param>
        private static void ResetParameterFile(Document document, string presetFile = null)
        {
            // A non-empty previous file is restored only if it still exists. Otherwise the
            // exception propagates and the application keeps the file set by PresetParameterFile.
            if (!string.IsNullOrEmpty(presetFile))
            {
                if (!System.IO.File.Exists(presetFile))
                {
                    throw new Exception(DynamoBase.NoSharedParameterFileFound);
                }
                document.Application.SharedParametersFilename = presetFile;
            }
            else
            {
                // When there was no previous file, the setting is cleared instead of being left on
                // the file used for binding.
                document.Application.SharedParametersFilename = null;
            }
        }
        #endregion

        #region Definitions & Groups
        /// <summary>
        /// Get or create a SharedParameterGroup
        /// </summary>
        /// <param name="document">ActiveDocument</param>
        /// <param name="groupName">Group Name</param>
        /// <param name="create">Create Group</param>
        /// <returns name="DefinitionGroup">Definitions Group</returns>
        internal static IEnumerable<DefinitionGroup> GetDefinitionGroups(Document document, IEnumerable<string> groupName, bool create)
        {
            // Open the shared parameter file
            DefinitionFile definitionFile = document.Application.OpenSharedParameterFile();

            // Get the group from the file with the correct name, or create it if it doesn't exist
            DefinitionGroups definitionGroups = definitionFile.Groups;

            // ToList decides which names are missing before any group is created, so creation does
            // not run while the filter is still enumerating. With create set to false, the first
            // missing name aborts the call with its name in the message.
            groupName.Where(x => definitionGroups[x] == null).ToList().ForEach(x =>
            {
                if (create)
                {
                    definitionGroups.Create(x);
                }
                else
                {
                    throw new Exception($"\"{x}\" {OrchidBase.NoSharedParameterGroupFound}");
                }
            });

            // The returned sequence is lazy: it has one entry per requested name, in the same
            // order, and looks each group up again whenever it is enumerated.
            return groupName.Select(x => definitionGroups[x]);
        }

        /// <summary>
        /// Resolves the named definitions in a group and, when create is true, creates missing ones
        /// of the given type. Returns a two-element array holding the found definitions and a list
        /// of names that were missing and not created; callers unpack it with First and Last. A
        /// null name list returns every definition in the group together with an empty missing
        /// list. With names A and B, where only A exists and create is false, the result is [A] and
        /// [B].
        /// </summary>
        private static object[] GetDefinitions(IEnumerable<string> parameterName, DefinitionGroup definitionGroups, dynamic type, string tooltip, bool create)
        {
            Autodesk.Revit.DB.Definitions definition = definitionGroups.Definitions;
            IEnumerable<Autodesk.Revit.DB.Definition> definitionValues = null;

            List<string> missingDefinition = new List<string>();

            if (parameterName != null)
            {
                parameterName.Where(x => definition[x] == null).ToList().ForEach(x =>
                {
                    if (create)
                    {
                        // Because type is dynamic, the matching ExternalDefinitionCreationOptions
                        // constructor overload is chosen at run time from the value passed in.
                        Autodesk.Revit.DB.ExternalDefinitionCreationOptions para = new Autodesk.Revit.DB.ExternalDefinitionCreationOptions(x, type);
                        if (tooltip != null)
                        {
                            para.Description = tooltip;
                        }
                        definition.Create(para);
                    }
                    else
                    {
                        missingDefinition.Add(x);
                    }
                });
                // This query is lazy, so the lookups run when the caller enumerates and find the
                // definitions created above. Names that are still missing are filtered out instead
                // of being returned as null.
                definitionValues = parameterName.Select(x => definition[x]).Where(x => x != null);
            }
            else
            {
                definitionValues = definition;
            }
            return new object[] { definitionValues, missingDefinition };
        }

        /// <summary>
        /// Verify if parameter in active document exist
        /// </summary>
        /// <param definition="doc">Document</param>
        /// <param definition="name">Parameter name</param>
        /// <returns name="definition">Definition</returns>
        private static Autodesk.Revit.DB.Definition ParameterExist(Document document, string name)
        {
            // Scans the document's binding map for the first definition key whose name matches
            // exactly, stopping as soon as one is found. Matching is by name only, not by GUID,
            // and null means nothing is bound under that name yet.
            DefinitionBindingMapIterator iterator = document.ParameterBindings.ForwardIterator();
            Autodesk.Revit.DB.Definition definition = null;
            iterator.Reset();
            while (definition == null && iterator.MoveNext())
            {
                if (iterator.Key.Name == name) definition = iterator.Key;
            }
            if (definition != null)
            {
                return definition;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Allow vary between Groups
        /// </summary>
        /// <param name="document">Document</param>
        /// <param name="definition">Definition</param>
        /// <param name="spe">Shared Parameter Element</param>
        /// <returns name="definition">Definition</returns>
        private static Autodesk.Revit.DB.Definition VaryBetweenGroups(Document document, Autodesk.Revit.DB.SharedParameterElement spe, Autodesk.Revit.DB.Definition definition, bool vary)
        {
            try
            {
                // Tries to set the vary-between-groups flag on the definition held by the shared
                // parameter element. If any step fails, the exception is swallowed and the
                // definition passed in is returned unchanged.
                Autodesk.Revit.DB.InternalDefinition internalDef = spe.GetDefinition();
                internalDef.SetAllowVaryBetweenGroups(document, vary);
                definition = internalDef;
            }
            catch (System.Exception)
            {
            }
            return definition;
        }
        #endregion

        /// <summary>
        /// Assign value to parameter
        /// </summary>
        /// <param name="document">Document</param>
        /// <param name="parameterName">Parameter name</param>
        /// <param name="type">Type</param>
        /// <param name="group">Parameter group</param>
        /// <param name="tooltip">Parameter tooltip</param>
        /// <param name="instance">Instance or type</param>
        /// <param name="vary">Vary between Groups</param>
        /// <param name="category">Categories</param>
        /// <param name="embedded">Type True if wants to use embedded parameters or False if not</param>
        /// <param name="transactionName">opt.</param>
        /// <returns name="SharedParameterElement">SharedParameterElement list</returns>
        internal static List<object> ExternalParameter(
            Document document,
            List<string> parameterName,
            object type,
            dynamic group,
            string tooltip,
            bool instance,
            bool vary,
            List<Revit.Elements.Category> category,
            bool embedded,
            string transactionName)
        {
            // Order matters: the project check comes before the transaction opens, and the shared
            // parameter file is switched inside the transaction and restored before it closes.
            VerifyIsProject(document);

            Services.TransactionEnsure(document, transactionName);
            string documentSharedParameterFile = PresetParameterFile(document, embedded);

            // This path always reads the group named Dynamo, which must already exist in the
            // chosen file because groups are not created here. Missing parameter names in it are
            // created with the given type and tooltip.
            string[] groupName = { "Dynamo" };
            DefinitionGroup definitionGroup = GetDefinitionGroups(document, groupName, false).First();
            IEnumerable<Autodesk.Revit.DB.Definition> definitions = GetDefinitions(parameterName, definitionGroup, type, tooltip, true).First() as IEnumerable<Autodesk.Revit.DB.Definition>;

            // A null or empty category list binds the parameters to every category returned by
            // AllCategories.
            Autodesk.Revit.DB.CategorySet categories = (category != null && category.Any()) ? Orchid.RevitProject.Categories.Category.ToCategorySet(document, category) : Orchid.RevitProject.Categories.Category.AllCategories(document);

            List<dynamic> SharedParameterElements = new List<dynamic>();

            foreach (Autodesk.Revit.DB.Definition parameter in definitions)
            {
                // The external definition is fetched again by name from the group so that its GUID
                // can be used for the lookup after binding.
                ExternalDefinition externalDefinition = definitionGroup.Definitions[parameter.Name] as ExternalDefinition;
                // If a binding with the same name already exists, it is replaced through ReInsert.
                // Otherwise the definition is inserted under the given parameter group.
                Autodesk.Revit.DB.Definition definition = ParameterExist(document, parameter.Name);
                SharedParameterElement spe;

                try
                {
                    Autodesk.Revit.DB.Binding defBinding;
	    			// A type binding attaches the parameter to element types, and an instance
	    			// binding attaches it to individual elements.
	    			if (!instance)
	    	 			defBinding = document.Application.Create.NewTypeBinding(categories);
	    			else
	    				defBinding = document.Application.Create.NewInstanceBinding(categories);

	    			if (definition != null)
                    {
                        document.ParameterBindings.ReInsert(definition, defBinding);
                    }
                    else
                    {
                        document.ParameterBindings.Insert(externalDefinition, defBinding, group);
                    }

                    // The shared parameter element is found by the external definition's GUID once
                    // the binding exists.
                    spe = SharedParameterElement.Lookup(document, externalDefinition.GUID);
                    
                    // Vary between groups is set only for instance bindings, so type bindings skip
                    // it.
                    if (instance)
                    {
                        definition = VaryBetweenGroups(document, spe, definition, vary);
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            
                SharedParameterElements.Add(Internals.Convert.ToDynamoType(spe));
            }

            // The previous shared parameter file is restored before the transaction is closed.
            ResetParameterFile(document, documentSharedParameterFile);
            Services.TransactionClose();
            return SharedParameterElements;
        }

        /// <summary>
        /// Assign editable parameter to a family or project
        /// </summary>
        /// <param name="document">Document</param>
        /// <param name="Parameter name">Parameter name</param>
        /// <param name="Group Name">Group name</param>
        /// <param name="Type">Type</param>
        /// <param name="Parameter Group">Parameter group</param>
        /// <param name="Instance">Instance or type</param>
        /// <param name="Category">Categories</param>
        /// <param name="Vary">Vary Between Groups</param>
        /// <param name="create">Create if the group don't exist</param>
        /// <param name="transactionName">opt.</param>
        /// <returns name="SharedParameterElement">SharedParameterElement list</returns>
        internal static List<object> EditableParameterFile(
            Document document,
            List<string> parameterName,
            string groupName,
            object type,
            dynamic group,
            string tooltip,
            bool instance,
            bool vary,
            List<Revit.Elements.Category> category,
            bool create,
            string transactionName)
        {
            // Same sequence as ExternalParameter, except that the caller chooses the group name,
            // and create controls whether both groups and definitions are created.
            VerifyIsProject(document);

            Services.TransactionEnsure(document, transactionName);
            // With embedded false and no file, this only checks that the application's current
            // shared parameter file exists. That file is used without being switched, so nothing
            // needs to be restored afterwards.
            PresetParameterFile(document, false);

            string[] groupNameValue = { groupName };
            DefinitionGroup definitionGroup = GetDefinitionGroups(document, groupNameValue, create).First();
            var values = GetDefinitions(parameterName, definitionGroup, type, tooltip, create);
            IEnumerable<Autodesk.Revit.DB.Definition> definitions = values.First() as IEnumerable<Autodesk.Revit.DB.Definition>;
            // Names that were neither found nor created are collected here and reported only after
            // binding.
            List<string> missingDefinition = values.Last() as List<string>;

            Autodesk.Revit.DB.CategorySet categories = (category != null && category.Any()) ? Orchid.RevitProject.Categories.Category.ToCategorySet(document, category) : Orchid.RevitProject.Categories.Category.AllCategories(document);

            List<dynamic> SharedParameterElements = new List<dynamic>();

            foreach (Autodesk.Revit.DB.Definition parameter in definitions)
            {
                ExternalDefinition externalDefinition = definitionGroup.Definitions[parameter.Name] as ExternalDefinition;
                Autodesk.Revit.DB.Definition definition = ParameterExist(document, parameter.Name);
                SharedParameterElement spe;
                
                try
                {
                    Autodesk.Revit.DB.Binding defBinding;
	    			if (!instance)
	    	 			defBinding = document.Application.Create.NewTypeBinding(categories);
	    			else
	    				defBinding = document.Application.Create.NewInstanceBinding(categories);

	    			if (definition != null)
                    {
                        document.ParameterBindings.ReInsert(definition, defBinding);
                    }
                    else
                    {
                        document.ParameterBindings.Insert(externalDefinition, defBinding, group);
                    }

                    spe = SharedParameterElement.Lookup(document, externalDefinition.GUID);

                    if (instance)
                    {
                        definition = VaryBetweenGroups(document, spe, definition, vary);
                    }
                }
                catch (Exception)
                {
                    throw;
                }
                SharedParameterElements.Add(Internals.Convert.ToDynamoType(spe));
            }

            Services.TransactionClose();

            // The exception is raised after TransactionClose, so every found name has already been
            // bound when the missing ones are reported. With create set to true this list is
            // always empty.
            if (missingDefinition.Count > 0)
            {
                string missing = string.Join(", ", missingDefinition.ToArray());
                throw new Exception($"\"{missing}\" {OrchidBase.NoSharedParameterFound}");
            }
            return SharedParameterElements;
        }

        /// <summary>
        /// Assign value to parameter defined in a file list
        /// </summary>
        /// <param name="Document">Document</param>
        /// <param name="File">File</param>
        /// <param name="Parameter Name">Parameter Name</param>
        /// <param name="Group Name">Group Name</param>
        /// <param name="Parameter Group">Parameter Group</param>
        /// <param name="Vary Between Groups">Vary Between Groups</param>
        /// <param name="embedded">Type True if wants to use embedded parameters or False if not</param>
        /// <param name="transactionName">opt.</param>
        /// <returns name="List">List and missing parameters</returns>
        internal static List<object> FixedParameterFile(
            Document document,
            string file,
            List<string> parameterName,
            List<string> groupName,
            List<dynamic> group,
            List<bool> instance,
            List<bool> vary,
            List<Revit.Elements.Category> category,
            bool embedded,
            string transactionName)
        {
            VerifyIsProject(document);

            Services.TransactionEnsure(document, transactionName);
            // An explicit file is used only when embedded is false, as PresetParameterFile
            // decides.
            string documentSharedParameterFile = PresetParameterFile(document, embedded, file);

            // Every named group must exist, because none are created here.
            IEnumerable<DefinitionGroup> definitionGroup = GetDefinitionGroups(document, groupName, false);
            // Lazy projection of the group names, returned alongside the results.
            IEnumerable<string> groupBase = definitionGroup.Select(x => x.Name);

            Autodesk.Revit.DB.CategorySet categories = (category != null && category.Any()) ? Orchid.RevitProject.Categories.Category.ToCategorySet(document, category) : Orchid.RevitProject.Categories.Category.AllCategories(document);

            // groupIndex is the position of the current group in groupName. It selects the
            // matching entries from instance, group and vary, so those lists are read in the same
            // order as the group names.
            int groupIndex = 0;
            List<dynamic> parameterValue = new List<dynamic>();
            List<dynamic> missingDefinition = new List<dynamic>();

            foreach (DefinitionGroup group_ in definitionGroup)
            {
                // Definitions are never created here. Each group's missing names are joined into
                // one string; for example, if group G1 is missing A and B and group G2 is missing
                // C, the final message lists "A, B, C".
                var values = GetDefinitions(parameterName, group_, null, null, false);

                IEnumerable<Autodesk.Revit.DB.Definition> definitions = values.First() as IEnumerable<Autodesk.Revit.DB.Definition>;
                List<string> missing = values.Last() as List<string>;

                if (missing.Count > 0)
                {
                    missingDefinition.Add(string.Join(", ", missing));
                }

                List<dynamic> parametersGroup = new List<dynamic>();

                // The same list of parameter names is looked up in every group.
                foreach (Autodesk.Revit.DB.Definition parameter in definitions)
                {
                    ExternalDefinition externalDefinition = group_.Definitions[parameter.Name] as ExternalDefinition;
                    Autodesk.Revit.DB.Definition definition = ParameterExist(document, parameter.Name);
                    SharedParameterElement spe;

                    try
                    {
                        Autodesk.Revit.DB.Binding defBinding = null;
                        if (instance != null)
                        {
                            if (!instance[groupIndex])
                                defBinding = document.Application.Create.NewTypeBinding(categories);
                            else
                                defBinding = document.Application.Create.NewInstanceBinding(categories);
                        }
                        
                        if (definition != null)
                        {
                            document.ParameterBindings.ReInsert(definition, defBinding);
                        }
                        else
                        {
                            // The parameter group used for insertion is also taken from the group
                            // list by the same index.
                            document.ParameterBindings.Insert(externalDefinition, defBinding, group[groupIndex]);
                        }

                        spe = SharedParameterElement.Lookup(document, externalDefinition.GUID);

                        if (instance[groupIndex])
                        {
                            // If vary has no entry at this index, the lookup throws, the exception
                            // is swallowed, and the default of false is used.
                            bool allowVary = false;
                            try
                            {
                                allowVary = vary[groupIndex];
                            }
                            catch (Exception)
                            {
                            }

                            definition = VaryBetweenGroups(document, spe, definition, allowVary);
                        }
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                    parametersGroup.Add(Internals.Convert.ToDynamoType(spe));
                }
                // One inner list per definition group, in group order.
                parameterValue.Add(parametersGroup);
                groupIndex += 1;
                if (embedded)
                {
                    // When the embedded file is used, each definition group is disposed after its
                    // parameters are bound.
                    group_.Dispose();
                }
            }

            ResetParameterFile(document, documentSharedParameterFile);
            Services.TransactionClose();

            // Missing names are reported only after the file has been restored and the transaction
            // closed.
            if (missingDefinition.Count > 0)
            {
                string missing = string.Join(", ", missingDefinition.ToArray());
                throw new Exception($"\"{missing}\" {OrchidBase.NoSharedParameterFound}");
            }
            // The result pairs the per-group lists of shared parameter elements with the group
            // names, as [lists, names].
            List<dynamic> result = new List<dynamic>() { parameterValue, groupBase };
            return result;
        }
        #endregion
    }
}
