using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Orchid.Internals;
using Orchid.Notifications;
using Orchid.Resources;
using Autodesk.DesignScript.Runtime;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Lighting;
using System.Runtime.CompilerServices;
using File = System.IO.File;

namespace Orchid.RevitFamily
{
    /// <summary>
    /// RevitFamily.Services provides access to many
    /// services that allow you to edit a family. You should ONLY
    /// use this if you understand how Revit works.
    /// These methods only apply to families — you will get errors 
    /// if your input document is not a family.
    /// 
    /// Take the following steps to create a new parameter in a
    /// family and load it into a project:
    /// [0] Open the family, starting with an Open Document Node.
    ///  O-> [1] Check for a Shared Parameter File.
    ///  O-> [2] Check for proper definition group(s).
    ///   O-> [3] Check for un-ready definitions, create if needed
    ///  O<- [4] Check for all parameters, create if needed
    ///  O<- [5] Check for missing parameters from family
    ///   O<- [6] Load Defaults or New Values
    ///  O<- [7] Save as a new RFA, overwriting existing
    ///   O<- [8] Move to Project as a Geometry Element
    /// </summary>
    [IsVisibleInDynamoLibrary(false)] 
    internal class FamilyServices
    {
        /// <summary>
        /// Placeholder name a parameter holds only between two steps of EditFamilyParameter. It
        /// must not match any real parameter name in the family.
        /// </summary>
        private static string _tempName = "IfThisIsVisibleThenSomethingWentWrongPleaseRollback";

        #region Privates
        /// <summary>
        /// Verify the Input Document is a Family
        /// </summary>
        /// <param name="document">Current Document INPUT</param>
        private static void VerifyIsFamily(Document document)
        {
            if (!document.IsFamilyDocument)
                throw new Exception(OrchidBase.NotRevitFamily);
        }
        /// <summary>
        /// Verify Family is a light
        /// </summary>
        /// <param name="document">Current Document INPUT</param>
        internal static void VerifyIsLightingFixtures(Document document)
        {
            // Compares the family category id with the built-in Lighting Fixtures value.
            if (document.OwnerFamily.FamilyCategory.Id.IntegerValue != (int)BuiltInCategory.OST_LightingFixtures)
                throw new Exception(OrchidBase.NotLightFamily);
        }

