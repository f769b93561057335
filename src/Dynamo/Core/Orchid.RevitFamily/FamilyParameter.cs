/*
 * Wraps Revit family parameters for Dynamo and offers static nodes that create, find, read, write,
 * rename, reorder, delete, re-flag and associate parameters in a family document, plus getters and
 * setters for light-fixture photometry. Most nodes first resolve the Revit document through
 * FamilyDocument.InitFamilyDocument, where a null argument stands for the default family document,
 * and build a "ClassName.MethodName" label that they pass to the transaction helpers. Edits run
 * between Services.TransactionEnsure and either Services.TransactionEnd or
 * Services.TransactionClose. Every light node follows one fixed sequence: check that the family is
 * a lighting fixture, remember the current type, make a temporary type, get LightFamily and
 * LightType objects for the requested types, read or write them, then dispose, delete the
 * temporary type and restore the current type before closing the transaction.
 */
using Orchid.Notifications;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DS = Autodesk.Revit.DB.Structure;
using Autodesk.DesignScript.Runtime;
using Dynamo.Graph.Nodes;
using Revit.Application;
using Revit.Elements;
using Revit.GeometryConversion;
using Orchid.Internals;
using Autodesk.Revit.DB;
using DB = Autodesk.Revit.DB;
using Autodesk.Revit.DB.Lighting;
using DSCore;
using Document = Revit.Application.Document;
using Element = Revit.Elements.Element;
using Category = Revit.Elements.Category;

namespace Orchid.RevitFamily
{
    /// <summary>
    /// FamilyParameter is a wrapper for Autodesk.Revit.DB.FamilyParameter class.
    /// </summary>
    public class FamilyParameter
    {
        /// <summary>
        /// Convert gives an existing parameter this placeholder name just before replacing it with
        /// a shared definition. The name stays in the family only if the replacement does not
        /// complete after the rename.
        /// </summary>
        private static string _tempName = "IfThisIsVisibleThenSomethingWentWrongPleaseRollback";

        /// <summary>
        /// IsVisibleInDynamoLibrary(false) keeps this property out of the Dynamo node library.
        /// Every instance member and most node bodies reach the name, id, flags and definition
        /// through it.
        /// </summary>
        [IsVisibleInDynamoLibrary(false)]
        public DB.FamilyParameter WrappedType { get; private set; }

        /// <summary>
        /// This is the only way to build a wrapper, and the private setter means the wrapped
        /// parameter is set once here. The nodes create a new wrapper on each call, so two wrappers
        /// can refer to the same Revit parameter.
        /// </summary>
        internal FamilyParameter(DB.FamilyParameter wrappedType) => WrappedType = wrappedType;

        /// <summary>
        /// Name from wrapped FamilyParameter.
        /// </summary>
        public string Name => WrappedType.Definition.Name;

        /// <summary>
        /// Id, also accessible in Dynamo's Out List.
        /// </summary>
        public int Id => WrappedType.Id.IntegerValue;

        /// <summary>
        /// For a parameter named Width with id 123 this gives "Family Parameter : Width  [ 123 ]",
        /// with two spaces before the bracket.
        /// </summary>
        public override string ToString() => string.Format("Family Parameter : {0}" + "  [ {1} ]", Name, Id);

        /// <summary>
        /// Wraps a Revit FamilyParameter.
        /// </summary>
        public static FamilyParameter ToOrchidType(DB.FamilyParameter familyParameter)
        {
            DB.Document doc = FamilyDocument.InitFamilyDocument(null);
            // The given Revit parameter is wrapped as is, with no lookup or validation. A null
            // input still gives a wrapper, but reading its Name or Id then throws a
            // NullReferenceException.
            return new FamilyParameter(familyParameter);
        }

        /// <summary>
        /// Returns the wrapped Revit FamilyParameter.
        /// </summary>
        public static DB.FamilyParameter ToRevitType(FamilyParameter familyParameter)
        {
            // Returns the held Revit object directly. A null wrapper argument throws a
            // NullReferenceException here.
            return familyParameter.WrappedType;
        }

        /// <summary>
        /// <search>create,shared,instance,family,parameter,component</search>
        /// </summary>
        [NodeCategory("Create")]
        public static object Create([DefaultArgument("null")] Document familyDocument, List<string> parameterName, string type, string group, [DefaultArgument("null")]string tooltip, bool instance = false, bool reporting = false, bool condense = true)
        {
            // DeclaringType.Name gives "FamilyParameter" and Name gives "Create", so the label is
            // "FamilyParameter.Create". InternalParameter receives it along with the other
            // arguments.
            var guid = string.Format("{0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            // A null familyDocument resolves to the default family document. The same call opens
            // almost every node below.
            var doc = FamilyDocument.InitFamilyDocument(familyDocument);

            // The type and group strings are turned into Revit spec and group values before any
            // parameter is made. An unknown string is handled by Specimens before
            // InternalParameter runs.
            var spec = Specimens.PTtoSpecType(type);
            var paramGroup = Specimens.PGtoGroupType(group);
            // InternalParameter receives the whole list of names, so one call can add several
            // parameters that share spec, group, tooltip, instance and reporting flags.
            var newParameter = FamilyServices.InternalParameter(doc, parameterName, spec, paramGroup, tooltip, instance, reporting, guid);
            // With condense set, the result goes through Services.SingleOrSeveral. Otherwise the
            // raw value from InternalParameter is returned unchanged.
            return condense ? Internals.Services.SingleOrSeveral(newParameter) : newParameter;
        }

        /// <summary>
        /// <search>create,param,category,shared,instance,family,parameter,component</search>
        /// </summary>
        [NodeCategory("Create")]
        public static object Create([DefaultArgument("null")] Document familyDocument, List<string> parameterName, Category category, string group, [DefaultArgument("null")]string tooltip, bool instance = false, bool reporting = false, bool condense = true)
        {
            var guid = string.Format("{0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            var doc = FamilyDocument.InitFamilyDocument(familyDocument);

            // The Dynamo category is converted to its Revit form first. A null result is treated
            // as an unknown category, and no parameter is created.
            var cat = Internals.Convert.ToRevitType(category);
            if (cat == null)
            {
                // The message begins with the category's string form in double quotes, followed by
                // the shared CategoryNotFound text.
                throw new Exception(string.Format("\"{0}\" {1}", category, OrchidBase.CategoryNotFound));
            }
            var paramGroup = Specimens.PGtoGroupType(group);
            // This is the same creation path as the spec-typed overload, except that the
            // parameters are typed by the Revit category instead of a spec string.
            var newParameter = FamilyServices.InternalParameter(doc, parameterName, cat, paramGroup, tooltip, instance, reporting, guid);
            return condense ? Services.SingleOrSeveral(newParameter) : newParameter;
        }

        /// <summary>
        /// Helper for the name-based nodes. It resolves names to Revit parameters in the order the
        /// names are given, and a name that matches nothing fails the whole call.
        /// </summary>
        internal static IEnumerable<DB.FamilyParameter> SelectParameters(IEnumerable<string> paramNames, IEnumerable parameters)
        {
            // The group join with DefaultIfEmpty keeps one result per input name, in input order.
            // For example, names [Width, Depth] against parameters Depth, Height and Width give
            // [Width, Depth]. A repeated name gives a repeated parameter. A name with no match
            // gives null, which the check below turns into an exception. OfType skips any entry
            // that is not a FamilyParameter.
            var parametersSelected = from paramName in paramNames
                                     join parameter in parameters.OfType<DB.FamilyParameter>() on paramName equals parameter.Definition.Name into found
                                     from tt in found.DefaultIfEmpty()
                                     select tt;
            // Any enumerates the deferred query once. The query is returned unevaluated, so
            // callers run the join again over the parameter collection each time they enumerate
            // it.
            if (parametersSelected.Any(x => x == null))
            {
                throw new Exception(DynamoBase.ParameterNotFound);
            }
            return parametersSelected;
        }

        /// <summary>
        /// <search>get,id,shared,family,parameter,component</search>
        /// </summary>
        [NodeCategory("Query")]
        public static FamilyParameter ById(int id) => ById(null, id);

        /// <summary>
        /// <search>get,id,shared,family,parameter,component</search>
        /// </summary>
        [NodeCategory("Query")]
        public static FamilyParameter ById([DefaultArgument("null")] Document familyDocument, int id)
        {
            var doc = FamilyDocument.InitFamilyDocument(familyDocument);
            DB.FamilyParameter familyParameter = null;
            try
            {
                // Ids are compared through IntegerValue, the first match is taken, and when
                // nothing matches the ?? operator throws the not-found exception.
                familyParameter = doc.FamilyManager.Parameters.OfType<DB.FamilyParameter>().Where(x => x.Id.IntegerValue == id).FirstOrDefault() ?? throw new Exception(DynamoBase.ParameterNotFound);
            }
            catch (NullReferenceException _)
            {
                // A NullReferenceException raised anywhere in the lookup, such as from a missing
                // FamilyManager, is reported as the same not-found error.
                throw new Exception(DynamoBase.ParameterNotFound);
            }

            FamilyParameter fp = new FamilyParameter(familyParameter);
            return fp;
        }