        /// <summary>
        /// Tidies family types around the placeholder name " ". The checks run in sequence: a
        /// family with no types gets one named after the document title, a lone placeholder type
        /// takes the title, and when several types exist, all placeholder types are deleted.
        /// </summary>
        internal static void CleanFamilyTypes(Document document)
        {
            Autodesk.Revit.DB.FamilyType familyType = null;

            // if there are no types, create one using file name
            if (document.FamilyManager.Types.Size == 0)
            {
                document.FamilyManager.NewType(document.Title);
                familyType = document.FamilyManager.CurrentType;
            }

            // if 1 type, rename it for a blank name
            if (document.FamilyManager.Types.Size == 1)
            {
                // if equal to temp name, rename it to file name
                if (document.FamilyManager.CurrentType.Name == " ")
                {
                    document.FamilyManager.RenameCurrentType(document.Title);
                    familyType = document.FamilyManager.CurrentType;
                }
            }

            // if more than one, delete any with a temp name
            if (document.FamilyManager.Types.Size > 1)
            {
                // ToList copies the matches first, so deleting types does not change the set being
                // filtered.
                document.FamilyManager.Types
                    .OfType<Autodesk.Revit.DB.FamilyType>()
                    .Where(x => x.Name == " ")
                    .ToList()
                    .ForEach(x =>
                    {
                        // DeleteCurrentType removes only the current type, so each match must be
                        // made current first.
                        document.FamilyManager.CurrentType = x;
                        document.FamilyManager.DeleteCurrentType();
                    });
            }
        }
        /// <summary>
        /// Rebuilds each family type through a fresh GUID-named type and returns the first GUID, so
        /// DeleteFamilyType can remove that type afterwards. Returns null when the family has no
        /// types.
        /// </summary>
        internal static string ResetFamilyTypes(Document document)
        {
            // turn off for further functions
            bool firstRename = true;

            // Return the temp name
            string tempTypeName = null;

            FamilyTypeSet familyTypeSet = document.FamilyManager.Types;
            FamilyTypeSetIterator types = familyTypeSet.ForwardIterator();
            types.Reset();

            // collect to close iterator
            while (types.MoveNext())
            {
                Autodesk.Revit.DB.FamilyType familyType = types.Current as Autodesk.Revit.DB.FamilyType;

                // set focus to the current type
                document.FamilyManager.CurrentType = familyType;

                // cache the name
                string originalTypeName = familyType.Name;
                
                if (firstRename) // first rename - unnecessary
                {
                    // Only this first GUID type keeps its name. Later temp types are renamed back
                    // to the original name, so only the returned name is left to delete.
                    tempTypeName = Guid.NewGuid().ToString();

                    // Creation of temp name that hopefully never will match anything
                    Autodesk.Revit.DB.FamilyType tempType = document.FamilyManager.NewType(tempTypeName);

                    // go back to original type
                    document.FamilyManager.CurrentType = familyType;
                    // delete it
                    document.FamilyManager.DeleteCurrentType();

                    // focus on temp type
                    document.FamilyManager.CurrentType = tempType;
                    // rename it to original name
                    document.FamilyManager.NewType(originalTypeName);

                    // turn off first rename
                    firstRename = false;
                }
                else // second+ rename - necessary
                {
                    // creation of temp name that hopefully never will match anything
                    string altTempTypeName = Guid.NewGuid().ToString();
                    
                    // add new type with temp name
                    Autodesk.Revit.DB.FamilyType tempType = document.FamilyManager.NewType(altTempTypeName);

                    // go back to original type
                    document.FamilyManager.CurrentType = familyType;
                    // delete it
                    document.FamilyManager.DeleteCurrentType();

                    // focus on temp type
                    document.FamilyManager.CurrentType = tempType;
                    // rename it to original name
                    document.FamilyManager.RenameCurrentType(originalTypeName);
                }
            }

            // Tell what was the temp seed
            return tempTypeName;
        }
        /// <summary>
        /// Deletes the first type named tempTypeName and stops. It does nothing when no type
        /// matches.
        /// </summary>
        internal static void DeleteFamilyType(Document document, string tempTypeName)
        {
            FamilyTypeSet familyTypeSet = document.FamilyManager.Types;
            FamilyTypeSetIterator types = familyTypeSet.ForwardIterator();
            types.Reset();

            // collect to close iterator
            while (types.MoveNext())
            {
                Autodesk.Revit.DB.FamilyType familyType = types.Current as Autodesk.Revit.DB.FamilyType;

                if (familyType.Name == tempTypeName)
                {
                    // set focus to the current type
                    document.FamilyManager.CurrentType = familyType;
                    document.FamilyManager.DeleteCurrentType();
                    // Returning right after the deletion keeps the iterator from stepping over a
                    // set that has just changed.
                    return;
                }
            }
        }

        /// <summary>
        /// Abstraction for retrieving the value
        /// </summary>
        /// <param name="type">Current Type</param>
        /// <param name="parameter">Parameter</param>
        /// <returns></returns>
        internal static object GetParameterValue(Autodesk.Revit.DB.FamilyType type, Autodesk.Revit.DB.FamilyParameter parameter)
        {
            // Doubles come back converted out of internal units. With a factor of 2, a stored 1.5
            // returns 3.0, and a null from AsDouble stays null. Other storage types throw.
            switch (parameter.StorageType)
            {
                case StorageType.ElementId:
                    return ((ElementId) type.AsElementId(parameter)).ToDynamoType();
                case StorageType.Integer:
                    return type.AsInteger(parameter);
                case StorageType.Double:
                    double? internalUnits = type.AsDouble(parameter);
                    double conversionFactor = parameter.Definition.FromInternalUnits();
                    return internalUnits * conversionFactor;
                case StorageType.String:
                    return type.AsString(parameter);
                default:
                    throw new Exception(string.Format(DynamoBase.ParameterWithoutStorageType, parameter));
            }
        }

        /// <summary>
        /// Abstraction for setting the value
        /// </summary>
        /// <param name="document"></param>
        /// <param name="parameter">Parameter</param>
        /// <param name="value">Value</param>
        internal static void SetParameterValue(Document document, Autodesk.Revit.DB.FamilyParameter parameter, object value)
        {
            // Doubles are multiplied into internal units before they are stored; with a factor of
            // 0.5, an input of 3.0 is stored as 1.5. ElementId values must be a
            // Revit.Elements.Element. Other storage types set nothing.
            switch (parameter.StorageType)
            {
                case StorageType.ElementId:
                    Revit.Elements.Element elementId = value as Revit.Elements.Element;
                    document.FamilyManager.Set(parameter, elementId.InternalElement.Id);
                    break;
                case StorageType.Integer:
                    // Convert.ToInt32 rounds halves to even, so 2.5 stores 2 and 3.5 stores 4.
                    document.FamilyManager.Set(parameter, System.Convert.ToInt32(value));
                    break;
                case StorageType.Double:
                    double conversionFactor = System.Convert.ToDouble(value) * parameter.Definition.ToInternalUnits();
                    document.FamilyManager.Set(parameter, conversionFactor);
                    break;
                case StorageType.String:
                    document.FamilyManager.Set(parameter,System.Convert.ToString(value));
                    break;
            }
        }

        /// <summary>
        /// Setup the Shared Parameter File
        /// </summary>
        /// <param name="document">Current Document INPUT</param>
        /// <param name="file">Path to a File</param>
        /// <param name="embedded">Is the file embedded</param>
        /// <returns></returns>
        private static string PresetParameterFile(Document document, bool embedded, string file = null)
        {
            // Record Preexisting File Name
            var presetFile = document.Application.SharedParametersFilename;

            // Validate the file
            if (!embedded && file == null)
                if (presetFile == null || !File.Exists(presetFile))
                    throw new Exception(DynamoBase.NoSharedParameterFileFound);

            // If Embedded is Turned on
            if (embedded)
            {
                // Preload the file with the correct Shared Parameters
                var resource = "Orchid.Internals.SharedParameters.txt";

                // Create a temporary file from contents
                var tempFile = Path.GetTempFileName();

                // Accessing and clearing the file to be filled
                using (File.Create(tempFile)) { };

                // Fill the temporary file
                Services.GetEmbeddedResourceFile(tempFile, resource);

                // Write the file to the settings
                document.Application.SharedParametersFilename = tempFile;

            }
            else if (file != null)
            {
                // Validate the file
                if (!File.Exists(file))
                    throw new Exception(DynamoBase.NoSharedParameterFileFound);

                // Add the file to the library
                document.Application.SharedParametersFilename = file;
            }
            // This is the setting as it stood on entry, and callers hand it to ResetParameterFile.
            // The embedded flag takes precedence over file. With neither, the setting is left
            // unchanged and must already point to an existing file.
            return presetFile;
        }

        /// <summary>
        /// Reset changes to the Shared Parameter File
        /// </summary>
        /// <param name="document">Current Document INPUT</param>
        /// <param name="presetFile">Path of Preset File</param>
        private static void ResetParameterFile(Document document, string presetFile = null)
        {
            // Verify the previous file
            if (!string.IsNullOrEmpty(presetFile))
            {
                // Validate the file
                if (!File.Exists(presetFile))
                    throw new Exception(DynamoBase.NoSharedParameterFileFound);

                // Add the file to the library
                document.Application.SharedParametersFilename = presetFile;
            }
            else
            {
                // Return it back to Null State (undo)
                document.Application.SharedParametersFilename = null;
            }
        }

        /// <summary>
        /// Return the definition group, creating it if missing
        /// </summary>
        /// <param name="document">Current Document INPUT</param>
        /// <param name="groupName">Name of the Group IN</param>
        /// <param name="create">Does permission exist to create</param>
        /// <returns></returns>
        private static IEnumerable<DefinitionGroup> GetDefinitionGroups(Document document, IEnumerable<string> groupName, bool create)
        {
            // Open Shared Parameter File and Extract
            DefinitionFile sharedParameterFile = document.Application.OpenSharedParameterFile();
            // Missing groups are listed with ToList before any is created, so the filter never
            // runs while groups change. With create false, the first missing group throws. The
            // returned sequence is lazy and looks the groups up again on each enumeration.
            DefinitionGroups groups = sharedParameterFile.Groups;

            // Generate Missing Groups
            groupName
                .Where(x => groups[x] == null).ToList()
                .ForEach(x =>
                {
                    // If that is false and the group isn't there
                    if (create)
                        groups.Create(x);
                    else
                        throw new Exception($"\"{x}\" {OrchidBase.NoSharedParameterGroupFound}");
                });

            // Return desired groups
            return groupName.Select(x => groups[x]);
        }