        /// <summary>
        /// <search>get,name,shared,family,parameter,component</search>
        /// </summary>
        [NodeCategory("Query")]
        public static FamilyParameter ByName(string name) => ByName(null, name);

        /// <summary>
        /// <search>get,name,shared,family,parameter,component</search>
        /// </summary>
        [NodeCategory("Query")]
        public static FamilyParameter ByName([DefaultArgument("null")] Document familyDocument, string name)
        {
            var doc = FamilyDocument.InitFamilyDocument(familyDocument);
            DB.FamilyParameter familyParameter = null;
            try
            {
                // String == is an ordinal, case-sensitive comparison, so "width" does not find
                // "Width". Only the first parameter with the exact name is returned.
                familyParameter = doc.FamilyManager.Parameters.OfType<DB.FamilyParameter>().Where(x => x.Definition.Name == name).FirstOrDefault() ?? throw new Exception(DynamoBase.ParameterNotFound);
            }
            catch (NullReferenceException _)
            {
                // As in ById, a NullReferenceException during the lookup becomes the not-found
                // error.
                throw new Exception(DynamoBase.ParameterNotFound);
            }

            FamilyParameter fp = new FamilyParameter(familyParameter);
            return fp;
        }

        /// <summary>
        /// <search>???</search>
        /// </summary>
        [NodeCategory("Query")]
        [MultiReturn(new[] { "d0", "d1" })]
        public static Dictionary<string, object> GetValue([DefaultArgument("null")] Document familyDocument, [DefaultArgument("null")] List<FamilyType> familyType, List<string> parameterName, bool condense = true)
        {
            // The label is "FamilyParameter.GetValue". It names the short transaction used below
            // when no family type is given.
            var guid = string.Format("{0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            var doc = FamilyDocument.InitFamilyDocument(familyDocument);

            // A null type list is treated like an empty one. Both cases fall back to the
            // document's current type.
            familyType = familyType ?? new List<FamilyType>();
            if (!familyType.Any())
            {
                // Family types are cleaned inside an ensured transaction, which is closed before
                // the current type is read and wrapped as the single type to query.
                Services.TransactionEnsure(doc, guid);
                FamilyServices.CleanFamilyTypes(doc);
                Services.TransactionClose();
                familyType.Add(new FamilyType(doc.FamilyManager.CurrentType));
            }

            var typeName = familyType.Select(x => x.Name);
            var types = familyType.Select(x => x.WrappedType);
            // Parameter names are resolved before any value is read, so an unknown name throws and
            // no output is produced.
            var parameters = SelectParameters(parameterName, doc.FamilyManager.Parameters);

            // This is a cross join in type-major order. With types T1, T2 and parameters P1, P2,
            // P3 the pairs run T1P1, T1P2, T1P3, T2P1, T2P2, T2P3.
            var joinParamVal = from type in types
                               from param in parameters
                               select new { type, param };

            IEnumerable<object> val1 = null;
            IEnumerable<object> val2 = null;

            // When there is only one parameter or only one type, a grouped result would just wrap
            // a single flat list. Both outputs then get the same flat sequence.
            if (parameterName.Count() == 1 || typeName.Count() == 1)
            {
                // Any exception from GetParameterValue becomes a null entry, so one unreadable
                // value does not drop the rest. The sequence is deferred, so the values are read
                // when the outputs are enumerated.
                var allValues = joinParamVal.Select(x => { try { return FamilyServices.GetParameterValue(x.type, x.param); } catch (Exception) { return null; } });
                val1 = allValues;
                val2 = allValues;
            }
            else
            {
                // d0 groups by type and d1 groups by parameter. With two types and three
                // parameters, d0 is two lists of three values and d1 is three lists of two. Failed
                // reads become null, as in the flat case.
                var valueByType = joinParamVal.GroupBy(x => x.type).Select(x => x.Select(y => { try { return FamilyServices.GetParameterValue(y.type, y.param); } catch (Exception) { return null; } }));
                var valueByParam = joinParamVal.GroupBy(x => x.param).Select(x => x.Select(y => { try { return FamilyServices.GetParameterValue(y.type, y.param); } catch (Exception) { return null; } }));

                val1 = valueByType;
                val2 = valueByParam;
            }

            // Both keys match the MultiReturn names declared on the method, and each output is
            // condensed separately when condense is set.
            return new Dictionary<string, object>
            {
                {"d0", condense ? Internals.Services.SingleOrSeveral(val1) : val1 },
                {"d1", condense ? Internals.Services.SingleOrSeveral(val2) : val2 },
            };
        }

        /// <summary>
        /// <search>???</search>
        /// </summary>
        public static object SetValue([DefaultArgument("null")] Document familyDocument, [DefaultArgument("null")] FamilyType familyType, List<string> parameterName, List<object> value, bool condense = true)
        {
            var guid = string.Format("{0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            var doc = FamilyDocument.InitFamilyDocument(familyDocument);

            // This uses the same fallback as GetValue: when no type is given, types are cleaned in
            // a short transaction and the current type becomes the target.
            if (familyType == null)
            {
                Services.TransactionEnsure(doc, guid);
                FamilyServices.CleanFamilyTypes(doc);
                Services.TransactionClose();
                familyType = new FamilyType(doc.FamilyManager.CurrentType);
            }

            // Names are validated and wrapped before the length check, so an unknown name is
            // reported first. The list built here, in name order, is what the node returns.
            var parameter = SelectParameters(parameterName, doc.FamilyManager.Parameters).Select(x => new FamilyParameter(x)).ToList();
            // Each name needs exactly one value. For example, three names with two values throw
            // before any transaction is opened for writing.
            if (parameterName.Count() != value.Count())
            {
                throw new ArgumentException(OrchidBase.InvalidKeysLenghtErrorMessage + " Length of parameterName and values must be the same");
            }
            // Zip pairs names and values by position. For example, ["Width", "Depth"] with [10,
            // 20] sets Width to 10 and Depth to 20.
            var nameValue = parameterName.Zip(value, (name, val) => (name, val)).ToList();


            // All writes share one ensured transaction, which is ended after the loop.
            Services.TransactionEnsure(doc, guid);
            nameValue.ForEach(x =>
            {
                try
                {
                    // The target type is made current before each write, because the family
                    // manager writes values to its current type.
                    doc.FamilyManager.CurrentType = familyType.WrappedType;
                    // The parameter is looked up again by name from the family manager instead of
                    // reusing the list above.
                    DB.FamilyParameter familyParameter = doc.FamilyManager.get_Parameter(x.name);
                    // The first failing write propagates out of ForEach, so any pairs after it are
                    // not written.
                    FamilyServices.SetParameterValue(doc, familyParameter, x.val);
                }
                catch (Exception)
                {
                    throw;
                }
            });
            // The transaction is ended only after every pair has been written without an
            // exception.
            Services.TransactionEnd(familyDocument);
            // The wrappers come from the lookup above, in the order of parameterName, and are
            // condensed when condense is set.
            return condense ? Internals.Services.SingleOrSeveral(parameter) : parameter;
        }

        public static object Rename([DefaultArgument("null")] Document familyDocument, string sourceName, string targetName)
        {
            var guid = string.Format("{0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            var doc = FamilyDocument.InitFamilyDocument(familyDocument);

            // The transaction is opened before the lookup, so the lookup and the rename share it.
            Services.TransactionEnsure(doc, guid);
            bool fpRename = false;
            try
            {
                // A missing name gives a null parameter, which RenameParameter then receives.
                DB.FamilyParameter familyParameter = doc.FamilyManager.get_Parameter(sourceName);
                doc.FamilyManager.RenameParameter(familyParameter, targetName);
                fpRename = true;
            }
            catch (Autodesk.Revit.Exceptions.ArgumentNullException _)
            {
                // A Revit ArgumentNullException is reported as the not-found error. Any other
                // failure, such as a target name already in use, is swallowed and leaves the
                // result false.
                throw new Exception(DynamoBase.ParameterNotFound);
            }
            catch (Exception)
            { }

            // When no exception escapes, the transaction is ended even if the rename failed. The
            // returned flag tells the caller whether the rename happened.
            Services.TransactionEnd(familyDocument);
            return fpRename;
        }

        public static bool Reorder([DefaultArgument("null")] Document familyDocument, List<FamilyParameter> familyParameter)
        {
            var guid = string.Format("{0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name); ;
            var doc = FamilyDocument.InitFamilyDocument(familyDocument);

            // The selected parameters are moved to the end of the order. With existing order A, B,
            // C, D and input [C, A], every parameter whose name is not in the input keeps its
            // place, and the inputs are then appended in input order, giving B, D, C, A.
            var params1 = familyParameter.Select(x => x.WrappedType);
            var parNames = familyParameter.Select(x => x.Name);
            // Matching is by definition name, so an input wrapper only displaces the document
            // parameter that has the same name.
            var orderableParams = doc.FamilyManager.Parameters.OfType<DB.FamilyParameter>().Where(p => !parNames.Contains(p.Definition.Name)).ToList();
            orderableParams.AddRange(params1);

            Services.TransactionEnsure(doc, guid);
            bool result = false;
            try
            {
                // Any exception from ReorderParameters is swallowed, and the node returns false
                // with the order unchanged by this call.
                doc.FamilyManager.ReorderParameters(orderableParams);
                result = true;
            }
            catch (Exception)
            { }
            Services.TransactionEnd(familyDocument);
            return result;
        }


        public static bool Delete([DefaultArgument("null")] Document familyDocument, string parameterName)
        {
            var guid = string.Format("{0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name); ;
            var doc = FamilyDocument.InitFamilyDocument(familyDocument);

            Services.TransactionEnsure(doc, guid);

            bool result = false;
            try
            {
                // A missing name gives a null parameter. RemoveParameter then fails, and the catch
                // below turns that into a false result instead of an error.
                DB.FamilyParameter familyParameter = doc.FamilyManager.get_Parameter(parameterName);
                doc.FamilyManager.RemoveParameter(familyParameter);
                result = true;
            }
            catch (Exception)
            { }
            // The transaction is ended in every case, and the boolean tells whether the removal
            // succeeded.
            Services.TransactionEnd(familyDocument);
            return result;
        }

        /// <summary>
        /// <search>???</search>
        /// </summary>
        public static FamilyParameter ToggleFamilyShared([DefaultArgument("null")] Document familyDocument, FamilyParameter parameter, bool shared)
        {
            var guid = string.Format("{0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name); ;
            var doc = FamilyDocument.InitFamilyDocument(familyDocument);

            // Name, group and instance flag are read from the current parameter and passed back
            // unchanged, so only the shared flag changes.
            var familyParameter = parameter.WrappedType;
            var name = familyParameter.Definition.Name;
            var paramGroup = familyParameter.Definition.ParameterGroup;
            var isInstance = familyParameter.IsInstance;

            Services.TransactionEnsure(doc, guid);
            // EditFamilyParameter can return a different Revit parameter from the one it was
            // given, which is why the variable is reassigned.
            familyParameter = FamilyServices.EditFamilyParameter(doc, familyParameter, name, paramGroup, isInstance, shared);
            Services.TransactionEnd(familyDocument);

            // A new wrapper is built around the returned parameter, and the input wrapper still
            // holds the old Revit object.
            return new FamilyParameter(familyParameter);
        }

        /// <summary>
        /// <search>???</search>
        /// </summary>
        public static FamilyParameter ToggleInstanceType([DefaultArgument("null")] Document familyDocument, FamilyParameter parameter, bool instance)
        {
            var guid = string.Format("{0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name); ;
            var doc = FamilyDocument.InitFamilyDocument(familyDocument);

            var familyParameter = parameter.WrappedType;
            var name = familyParameter.Definition.Name;
            // Here the shared flag and group are kept and only the instance flag comes from the
            // argument.
            var isShared = familyParameter.IsShared;
            var paramGroup = familyParameter.Definition.ParameterGroup;

            Services.TransactionEnsure(doc, guid);
            // As in ToggleFamilyShared, the edited parameter is the one returned by
            // EditFamilyParameter.
            familyParameter = FamilyServices.EditFamilyParameter(doc, familyParameter, name, paramGroup, instance, isShared);
            Services.TransactionEnd(familyDocument);

            return new FamilyParameter(familyParameter);
        }

        /// <summary>
        /// <search>???</search>
        /// </summary>
        public static FamilyParameter ChangeGroup([DefaultArgument("null")] Document familyDocument, FamilyParameter parameter, string group)
        {
            var guid = string.Format("{0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name); ;
            var doc = FamilyDocument.InitFamilyDocument(familyDocument);

            var familyParameter = parameter.WrappedType;
            var name = familyParameter.Definition.Name;
            var isShared = familyParameter.IsShared;
            var isInstance = familyParameter.IsInstance;

            BuiltInParameterGroup paramGroup;
            // The group string is parsed ignoring case, so "pg_geometry" matches PG_GEOMETRY.
            // Enum.TryParse also accepts numeric strings. A string that does not parse throws
            // before any transaction starts.
            if (!Enum.TryParse(group, true, out paramGroup))
            {
                throw new Exception(string.Format("\"{0}\" {1}", group, DynamoBase.ParameterGroupNotFound));
            }

            Services.TransactionEnsure(doc, guid);
            // The shared and instance flags are passed back unchanged, so only the group changes.
            familyParameter = FamilyServices.EditFamilyParameter(doc, familyParameter, name, paramGroup, isInstance, isShared);
            Services.TransactionEnd(familyDocument);

            return new FamilyParameter(familyParameter);
        }

        /// <summary>
        /// <search>deprecate,convert,shared,instance,family,parameter,paramenter,component</search>
        /// </summary>
        [Obsolete("\"FamilyParameter.Convert\" is deprecated, please use \"FamilyParameter.ToggleSharedFamily\" instead.")]
        public static FamilyParameter Convert([DefaultArgument("null")]Document familyDocument, Definition definition, bool instance = false)
        {
            var guid = string.Format("{0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name); ;
            var doc = FamilyDocument.InitFamilyDocument(familyDocument);

            // A definition that is not an ExternalDefinition gives null here, and reading Name on
            // the next line then throws.
            var externalDefinition = definition.WrappedType as ExternalDefinition;
            var name = externalDefinition.Name;
            // The family parameter to replace is found by the shared definition's name, so both
            // must already share a name.
            var revitParam = doc.FamilyManager.get_Parameter(name);

            // The existing group is reused, so the replacement stays in the same group, while the
            // instance flag comes from the argument.
            var paraGroup = revitParam.Definition.ParameterGroup;

            Services.TransactionEnsure(doc, guid);
            // The existing parameter is renamed to the placeholder before ReplaceParameter, so
            // while it is being replaced it no longer holds the name the shared definition
            // carries.
            doc.FamilyManager.RenameParameter(revitParam, _tempName);
            revitParam = doc.FamilyManager.ReplaceParameter(revitParam, externalDefinition, paraGroup, instance);

            Services.TransactionEnd(familyDocument);
            return new FamilyParameter(revitParam);
        }

        /// <summary>
        /// <search>query,report</search>
        /// </summary>
        [NodeCategory("Query")]
        public static bool IsReporting([DefaultArgument("null")]Document familyDocument, string parameterName)
        {
            DB.Document doc = FamilyDocument.InitFamilyDocument(familyDocument);

            bool reportResult = false;
            try
            {
                // A missing name gives null here. Only a Revit ArgumentNullException is mapped to
                // the not-found error.
                var familyParameter = doc.FamilyManager.get_Parameter(parameterName);

                // The result stays false unless the parameter reports IsReporting.
                if (familyParameter.IsReporting)
                {
                    reportResult = true;
                }
            }
            catch (Autodesk.Revit.Exceptions.ArgumentNullException _)
            {
                throw new Exception(DynamoBase.ParameterNotFound);
            }

            return reportResult;
        }

        public static object Associate([DefaultArgument("null")]Document familyDocument, string parameterName, Element element, string elementParameter)
        {
            var guid = string.Format("{0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            var doc = FamilyDocument.InitFamilyDocument(familyDocument);

            // This takes the first parameter on the element whose definition name equals
            // elementParameter, using an ordinal, case-sensitive match.
            DB.Parameter param = element.InternalElement.Parameters.OfType<DB.Parameter>().Where(x => x.Definition.Name == elementParameter).FirstOrDefault();
            var fp = doc.FamilyManager.get_Parameter(parameterName);

            // Both lookups are checked before any transaction starts, so a missing name on either
            // side leaves the document untouched.
            if (fp == null || param == null)
            {
                throw new Exception(DynamoBase.ParameterNotFound);
            }

            // Services.KillTransactionManager runs only when the caller passes a document
            // explicitly, and the default-document path skips it.
            if (familyDocument != null)
            {
                Services.KillTransactionManager();
            }
            Services.TransactionEnsure(doc, guid);
            // Associating the element parameter ties its value to the family parameter, and the
            // call runs inside the ensured transaction.
            doc.FamilyManager.AssociateElementParameterToFamilyParameter(param, fp);
            Services.TransactionEnd(familyDocument);
            return new FamilyParameter(fp);
        }

        /// <summary>
        /// <search>query,element,id,associat</search>
        /// </summary>
        [NodeCategory("Query")]
        [MultiReturn(new[] { "d0", "d1" })]
        public static Dictionary<string, object> GetAssociated([DefaultArgument("null")]Document familyDocument, string parameterName)
        {
            var doc = FamilyDocument.InitFamilyDocument(familyDocument);

            Element revitElement = null;
            Revit.Elements.Parameter parameter = null;

            try
            {
                // Only the first associated parameter is reported, even when several element
                // parameters are associated.
                var fp = doc.FamilyManager.get_Parameter(parameterName);
                var param = fp.AssociatedParameters.OfType<DB.Parameter>().FirstOrDefault();
                parameter = Internals.Convert.ToDynamoType(param);
                // The element is taken from the associated parameter itself and converted to its
                // Dynamo wrapper.
                revitElement = Internals.Convert.ToDynamoType(param.Element);
            }
            catch (Exception)
            { }
            return new Dictionary<string, object>
            {
                {"d0", revitElement},
                {"d1", parameter},
            };
        }

        /// <summary>
        /// <search>query,element,id,associat</search>
        /// </summary>
        [NodeCategory("Query")]
        public static bool HasAssociated([DefaultArgument("null")]Document familyDocument, string parameterName)
        {
            DB.Document doc = FamilyDocument.InitFamilyDocument(familyDocument);

            var result = false;
            try
            {
                var familyParameter = doc.FamilyManager.get_Parameter(parameterName);
                var elementSet = familyParameter.AssociatedParameters;

                // AssociatedParameters.Size counts the associated element parameters, and any
                // count above zero gives true.
                if (elementSet.Size > 0)
                {
                    result = true;
                }
            }
            catch (Autodesk.Revit.Exceptions.ArgumentNullException _)
            {
                throw new Exception(DynamoBase.ParameterNotFound);
            }
            return result;
        }

        /// <summary>
        /// <search>?query,list,light,dimming,color,fixtures,apply,task</search>
        /// </summary>
        [NodeCategory("Query")]
        public static List<string> GetLightDimmingColor([DefaultArgument("null")]Document familyDocument, List<FamilyType> familyType)
        {
            var guid = string.Format("{0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            var doc = FamilyDocument.InitFamilyDocument(familyDocument);

            // This runs before anything else in the node, so a family that is not a lighting
            // fixture is rejected before a transaction or temporary type is created.
            FamilyServices.VerifyIsLightingFixtures(doc);

            // The Revit types are taken in input order, and the dimming colors come back in the
            // same order as the light types GetLightTypes returns.
            var types = familyType.Select(x => x.WrappedType).ToList();

            // The current type is saved first, because the steps below change it and the node
            // restores it at the end.
            var currentType = doc.FamilyManager.CurrentType;
            Services.TransactionEnsure(doc, guid);
            // ResetFamilyTypes returns a temporary type that must be deleted again before the
            // transaction is closed.
            var tempType = FamilyServices.ResetFamilyTypes(doc);

            LightFamily lightFamily = null;
            List<LightType> lightTypes = null;
            // GetLightTypes fills both out values. The LightFamily must be disposed once the
            // LightType objects are no longer needed.
            FamilyServices.GetLightTypes(doc, types, out lightFamily, out lightTypes);

            // Each dimming color enum value is returned as its name string.
            var dimmingColors = lightTypes.Select(x => x.DimmingColor.ToString()).ToList();

            // The cleanup runs in a fixed order: dispose the light family, delete the temporary
            // type, restore the saved current type, then close the transaction. An exception
            // earlier in the node skips all of these steps.
            lightFamily.Dispose();
            FamilyServices.DeleteFamilyType(doc, tempType);
            doc.FamilyManager.CurrentType = currentType;
            Services.TransactionClose();

            return dimmingColors;
        }

        /// <summary>
        /// <search>?query,list,light,filter,color,fixtures,apply,task</search>
        /// </summary>
        [NodeCategory("Query")]
        public static List<DSCore.Color> GetLightColorFilter([DefaultArgument("null")]Document familyDocument, List<FamilyType> familyType)
        {
            var guid = string.Format("{0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            var doc = FamilyDocument.InitFamilyDocument(familyDocument);

            // check the document is lighting fixtures
            FamilyServices.VerifyIsLightingFixtures(doc);

            // init environment settings
            var types = familyType.Select(x => x.WrappedType).ToList();

            var currentType = doc.FamilyManager.CurrentType;
            Services.TransactionEnsure(doc, guid);
            // This is the same temporary-type setup as GetLightDimmingColor, and its cleanup
            // mirrors it further down.
            var tempType = FamilyServices.ResetFamilyTypes(doc);

            LightFamily lightFamily = null;
            List<LightType> lightTypes = null;
            FamilyServices.GetLightTypes(doc, types, out lightFamily, out lightTypes);

            // start extracting color filter
            var colorFilters = lightTypes.Select(x => Internals.Convert.ToDynamoType(x.ColorFilter)).ToList();

            // clear out temp stuff
            lightFamily.Dispose();
            // The temporary type is deleted only after the light family is disposed and the color
            // filters have been converted to Dynamo colors.
            FamilyServices.DeleteFamilyType(doc, tempType);
            doc.FamilyManager.CurrentType = currentType;
            Services.TransactionClose();

            return colorFilters;
        }

        /// <summary>
        /// <search>?query,list,light,shape,style,fixtures,apply,task</search>
        /// </summary>
        [NodeCategory("Query")]
        [MultiReturn(new[] { "d0", "d1" })]
        public static Dictionary<string, object> GetLightShape([DefaultArgument("null")]Document familyDocument, List<FamilyType> familyType)
        {
            var guid = string.Format("{0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            var doc = FamilyDocument.InitFamilyDocument(familyDocument);

            // check the document is lighting fixtures
            FamilyServices.VerifyIsLightingFixtures(doc);

            // init environment settings
            var types = familyType.Select(x => x.WrappedType).ToList();

            var currentType = doc.FamilyManager.CurrentType;
            Services.TransactionEnsure(doc, guid);
            var tempType = FamilyServices.ResetFamilyTypes(doc);

            LightFamily lightFamily = null;
            List<LightType> lightTypes = null;
            FamilyServices.GetLightTypes(doc, types, out lightFamily, out lightTypes);

            // start extracting light shapes
            var lightShapes = lightTypes.Select(x => x.GetLightShape()).ToList();

            // The two lists are filled in parallel, with one entry each per light type, so index i
            // of d0 and d1 describe the same type.
            var shapeStyle = new List<string>();
            var shapeValue = new List<object>();

            foreach (var shape in lightShapes)
            {
                // The shape is identified by runtime type. A point shape has no size and records
                // null.
                if (shape is PointLightShape)
                {
                    shapeStyle.Add("Point");
                    shapeValue.Add(null);
                }
                else if (shape is LineLightShape)
                {
                    shapeStyle.Add("Line");
                    var lineLightShape = shape as LineLightShape;
                    // A line shape records its emit length as a single number.
                    shapeValue.Add(lineLightShape.EmitLength);
                }
                else if (shape is RectangleLightShape)
                {
                    shapeStyle.Add("Rectangle");
                    var rectangleLightShape = shape as RectangleLightShape;
                    // A rectangle records a two-element array in the order width, then length.
                    shapeValue.Add(new object[] { rectangleLightShape.EmitWidth, rectangleLightShape.EmitLength });
                }
                else
                {
                    // Any shape that is not a point, line or rectangle is treated as a circle and
                    // records its emit diameter.
                    shapeStyle.Add("Circle");
                    var circleLightShape = shape as CircleLightShape;
                    shapeValue.Add(circleLightShape.EmitDiameter);
                }
            }

            // clear out temp stuff
            lightFamily.Dispose();
            FamilyServices.DeleteFamilyType(doc, tempType);
            doc.FamilyManager.CurrentType = currentType;
            Services.TransactionClose();

            return new Dictionary<string, object>
            {
                {"d0", shapeStyle },
                {"d1", shapeValue },
            };
        }

        /// <summary>
        /// <search>?query,list,light,distribution,style,fixtures,apply,task</search>
        /// </summary>
        [NodeCategory("Query")]
        [MultiReturn(new[] { "d0", "d1" })]
        public static Dictionary<string, object> GetLightDistribution([DefaultArgument("null")]Document familyDocument, List<FamilyType> familyType)
        {
            var guid = string.Format("{0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            var doc = FamilyDocument.InitFamilyDocument(familyDocument);

            // check the document is lighting fixtures
            FamilyServices.VerifyIsLightingFixtures(doc);

            // init environment settings
            var types = familyType.Select(x => x.WrappedType).ToList();

            var currentType = doc.FamilyManager.CurrentType;
            Services.TransactionEnsure(doc, guid);
            var tempType = FamilyServices.ResetFamilyTypes(doc);

            LightFamily lightFamily = null;
            List<LightType> lightTypes = null;
            FamilyServices.GetLightTypes(doc, types, out lightFamily, out lightTypes);

            // start extracting light distributions
            var lightDistributions = lightTypes.Select(x => x.GetLightDistribution()).ToList();

            var style = new List<string>();
            var value = new List<object>();

            // As with shapes, style and value are parallel lists with one entry per light type.
            foreach (var dist in lightDistributions)
            {
                if (dist is SphericalLightDistribution)
                {
                    style.Add("Spherical");
                    // Spherical and hemispherical distributions have no parameters and record
                    // null.
                    value.Add(null);
                }
                else if (dist is HemisphericalLightDistribution)
                {
                    style.Add("Hemispherical");
                    value.Add(null);
                }
                else if (dist is SpotLightDistribution)
                {
                    style.Add("Spot");
                    var spot = dist as SpotLightDistribution;
                    // The spot angles are converted from radians to degrees and rounded to four
                    // decimals. For example, a beam angle of 0.785398 radians becomes 45.0.
                    var beam = Math.Round(GeometryPrimitiveConverter.ToDegrees(spot.SpotBeamAngle), 4);
                    var field = Math.Round(GeometryPrimitiveConverter.ToDegrees(spot.SpotFieldAngle), 4);
                    var tilt = Math.Round(GeometryPrimitiveConverter.ToDegrees(spot.TiltAngle), 4);
                    // A spot distribution records [beam, field, tilt] in that order.
                    value.Add(new object[] { beam, field, tilt });
                }
                else
                {
                    // Any distribution that is not spherical, hemispherical or spot is treated as
                    // a photometric web.
                    style.Add("PhotometricWeb");
                    var web = dist as PhotometricWebLightDistribution;
                    var tilt = Math.Round(GeometryPrimitiveConverter.ToDegrees(web.TiltAngle), 4);
                    // A web distribution records [file, tilt], with the tilt rounded to four
                    // decimals in degrees.
                    value.Add(new object[] { web.PhotometricWebFile, tilt });
                }
            }

            // clear out temp stuff
            lightFamily.Dispose();
            FamilyServices.DeleteFamilyType(doc, tempType);
            doc.FamilyManager.CurrentType = currentType;
            Services.TransactionClose();

            return new Dictionary<string, object>
            {
                {"d0", style },
                {"d1", value },
            };
        }

        /// <summary>
        /// <search>?query,list,light,color,style,fixtures,apply,task</search>
        /// </summary>
        [NodeCategory("Query")]
        [MultiReturn(new[] { "d0", "d1" })]
        public static Dictionary<string, object> GetLightColor([DefaultArgument("null")]Document familyDocument, List<FamilyType> familyType)
        {
            var guid = string.Format("{0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            var doc = FamilyDocument.InitFamilyDocument(familyDocument);

            // check the document is lighting fixtures
            FamilyServices.VerifyIsLightingFixtures(doc);

            // init environment settings
            var types = familyType.Select(x => x.WrappedType).ToList();

            var currentType = doc.FamilyManager.CurrentType;
            Services.TransactionEnsure(doc, guid);
            var tempType = FamilyServices.ResetFamilyTypes(doc);

            LightFamily lightFamily = null;
            List<LightType> lightTypes = null;
            FamilyServices.GetLightTypes(doc, types, out lightFamily, out lightTypes);

            // start extracting light colors
            var lightColors = lightTypes.Select(x => x.GetInitialColor()).ToList();

            var style = new List<string>();
            var value = new List<object>();

            foreach (var color in lightColors)
            {
                // A preset color records [TemperatureValue, Preset]. Anything else is treated as a
                // custom color and records only its temperature.
                if (color is PresetInitialColor)
                {
                    style.Add("PresetColor");
                    var preset = color as PresetInitialColor;
                    value.Add(new object[] { preset.TemperatureValue, preset.Preset });
                }
                else
                {
                    style.Add("CustomColor");
                    var custom = color as CustomInitialColor;
                    value.Add(custom.Temperature);
                }
            }

            // clear out temp stuff
            lightFamily.Dispose();
            FamilyServices.DeleteFamilyType(doc, tempType);
            doc.FamilyManager.CurrentType = currentType;
            Services.TransactionClose();

            return new Dictionary<string, object>
            {
                {"d0", style },
                {"d1", value },
            };
        }

        /// <summary>
        /// <search>?query,list,light,intensity,style,fixtures,apply,task</search>
        /// </summary>
        [NodeCategory("Query")]
        [MultiReturn(new[] { "d0", "d1" })]
        public static Dictionary<string, object> GetLightIntensity([DefaultArgument("null")]Document familyDocument, List<FamilyType> familyType)
        {
            var guid = string.Format("{0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            var doc = FamilyDocument.InitFamilyDocument(familyDocument);

            // check the document is lighting fixtures
            FamilyServices.VerifyIsLightingFixtures(doc);

            // init environment settings
            var types = familyType.Select(x => x.WrappedType).ToList();

            var currentType = doc.FamilyManager.CurrentType;
            Services.TransactionEnsure(doc, guid);
            var tempType = FamilyServices.ResetFamilyTypes(doc);

            LightFamily lightFamily = null;
            List<LightType> lightTypes = null;
            FamilyServices.GetLightTypes(doc, types, out lightFamily, out lightTypes);

            // start extracting light intensities
            var lightIntensities = lightTypes.Select(x => x.GetInitialIntensity()).ToList();

            var style = new List<string>();
            var value = new List<object>();

            foreach (var intensity in lightIntensities)
            {
                // Intensities are told apart by runtime type, and each branch adds one style name
                // and one value entry for its light type.
                if (intensity is InitialFluxIntensity)
                {
                    style.Add("Flux");
                    var flux = intensity as InitialFluxIntensity;
                    value.Add(flux.Flux);
                }
                else if (intensity is InitialLuminousIntensity)
                {
                    style.Add("Luminous");
                    var lum = intensity as InitialLuminousIntensity;
                    value.Add(lum.Luminosity);
                }
                else if (intensity is InitialIlluminanceIntensity)
                {
                    style.Add("Illuminance");
                    var ill = intensity as InitialIlluminanceIntensity;
                    // The illuminance distance is multiplied by the Length conversion factor from
                    // internal units. SetLightIntensity multiplies by the matching factor into
                    // internal units, so values read here can be passed back there unchanged.
                    var dist = ill.Distance * Specimens.FromInternalUnits("Length", ConvertBy.SpecType);
                    // An illuminance entry records [illuminance, distance].
                    value.Add(new object[] { ill.Illuminance, dist });
                }
                else
                {
                    // Any intensity that is not flux, luminous or illuminance is treated as
                    // wattage and records [wattage, efficacy].
                    style.Add("Wattage");
                    var watt = intensity as InitialWattageIntensity;
                    value.Add(new object[] { watt.Wattage, watt.Efficacy });
                }
            }

            // clear out temp stuff
            lightFamily.Dispose();
            // The local light type list is cleared after the family is disposed. It is never
            // returned, so callers do not see this.
            lightTypes.Clear();
            FamilyServices.DeleteFamilyType(doc, tempType);
            doc.FamilyManager.CurrentType = currentType;
            Services.TransactionClose();

            return new Dictionary<string, object>
            {
                {"d0", style },
                {"d1", value },
            };
        }

        /// <summary>
        /// <search>?query,list,light,loss,factor,style,fixtures,apply,task</search>
        /// </summary>
        [NodeCategory("Query")]
        [MultiReturn(new[] { "d0", "d1" })]
        public static Dictionary<string, object> GetLightLossFactor([DefaultArgument("null")]Document familyDocument, List<FamilyType> familyType)
        {
            var guid = string.Format("{0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            var doc = FamilyDocument.InitFamilyDocument(familyDocument);

            // check the document is lighting fixtures
            FamilyServices.VerifyIsLightingFixtures(doc);

            // init environment settings
            var types = familyType.Select(x => x.WrappedType).ToList();

            var currentType = doc.FamilyManager.CurrentType;
            Services.TransactionEnsure(doc, guid);
            var tempType = FamilyServices.ResetFamilyTypes(doc);

            LightFamily lightFamily = null;
            List<LightType> lightTypes = null;
            FamilyServices.GetLightTypes(doc, types, out lightFamily, out lightTypes);

            // start extracting light loss factors
            var lightLoss = lightTypes.Select(x => x.GetLossFactor()).ToList();

            var style = new List<string>();
            var value = new List<object>();

            foreach (var loss in lightLoss)
            {
                // A basic loss factor records one number. Any other loss factor is treated as
                // advanced.
                if (loss is BasicLossFactor)
                {
                    style.Add("Basic");
                    var basic = loss as BasicLossFactor;
                    value.Add(basic.LossFactorValue);
                }
                else
                {
                    style.Add("Advanced");
                    var adv = loss as AdvancedLossFactor;
                    // The advanced array has eight entries in a fixed order, temperature, voltage,
                    // ballast, tilt, surface depreciation, lumen depreciation, dirt depreciation,
                    // then the overall LossFactorValue last.
                    value.Add(new object[] {
                        adv.TemperatureLossFactor,
                        adv.VoltageLossFactor,
                        adv.BallastLossFactor,
                        adv.LampTiltLossFactor,
                        adv.SurfaceDepreciationLossFactor,
                        adv.LampLumenDepreciation,
                        adv.LuminaireDirtDepreciation,
                        adv.LossFactorValue,
                    });
                }
            }

            // clear out temp stuff
            lightFamily.Dispose();
            FamilyServices.DeleteFamilyType(doc, tempType);
            doc.FamilyManager.CurrentType = currentType;
            Services.TransactionClose();

            return new Dictionary<string, object>
            {
                {"d0", style },
                {"d1", value },
            };
        }

        /// <summary>
        /// <search>???</search>
        /// </summary>
        public static List<FamilyType> SetLightDimmingColor([DefaultArgument("null")]Document familyDocument, List<FamilyType> familyType, [DefaultArgument("Util.Def(\"LightDimmingColor.None\")")] object color)
        {
            var guid = string.Format("{0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            var doc = FamilyDocument.InitFamilyDocument(familyDocument);

            // check the document is lighting fixtures
            FamilyServices.VerifyIsLightingFixtures(doc);

            // init environment settings
            var types = familyType.Select(x => x.WrappedType).ToList();

            var currentType = doc.FamilyManager.CurrentType;
            Services.TransactionEnsure(doc, guid);
            var tempType = FamilyServices.ResetFamilyTypes(doc);

            LightFamily lightFamily = null;
            List<LightType> lightTypes = null;
            FamilyServices.GetLightTypes(doc, types, out lightFamily, out lightTypes);

            // start convert light dimming color
            var _color = (LightDimmingColor)Services.ParseToEnum(typeof(LightDimmingColor), color);

            // The same parsed dimming color is given to every light type fetched for the requested
            // family types.
            foreach (var lt in lightTypes)
            {
                lt.DimmingColor = _color;
            }

            // clear out temp stuff
            lightFamily.Dispose();
            FamilyServices.DeleteFamilyType(doc, tempType);
            doc.FamilyManager.CurrentType = currentType;
            Services.TransactionClose();

            // The input type list is returned unchanged, and the writes went through the LightType
            // objects in the transaction.
            return familyType;
        }

        /// <summary>
        /// <search>???</search>
        /// </summary>
        public static List<FamilyType> SetLightColorFilter([DefaultArgument("null")]Document familyDocument, List<FamilyType> familyType, [DefaultArgument("Color.ByARGB(0, 255, 255, 255)")] DSCore.Color color)
        {
            var guid = string.Format("{0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            var doc = FamilyDocument.InitFamilyDocument(familyDocument);

            // check the document is lighting fixtures
            FamilyServices.VerifyIsLightingFixtures(doc);

            // init environment settings
            var types = familyType.Select(x => x.WrappedType).ToList();

            var currentType = doc.FamilyManager.CurrentType;
            Services.TransactionEnsure(doc, guid);
            var tempType = FamilyServices.ResetFamilyTypes(doc);

            LightFamily lightFamily = null;
            List<LightType> lightTypes = null;
            FamilyServices.GetLightTypes(doc, types, out lightFamily, out lightTypes);

            // start convert to revit type
            var _color = new DB.Color(color.Red, color.Green, color.Blue);

            // Only red, green and blue are copied into the Revit color, and alpha is dropped. The
            // default ARGB(0, 255, 255, 255) therefore gives DB.Color(255, 255, 255).
            foreach (var lt in lightTypes)
            {
                lt.ColorFilter = _color;
            }

            // clear out temp stuff
            lightFamily.Dispose();
            FamilyServices.DeleteFamilyType(doc, tempType);
            doc.FamilyManager.CurrentType = currentType;
            Services.TransactionClose();

            return familyType;
        }

        /// <summary>
        /// <search>???</search>
        /// </summary>
        public static List<FamilyType> SetLightShape([DefaultArgument("null")]Document familyDocument, List<FamilyType> familyType, [DefaultArgument("Util.Def(\"LightShapeStyle.Point\")")] object style)
        {
            var guid = string.Format("{0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            var doc = FamilyDocument.InitFamilyDocument(familyDocument);

            // check the document is lighting fixtures
            FamilyServices.VerifyIsLightingFixtures(doc);

            // init environment settings
            var types = familyType.Select(x => x.WrappedType).ToList();

            var currentType = doc.FamilyManager.CurrentType;
            Services.TransactionEnsure(doc, guid);
            var tempType = FamilyServices.ResetFamilyTypes(doc);

            LightFamily lightFamily = null;
            List<LightType> lightTypes = null;
            FamilyServices.GetLightTypes(doc, types, out lightFamily, out lightTypes);

            // parse shape style
            var _style = (LightShapeStyle)Services.ParseToEnum(typeof(LightShapeStyle), style);

            // The style is set on the light family first, then each type receives a new shape
            // object of the matching class.
            lightFamily.SetLightShapeStyle(_style);

            foreach (var lt in lightTypes)
            {
                // Point, line and rectangle each get a fresh shape object. A new shape carries
                // whatever sizes its constructor gives, not the type's earlier values.
                if (_style == LightShapeStyle.Point)
                {
                    var point = new PointLightShape();
                    lt.SetLightShape(point);
                }
                else if (_style == LightShapeStyle.Line)
                {
                    var line = new LineLightShape();
                    lt.SetLightShape(line);
                }
                else if (_style == LightShapeStyle.Rectangle)
                {
                    var rect = new RectangleLightShape();
                    lt.SetLightShape(rect);
                }
                else
                {
                    // Any style other than point, line or rectangle gets a new circle shape.
                    var circle = new CircleLightShape();
                    lt.SetLightShape(circle);
                }
            }

            // clear out temp stuff
            lightFamily.Dispose();
            FamilyServices.DeleteFamilyType(doc, tempType);
            doc.FamilyManager.CurrentType = currentType;
            Services.TransactionClose();

            return familyType;
        }

        /// <summary>
        /// <search>???</search>
        /// </summary>
        public static List<FamilyType> SetLightDistribution([DefaultArgument("null")]Document familyDocument, List<FamilyType> familyType, [DefaultArgument("Util.Def(\"LightDistributionStyle.Spherical\")")] object style)
        {
            var guid = string.Format("{0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            var doc = FamilyDocument.InitFamilyDocument(familyDocument);

            // check the document is lighting fixtures
            FamilyServices.VerifyIsLightingFixtures(doc);

            // init environment settings
            var types = familyType.Select(x => x.WrappedType).ToList();

            var currentType = doc.FamilyManager.CurrentType;
            Services.TransactionEnsure(doc, guid);
            var tempType = FamilyServices.ResetFamilyTypes(doc);

            LightFamily lightFamily = null;
            List<LightType> lightTypes = null;
            FamilyServices.GetLightTypes(doc, types, out lightFamily, out lightTypes);

            // parse distribution style
            var _style = (LightDistributionStyle)Services.ParseToEnum(typeof(LightDistributionStyle), style);

            // As with shapes, the family-level distribution style is set before each type's
            // distribution.
            lightFamily.SetLightDistributionStyle(_style);

            foreach (var lt in lightTypes)
            {
                // Spherical, hemispherical and spot each get a freshly constructed distribution
                // object.
                if (_style == LightDistributionStyle.Spherical)
                {
                    var dist = new SphericalLightDistribution();
                    lt.SetLightDistribution(dist);
                }
                else if (_style == LightDistributionStyle.Hemispherical)
                {
                    var dist = new HemisphericalLightDistribution();
                    lt.SetLightDistribution(dist);
                }
                else if (_style == LightDistributionStyle.Spot)
                {
                    var dist = new SpotLightDistribution();
                    lt.SetLightDistribution(dist);
                }
                else
                {
                    // The web case reuses the type's current distribution, cast to a photometric
                    // web distribution, as the source for the copy constructor below, instead of
                    // building one from defaults.
                    var dist = lt.GetLightDistribution() as PhotometricWebLightDistribution;

                    var webLight = new PhotometricWebLightDistribution(dist);
                    lt.SetLightDistribution(webLight);
                }
            }

            // clear out temp stuff
            lightFamily.Dispose();
            FamilyServices.DeleteFamilyType(doc, tempType);
            doc.FamilyManager.CurrentType = currentType;
            Services.TransactionClose();

            return familyType;
        }

        /// <summary>
        /// <search>???</search>
        /// </summary>
        public static List<FamilyType> SetLightColor([DefaultArgument("null")]Document familyDocument, List<FamilyType> familyType, [DefaultArgument("Util.Dif(\"InitialColor.PresetColor\")")] object style, [DefaultArgument("Util.Def(\"ColorPreset.FluorescentWarm\")")] object color, double value = 3200)
        {
            var guid = string.Format("{0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            var doc = FamilyDocument.InitFamilyDocument(familyDocument);

            // check the document is lighting fixtures
            FamilyServices.VerifyIsLightingFixtures(doc);

            // init environment settings
            var types = familyType.Select(x => x.WrappedType).ToList();

            var currentType = doc.FamilyManager.CurrentType;
            Services.TransactionEnsure(doc, guid);
            var tempType = FamilyServices.ResetFamilyTypes(doc);

            LightFamily lightFamily = null;
            List<LightType> lightTypes = null;
            FamilyServices.GetLightTypes(doc, types, out lightFamily, out lightTypes);

            // parse color style and preset
            var _style = (RevitProject.Elements.InitialColor)Services.ParseToEnum(typeof(RevitProject.Elements.InitialColor), style);
            // Both enums are parsed up front, although the preset is used only in the preset
            // branch and value is used only in the custom branch.
            var _color = (ColorPreset)Services.ParseToEnum(typeof(ColorPreset), color);

            foreach (var lt in lightTypes)
            {
                // A preset style wraps the parsed preset. Any other style builds a custom color
                // from value, and the same choice applies to every type.
                if (_style == RevitProject.Elements.InitialColor.PresetColor)
                {
                    var pre = new PresetInitialColor(_color);
                    lt.SetInitialColor(pre);
                }
                else
                {
                    var cus = new CustomInitialColor(value);
                    lt.SetInitialColor(cus);
                }
            }

            // clear out temp stuff
            lightFamily.Dispose();
            FamilyServices.DeleteFamilyType(doc, tempType);
            doc.FamilyManager.CurrentType = currentType;
            Services.TransactionClose();

            return familyType;
        }

        /// <summary>
        /// <search>???</search>
        /// </summary>
        public static List<FamilyType> SetLightIntensity([DefaultArgument("null")]Document familyDocument, List<FamilyType> familyType, [DefaultArgument("Util.Dif(\"InitialIntensity.Flux\")")] object style, double valueA = 1380, double valueB = 0)
        {
            var guid = string.Format("{0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            var doc = FamilyDocument.InitFamilyDocument(familyDocument);

            // check the document is lighting fixtures
            FamilyServices.VerifyIsLightingFixtures(doc);

            // init environment settings
            var types = familyType.Select(x => x.WrappedType).ToList();

            var currentType = doc.FamilyManager.CurrentType;
            Services.TransactionEnsure(doc, guid);
            var tempType = FamilyServices.ResetFamilyTypes(doc);

            LightFamily lightFamily = null;
            List<LightType> lightTypes = null;
            FamilyServices.GetLightTypes(doc, types, out lightFamily, out lightTypes);

            // parse intensity style
            var _style = (RevitProject.Elements.InitialIntensity)Services.ParseToEnum(typeof(RevitProject.Elements.InitialIntensity), style);

            foreach (var lt in lightTypes)
            {
                // Flux and luminous use only valueA. Illuminance uses valueA as the illuminance
                // and valueB as the distance. Wattage passes valueB first and valueA second.
                if (_style == RevitProject.Elements.InitialIntensity.Flux)
                {
                    var _flux = new InitialFluxIntensity(valueA);
                    lt.SetInitialIntensity(_flux);
                }
                else if (_style == RevitProject.Elements.InitialIntensity.Luminous)
                {
                    var _lum = new InitialLuminousIntensity(valueA);
                    lt.SetInitialIntensity(_lum);
                }
                else if (_style == RevitProject.Elements.InitialIntensity.Illuminance)
                {
                    // The distance is converted into internal length units on every loop pass,
                    // because the conversion happens inside the loop.
                    var distance = valueB * Specimens.ToInternalUnits("Length", ConvertBy.SpecType);
                    var _ill = new InitialIlluminanceIntensity(distance, valueA);
                    lt.SetInitialIntensity(_ill);
                }
                else
                {
                    // The wattage constructor receives valueB first and valueA second, so valueA
                    // is the wattage and valueB the efficacy, matching the [wattage, efficacy]
                    // order GetLightIntensity reports.
                    var _watt = new InitialWattageIntensity(valueB, valueA);
                    lt.SetInitialIntensity(_watt);
                }
            }

            // clear out temp stuff
            lightFamily.Dispose();
            FamilyServices.DeleteFamilyType(doc, tempType);
            doc.FamilyManager.CurrentType = currentType;
            Services.TransactionClose();

            return familyType;
        }

        /// <summary>
        /// <search>???</search>
        /// </summary>
        public static List<FamilyType> SetLightLossFactor([DefaultArgument("null")]Document familyDocument, List<FamilyType> familyType, [DefaultArgument("Util.Dif(\"LossFactor.Basic\")")] object style, double value = 1.75, double temperature = 1, double voltage = 1, double ballast = 1, double tilt = 1, double surface = 1, double lumen = 1, double luminaire = 1)
        {
            var guid = string.Format("{0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            var doc = FamilyDocument.InitFamilyDocument(familyDocument);

            // check the document is lighting fixtures
            FamilyServices.VerifyIsLightingFixtures(doc);

            // init environment settings
            var types = familyType.Select(x => x.WrappedType).ToList();

            var currentType = doc.FamilyManager.CurrentType;
            Services.TransactionEnsure(doc, guid);
            var tempType = FamilyServices.ResetFamilyTypes(doc);

            LightFamily lightFamily = null;
            List<LightType> lightTypes = null;
            FamilyServices.GetLightTypes(doc, types, out lightFamily, out lightTypes);

            // parse loss factor style
            var _style = (RevitProject.Elements.LossFactor)Services.ParseToEnum(typeof(RevitProject.Elements.LossFactor), style);

            // The basic style uses only value, and the advanced style uses the seven individual
            // factors while ignoring value.
            if (_style == RevitProject.Elements.LossFactor.Basic)
            {
                lightTypes.ForEach(x => {
                    var loss = new BasicLossFactor(value);
                    x.SetLossFactor(loss);
                });
            }
            else
            {
                lightTypes.ForEach(x => {
                    // The constructor takes its arguments in the order ballast, lumen, tilt,
                    // luminaire, surface, temperature, voltage, which is not the order of the
                    // method's parameters, so each factor is matched by name here.
                    var loss = new AdvancedLossFactor(ballast, lumen, tilt, luminaire, surface, temperature, voltage);
                    x.SetLossFactor(loss);
                });
            }

            // clear out temp stuff
            lightFamily.Dispose();
            FamilyServices.DeleteFamilyType(doc, tempType);
            doc.FamilyManager.CurrentType = currentType;
            Services.TransactionClose();

            return familyType;
        }

        /// <summary>
        /// <search>???</search>
        /// </summary>
        public static List<FamilyType> SetLightPresetColor([DefaultArgument("null")]Document familyDocument, List<FamilyType> familyType, [DefaultArgument("Util.Def(\"ColorPreset.FluorescentWarm\")")] object color)
        {
            var guid = string.Format("{0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            var doc = FamilyDocument.InitFamilyDocument(familyDocument);

            // check the document is lighting fixtures
            FamilyServices.VerifyIsLightingFixtures(doc);

            // init environment settings
            var types = familyType.Select(x => x.WrappedType).ToList();

            var currentType = doc.FamilyManager.CurrentType;
            Services.TransactionEnsure(doc, guid);
            var tempType = FamilyServices.ResetFamilyTypes(doc);

            LightFamily lightFamily = null;
            List<LightType> lightTypes = null;
            FamilyServices.GetLightTypes(doc, types, out lightFamily, out lightTypes);

            // parse color preset
            var _color = (ColorPreset)Services.ParseToEnum(typeof(ColorPreset), color);

            // Every light type receives a new preset color built from the same parsed preset.
            lightTypes.ForEach(x => {
                var preset = new PresetInitialColor(_color);
                x.SetInitialColor(preset);
            });

            // clear out temp stuff
            lightFamily.Dispose();
            FamilyServices.DeleteFamilyType(doc, tempType);
            doc.FamilyManager.CurrentType = currentType;
            Services.TransactionClose();

            return familyType;
        }

        /// <summary>
        /// <search>???</search>
        /// </summary>
        public static List<FamilyType> SetLightCustomColor([DefaultArgument("null")]Document familyDocument, List<FamilyType> familyType, double value = 3200)
        {
            var guid = string.Format("{0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            var doc = FamilyDocument.InitFamilyDocument(familyDocument);

            // check the document is lighting fixtures
            FamilyServices.VerifyIsLightingFixtures(doc);

            // init environment settings
            var types = familyType.Select(x => x.WrappedType).ToList();

            var currentType = doc.FamilyManager.CurrentType;
            Services.TransactionEnsure(doc, guid);
            var tempType = FamilyServices.ResetFamilyTypes(doc);

            LightFamily lightFamily = null;
            List<LightType> lightTypes = null;
            FamilyServices.GetLightTypes(doc, types, out lightFamily, out lightTypes);

            // Every light type receives a new custom color built from value.
            lightTypes.ForEach(x => {
                var cus = new CustomInitialColor(value);
                x.SetInitialColor(cus);
            });

            // clear out temp stuff
            lightFamily.Dispose();
            FamilyServices.DeleteFamilyType(doc, tempType);
            doc.FamilyManager.CurrentType = currentType;
            Services.TransactionClose();

            return familyType;
        }

        /// <summary>
        /// <search>???</search>
        /// </summary>
        public static List<FamilyType> SetLightFluxIntensity([DefaultArgument("null")]Document familyDocument, List<FamilyType> familyType, double value = 1380)
        {
            var guid = string.Format("{0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            var doc = FamilyDocument.InitFamilyDocument(familyDocument);

            // check the document is lighting fixtures
            FamilyServices.VerifyIsLightingFixtures(doc);

            // init environment settings
            var types = familyType.Select(x => x.WrappedType).ToList();

            var currentType = doc.FamilyManager.CurrentType;
            Services.TransactionEnsure(doc, guid);
            var tempType = FamilyServices.ResetFamilyTypes(doc);

            LightFamily lightFamily = null;
            List<LightType> lightTypes = null;
            FamilyServices.GetLightTypes(doc, types, out lightFamily, out lightTypes);

            // Every light type receives a new flux intensity of value.
            lightTypes.ForEach(x => {
                var flux = new InitialFluxIntensity(value);
                x.SetInitialIntensity(flux);
            });

            // clear out temp stuff
            lightFamily.Dispose();
            FamilyServices.DeleteFamilyType(doc, tempType);
            doc.FamilyManager.CurrentType = currentType;
            Services.TransactionClose();

            return familyType;
        }

        /// <summary>
        /// <search>???</search>
        /// </summary>
        public static List<FamilyType> SetLightLuminousIntensity([DefaultArgument("null")]Document familyDocument, List<FamilyType> familyType, double value = 109.82)
        {
            var guid = string.Format("{0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            var doc = FamilyDocument.InitFamilyDocument(familyDocument);

            // check the document is lighting fixtures
            FamilyServices.VerifyIsLightingFixtures(doc);

            // init environment settings
            var types = familyType.Select(x => x.WrappedType).ToList();

            var currentType = doc.FamilyManager.CurrentType;
            Services.TransactionEnsure(doc, guid);
            var tempType = FamilyServices.ResetFamilyTypes(doc);

            LightFamily lightFamily = null;
            List<LightType> lightTypes = null;
            FamilyServices.GetLightTypes(doc, types, out lightFamily, out lightTypes);

            // Every light type receives a new luminous intensity of value.
            lightTypes.ForEach(x => {
                var lum = new InitialLuminousIntensity(value);
                x.SetInitialIntensity(lum);
            });

            // clear out temp stuff
            lightFamily.Dispose();
            FamilyServices.DeleteFamilyType(doc, tempType);
            doc.FamilyManager.CurrentType = currentType;
            Services.TransactionClose();

            return familyType;
        }

        /// <summary>
        /// <search>???</search>
        /// </summary>
        public static List<FamilyType> SetLightIlluminanceIntensity([DefaultArgument("null")]Document familyDocument, List<FamilyType> familyType, double illuminance = 11.82, double distance = 3048)
        {
            var guid = string.Format("{0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            var doc = FamilyDocument.InitFamilyDocument(familyDocument);

            // check the document is lighting fixtures
            FamilyServices.VerifyIsLightingFixtures(doc);

            // init environment settings
            var types = familyType.Select(x => x.WrappedType).ToList();

            var currentType = doc.FamilyManager.CurrentType;
            Services.TransactionEnsure(doc, guid);
            var tempType = FamilyServices.ResetFamilyTypes(doc);

            LightFamily lightFamily = null;
            List<LightType> lightTypes = null;
            FamilyServices.GetLightTypes(doc, types, out lightFamily, out lightTypes);

            // The distance is converted into internal length units once, before the loop, so every
            // type receives the same converted distance paired with illuminance.
            distance *= Specimens.ToInternalUnits("Length", ConvertBy.SpecType);
            lightTypes.ForEach(x => {
                var ill = new InitialIlluminanceIntensity(distance, illuminance);
                x.SetInitialIntensity(ill);
            });

            // clear out temp stuff
            lightFamily.Dispose();
            // The local light type list is cleared after the family is disposed, just as in
            // GetLightIntensity.
            lightTypes.Clear();
            FamilyServices.DeleteFamilyType(doc, tempType);
            doc.FamilyManager.CurrentType = currentType;
            Services.TransactionClose();

            return familyType;
        }

        /// <summary>
        /// <search>???</search>
        /// </summary>
        public static List<FamilyType> SetLightWattageIntensity([DefaultArgument("null")]Document familyDocument, List<FamilyType> familyType, double wattage = 9.29, double efficacy = 148.54)
        {
            var guid = string.Format("{0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            var doc = FamilyDocument.InitFamilyDocument(familyDocument);

            // check the document is lighting fixtures
            FamilyServices.VerifyIsLightingFixtures(doc);

            // init environment settings
            var types = familyType.Select(x => x.WrappedType).ToList();

            var currentType = doc.FamilyManager.CurrentType;
            Services.TransactionEnsure(doc, guid);
            var tempType = FamilyServices.ResetFamilyTypes(doc);

            LightFamily lightFamily = null;
            List<LightType> lightTypes = null;
            FamilyServices.GetLightTypes(doc, types, out lightFamily, out lightTypes);

            lightTypes.ForEach(x => {
                // The constructor receives efficacy first and wattage second, the same argument
                // order SetLightIntensity uses for its wattage branch.
                var watt = new InitialWattageIntensity(efficacy, wattage);
                x.SetInitialIntensity(watt);
            });

            // clear out temp stuff
            lightFamily.Dispose();
            FamilyServices.DeleteFamilyType(doc, tempType);
            doc.FamilyManager.CurrentType = currentType;
            Services.TransactionClose();

            return familyType;
        }

        /// <summary>
        /// <search>???</search>
        /// </summary>
        public static List<FamilyType> SetBasicLossFactor([DefaultArgument("null")]Document familyDocument, List<FamilyType> familyType, double value = 1.75)
        {
            var guid = string.Format("{0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            var doc = FamilyDocument.InitFamilyDocument(familyDocument);

            // check the document is lighting fixtures
            FamilyServices.VerifyIsLightingFixtures(doc);

            // init environment settings
            var types = familyType.Select(x => x.WrappedType).ToList();

            var currentType = doc.FamilyManager.CurrentType;
            Services.TransactionEnsure(doc, guid);
            var tempType = FamilyServices.ResetFamilyTypes(doc);

            LightFamily lightFamily = null;
            List<LightType> lightTypes = null;
            FamilyServices.GetLightTypes(doc, types, out lightFamily, out lightTypes);

            // Every light type receives a new basic loss factor of value, replacing any advanced
            // factor it had.
            lightTypes.ForEach(x => {
                var basic = new BasicLossFactor(value);
                x.SetLossFactor(basic);
            });

            // clear out temp stuff
            lightFamily.Dispose();
            FamilyServices.DeleteFamilyType(doc, tempType);
            doc.FamilyManager.CurrentType = currentType;
            Services.TransactionClose();

            return familyType;
        }

        /// <summary>
        /// <search>???</search>
        /// </summary>
        public static List<FamilyType> SetAdvancedLossFactor([DefaultArgument("null")]Document familyDocument, List<FamilyType> familyType, double temperature = 1, double voltage = 1, double ballast = 1, double tilt = 1, double surface = 1, double lumen = 1, double luminaire = 1)
        {
            var guid = string.Format("{0}.{1}", MethodBase.GetCurrentMethod().DeclaringType.Name, MethodBase.GetCurrentMethod().Name);
            var doc = FamilyDocument.InitFamilyDocument(familyDocument);

            // check the document is lighting fixtures
            FamilyServices.VerifyIsLightingFixtures(doc);

            // init environment settings
            var types = familyType.Select(x => x.WrappedType).ToList();

            var currentType = doc.FamilyManager.CurrentType;
            Services.TransactionEnsure(doc, guid);
            var tempType = FamilyServices.ResetFamilyTypes(doc);

            LightFamily lightFamily = null;
            List<LightType> lightTypes = null;
            FamilyServices.GetLightTypes(doc, types, out lightFamily, out lightTypes);

            lightTypes.ForEach(x => {
                // The seven factors are passed in constructor order, ballast, lumen, tilt,
                // luminaire, surface, temperature, voltage, and the same values are applied to
                // every type.
                var adv = new AdvancedLossFactor(
                    ballast,
                    lumen,
                    tilt,
                    luminaire,
                    surface,
                    temperature,
                    voltage);
                x.SetLossFactor(adv);
            });

            // clear out temp stuff
            lightFamily.Dispose();
            FamilyServices.DeleteFamilyType(doc, tempType);
            doc.FamilyManager.CurrentType = currentType;
            Services.TransactionClose();

            return familyType;
        }

    }

}