        /// <summary>
        /// Gets definition, creating it if missing IN
        /// </summary>
        /// <param name="parameterName">Name of the Parameter IN</param>
        /// <param name="definitionGroups">Group to target IN</param>
        /// <param name="type">Type of the Parameter</param>
        /// <param name="tooltip">Tooltip for the parameter</param>
        /// <param name="create">Does the Generator have permission to make OUT</param>
        /// <returns></returns>
        private static object[] GetDefinitions(IEnumerable<string> parameterName, DefinitionGroup definitionGroups, object type, string tooltip, bool create)
        {
            // Assign Definitions as a Prerequisite
            Definitions definition = definitionGroups.Definitions;

            // Create Collection which can be generated or not
            IEnumerable<Autodesk.Revit.DB.Definition> collection = null;

            // Generate a List of Missing Definitions
            List<string> missingDefinition = new List<string>();

            // This only applies to families with knowns that were brought in
            if (parameterName != null)
            {
                // Create Definitions that dont exist
                parameterName
                .Where(x => definition[x] == null).ToList()
                .ForEach(x =>
                {
                    // If that is false and the group isn't there
                    if (create)
                    {
                        // Create Options for how the Definitions will be generated
                        ExternalDefinitionCreationOptions defOptions = new ExternalDefinitionCreationOptions(x, (dynamic)type);

                        // If tooltip is there, apply
                        if (tooltip != null)
                            defOptions.Description = tooltip;

                        // Create the Parameter
                        definition.Create(defOptions);
                    }
                    else
                    {
                        // Names count as missing only when creation is not permitted. With create
                        // true, the second result is always empty.
                        missingDefinition.Add(x);
                    }
                });

                // Collect Definitions
                collection = parameterName.Select(x => definition[x]).Where(x => x != null);
            }
            else
            {
                // A null name list means every definition in the group, with nothing reported
                // missing.
                collection = definition;
            }

            // Callers read element 0 as the definitions and element 1 as the missing names. The
            // filtered sequence is lazy, so definitions created above are included.
            return new object[2] { collection, missingDefinition };
        }

        /// <summary>
        /// Determines if a parameter exists
        /// </summary>
        /// <param name="document">Current Document INPUT</param>
        /// <param name="name">Base Type</param>
        /// <returns></returns>
        private static Autodesk.Revit.DB.Definition ParameterExist(Document document, string name)
        {
            // Matches on the definition name and returns the first hit's definition, or null when
            // no family parameter has that name.
            return document.FamilyManager.Parameters
                .OfType<Autodesk.Revit.DB.FamilyParameter>()
                .Where(x => x.Definition.Name == name)
                .FirstOrDefault()?.Definition;
        }
        #endregion

        /// <summary>
        /// Adds non-shared family parameters by name and reuses any that already exist. The tooltip
        /// and reporting apply to existing parameters too. Reporting forces instance only for newly
        /// created ones. Results follow the order of parameterName.
        /// </summary>
        internal static List<object> InternalParameter(Document document, List<string> parameterName, dynamic typeCat, dynamic group, string tooltip, bool instance, bool reporting, string transactionName)
        {
            // Verify its a family
            VerifyIsFamily(document);

            // Transaction
            Services.TransactionEnsure(document, transactionName);

            // FamilyParameters Out
            List<object> parameterOut = new List<object>();

            // Manually Make Parameters
            foreach (string x in parameterName)
            {
                // Query if it already exists
                var parameter = ParameterExist(document, x);
                Autodesk.Revit.DB.FamilyParameter familyParameter;

                // Error Catching
                try
                {
                    if (parameter != null)
                    {
                        // GOT THE EXISTING FAMILY PARAMETER
                        familyParameter = document.FamilyManager.get_Parameter(parameter.Name);
                    }
                    else
                    {
                        // Reporting overrides
                        if (reporting)
                            instance = true;

                        // Create Parameter in Family
                        familyParameter = document.FamilyManager
                            .AddParameter(x, group, typeCat, instance);
                    }

                    // If Tooltip Exists, Apply it
                    if (tooltip != null)
                        // Set Parameter's Description
                        document.FamilyManager
                            .SetDescription(familyParameter, tooltip);

                    // Reporting Definition Must be Set
                    if (reporting)
                        // Make the parameter a reporting parameter
                        document.FamilyManager
                            .MakeReporting(familyParameter);
                }
                catch (Exception)
                {
                    throw;
                }

                // Adding to list of FamilyParameters
                parameterOut.Add(new FamilyParameter(familyParameter));
            }

            // End Revit Transaction
            Services.TransactionClose();

            // Family Parameter Done
            return parameterOut;
        }
        /// <summary>
        /// Same flow as InternalParameter, but the parameters come from one group of the current
        /// shared parameter file. Missing definitions are created when create is true. The file
        /// setting is only checked here, never changed.
        /// </summary>
        internal static List<object> EditableParameterFile(Document document, List<string> parameterName, string groupName, dynamic type, dynamic group, string tooltip, bool instance, bool reporting, bool create, string transactionName)
        {
            // Verify its a family
            VerifyIsFamily(document);

            // Transaction
            Services.TransactionEnsure(document, transactionName);

            // Setup the Preset File
            PresetParameterFile(document, false);

            // Return the Shared Parameter Section
            var definitionGroup = GetDefinitionGroups(document, new string[1] { groupName }, create).First();

            // Returns Item1 = Definition IN, Item2 = Missing Parameters IN, RETURN DEFINITIONS
            object[] definitionProperties = GetDefinitions(parameterName, definitionGroup, type, tooltip, create);
            IEnumerable<Autodesk.Revit.DB.Definition> definition = definitionProperties.First() as IEnumerable<Autodesk.Revit.DB.Definition>;
            List<string> missingDefinition = definitionProperties.Last() as List<string>;

            // FamilyParameters Out
            List<object> parameterOut = new List<object>();

            // Manually Make Parameters
            foreach (var item in definition)
            {
                // Extracting the item, converting to external
                ExternalDefinition externalDefinition = definitionGroup.Definitions[item.Name] as ExternalDefinition;

                // Query if it already exists
                var parameter = ParameterExist(document, item.Name);
                Autodesk.Revit.DB.FamilyParameter familyParameter;

                // Error Catching
                try
                {
                    if (parameter != null)
                    {
                        // GOT THE EXISTING FAMILY PARAMETER
                        familyParameter = document.FamilyManager.get_Parameter(parameter.Name);
                    }
                    else
                    {
                        // Reporting overrides
                        if (reporting)
                            instance = true;

                        // Create Shared Parameter in Family
                        familyParameter = document.FamilyManager
                            .AddParameter(externalDefinition, group, instance);
                    }

                    // Reporting Definition Must be Set
                    if (reporting)
                        // Make the parameter a reporting parameter
                        document.FamilyManager
                            .MakeReporting(familyParameter);
                }
                catch (Exception)
                {
                    throw;
                }

                // Adding to list of FamilyParameters
                parameterOut.Add(new FamilyParameter(familyParameter));
            }

            // End Revit Transaction
            Services.TransactionClose();

            // This runs after the transaction closed, so the parameters that were found are
            // already added when the missing names are thrown.
            if (missingDefinition.Count > 0)
            {
                string missingParameters = string.Join(", ", missingDefinition);
                throw new Exception($"\"{missingParameters}\" {OrchidBase.NoSharedParameterFound}");
            }

            // Family Parameter Done
            return parameterOut;
        }
        /// <summary>
        /// Adds shared parameters from each listed definition group. Groups are never created here,
        /// so a missing group always throws. The index moves once per group, not per parameter, so
        /// every parameter found in the nth group takes group[n], instance[n] and reporting[n].
        /// Those lists need at least as many entries as groupName; reporting may be null, but
        /// instance may not.
        /// </summary>
        internal static List<object> FixedParameterFile(Document document, string file, List<string> parameterName, List<string> groupName, List<dynamic> group, List<bool> instance, List<bool> reporting, bool embedded, string transactionName)
        {
            // Verify its a family
            VerifyIsFamily(document);

            // Convert BIP Path into Full Path
            if (file != null) file = Environment.ExpandEnvironmentVariables(file);

            // Transaction
            Services.TransactionEnsure(document, transactionName);

            // Logging Shared File Location
            var preset = PresetParameterFile(document, embedded, file);

            // Return the Resulting Definition Groups
            var resultingGroups = GetDefinitionGroups(document, groupName, false);

            // Extract / prep
            var groupActual = resultingGroups.Select(x => x.Name);

            // FamilyParameter Count
            int index = 0;

            // FamilyParameters Out
            List<object> parameterOut = new List<object>();
            // Missing Parameters
            List<object> missingParameters = new List<object>();

            // Assign Parameters based on reference
            foreach (var definitionGroup in resultingGroups)
            {
                // Returns Item1 = Definition IN, Item2 = Missing Parameters IN, RETURN DEFINITIONS
                object[] definitionProperties = GetDefinitions(parameterName, definitionGroup, null, null, false);
                // Nothing is created here, so the second element holds every requested name this
                // group lacks.
                IEnumerable<Autodesk.Revit.DB.Definition> definition = definitionProperties.First() as IEnumerable<Autodesk.Revit.DB.Definition>;
                List<string> missingDefinition = definitionProperties.Last() as List<string>;

                // If the definition is missing, communicate a problem 
                missingParameters.Add(missingDefinition);

                // Generates the definitions
                var definitionDesired = new List<object>();

                // Manually Make Parameters
                foreach (var item in definition)
                {
                    // Extracting the item, converting to external
                    ExternalDefinition externalDefinition = definitionGroup.Definitions[item.Name] as ExternalDefinition;

                    // Query if it already exists
                    var parameter = ParameterExist(document, item.Name);
                    Autodesk.Revit.DB.FamilyParameter familyParameter;

                    // Error Catching
                    try
                    {
                        // When a new parameter is created under a true reporting flag, true is
                        // written back into the caller's instance list. That value then holds for
                        // the rest of that group and after the call returns.
                        if (parameter != null)
                        {
                            // GOT THE EXISTING FAMILY PARAMETER
                            familyParameter = document.FamilyManager.get_Parameter(parameter.Name);
                        }
                        else
                        {
                            // Reporting overrides
                            if (reporting != null && reporting[index])
                                instance[index] = true;

                            // Create Shared Parameter in Family
                            familyParameter = document.FamilyManager.AddParameter(externalDefinition, group[index], instance[index]);
                        }

                        // Reporting Definition Must be Set
                        if (reporting != null && reporting[index])
                            // Make the parameter a reporting parameter
                            document.FamilyManager.MakeReporting(familyParameter);
                    }
                    catch (Exception)
                    {
                        throw;
                    }

                    // Adding to list of FamilyParameters
                    definitionDesired.Add(new FamilyParameter(familyParameter));
                }
                // Adding to list of DESIRED definitionDesired
                parameterOut.Add(definitionDesired);

                // Index Increase
                index++;

                // Resolve Issue with Temp File
                if (embedded)
                    definitionGroup.Dispose();
            }

            // Set it Back to Null to release the file lock
            ResetParameterFile(document, preset);

            // End Revit Transaction
            Services.TransactionClose();

            // Keep only the names missing from every group
            missingParameters = missingParameters.Count == 0 ? missingParameters : missingParameters.Cast<List<string>>().Aggregate((a, b) => a.Intersect(b).ToList()).Cast<object>().ToList();

            // A name is reported only if no group had it. With group A lacking {x, y} and group B
            // lacking {y}, only y is thrown. Parameters already added stay, because the
            // transaction closed before this check.
            if (missingParameters.Count > 0)
            {
                // Compact Parameters
                string bigString = string.Join(", ", missingParameters.ToArray());
                throw new Exception($"\"{bigString}\" {OrchidBase.NoSharedParameterFound}");
            }
            else
            {
                // Return 2 Lists
                // (1) FamilyParameters - (2) Added Groups
                List<object> outs = new List<object>
                {
                    parameterOut,
                    groupActual
                };

                // Element 0 holds one list of FamilyParameter per group, in groupName order;
                // element 1 holds the group names.
                return outs;
            }
        }

        /// <summary>
        /// Rebinds a family parameter to the given group and instance setting and switches it
        /// between shared and non-shared as asked. It returns the resulting parameter. Each of the
        /// four cases below passes through _tempName, so the final name never clashes with the
        /// parameter being replaced.
        /// </summary>
        internal static Autodesk.Revit.DB.FamilyParameter EditFamilyParameter(Document document, Autodesk.Revit.DB.FamilyParameter parameter, string parameterName, dynamic group, bool instance, bool shared)
        {
            // Make External Definition
            ExternalDefinition externalDefinition = null;
            if (shared)
            {
                // Any failure to get the shared definition surfaces as the same not-found message;
                // the original exception is dropped.
                try
                {
                    externalDefinition = Definition.GetExternal(parameterName).WrappedType as ExternalDefinition;
                }
                catch (Exception)
                {
                    throw new Exception(OrchidBase.NoSharedParameterFound);
                }
            }

            // Existing Parameter
            if (parameter.IsShared)
            {
                // 1. Shared to Shared - Replacement Parameter, Temp Name it, Rename it
                if (shared)
                {
                    // Setup for normal shared parameters (replace)
                    parameter = document.FamilyManager
                        .ReplaceParameter(parameter, _tempName, group, instance);

                    // At this point the parameter is non-shared under the placeholder name, and it
                    // is then replaced by the shared definition.
                    parameter = document.FamilyManager
                        .ReplaceParameter(parameter, externalDefinition, group, instance);
                }
                // 2. Shared To Nonshared - Rename the Parameter to something that aint shared, rename to normal
                else
                {
                    // Need to use ReplaceParameter to enforce the binding type
                    var normalParameter = document.FamilyManager
                        .ReplaceParameter(parameter, _tempName, group, instance);

                    // Rename the parameter correctly
                    document.FamilyManager
                        .RenameParameter(normalParameter, parameterName);

                    // Shrug
                    parameter = normalParameter;
                }
            }
            // Generic Parameter
            else
            {
                // 3. Non-Shared To Shared  - Shared Parameter File, Tempname, Rename it
                if (shared)
                {
                    // Rename it to a tempname
                    document.FamilyManager
                        .RenameParameter(parameter, _tempName);

                    // Replace with a shared parameter
                    parameter = document.FamilyManager
                        .ReplaceParameter(parameter, externalDefinition, group, instance);
                }
                // 4. Non-Shared To Non-Shared - Definition Dump, Rebind, Replacement Parameter, Temp Name it, Rename it
                else
                {
                    // Setup the Preset File
                    var preset = PresetParameterFile(document, true);

                    // Temporarily, create a parameter to rebind it
                    DefinitionGroups group1 = document.Application.OpenSharedParameterFile().Groups;
                    // The embedded file must hold a group named Dynamo. The throwaway definition
                    // copies the old parameter type, so the round trip keeps the type while it
                    // applies the new group and instance.
                    DefinitionGroup group2 = group1["Dynamo"];
                    ParameterType oldBinding = parameter.Definition.ParameterType;
                    ExternalDefinitionCreationOptions definitionCreationOptions = new ExternalDefinitionCreationOptions(parameterName, oldBinding);
                    var throwawayExternal = group2.Definitions.Create(definitionCreationOptions) as ExternalDefinition;

                    // Rename it to a tempname
                    document.FamilyManager
                        .RenameParameter(parameter, _tempName);

                    // Replace with a shared parameter that bounded correctly
                    parameter = document.FamilyManager
                        .ReplaceParameter(parameter, throwawayExternal, group, instance);

                    // Need to use ReplaceParameter to enforce the binding type
                    var normalParameter = document.FamilyManager
                        .ReplaceParameter(parameter, _tempName, group, instance);

                    // Rename the parameter correctly
                    document.FamilyManager
                        .RenameParameter(normalParameter, parameterName);

                    // From here the parameter is non-shared under its requested name. The
                    // throwaway definition is disposed only after the parameter has left it.
                    parameter = normalParameter;

                    // Set it Back to Null to release the file lock
                    ResetParameterFile(document, preset);

                    // Actually delete the definition
                    throwawayExternal.Dispose();
                }
            }

            return parameter;
        }

        /// <summary>
        /// The result lines up with familyTypes by position. A family type whose name matches no
        /// light type gets null. Two light types with the same name make Dictionary.Add throw.
        /// </summary>
        internal static void GetLightTypes(Document document, 
            List<Autodesk.Revit.DB.FamilyType> familyTypes,
            out LightFamily lightFamily, 
            out List<LightType> lightTypes)
        {
            // Collect LightType
            lightFamily = LightFamily.GetLightFamily(document);

            // Simplify into a list of names to match up
            int number = lightFamily.GetNumberOfLightTypes();

            // Collect Light Sources
            Dictionary<string, LightType> lightSources = new Dictionary<string, LightType>();

            // Rearrange
            for (int i = 0; i < number; i++)
            {
                // Read Name
                var name = lightFamily.GetLightTypeName(i);

                // Read Light Family
                var lighting = lightFamily.GetLightType(i);

                // Add to Dictionary
                lightSources.Add(name, lighting);
            }
            // Inject the Corresponding Light Types
            lightTypes = familyTypes.Select(x => 
                         lightSources.Where(y => x.Name == y.Key).FirstOrDefault())
                        .Select(x => x.Value)
                        .ToList();
        }
    }
}
