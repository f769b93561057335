using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using Autodesk.DesignScript.Runtime;
using Dynamo;
using Dynamo.Graph.Nodes;
using Orchid.Internals;
using Orchid.Notifications;
using Revit.Application;

namespace Orchid.RevitFamily
{
    /// <summary>
    /// Wraps a Revit FamilyType.
    /// </summary>
    public class FamilyType
    {

        /// <summary>
        /// This is hidden from the Dynamo library so the raw Revit type is not shown as a node.
        /// </summary>
        [IsVisibleInDynamoLibrary(false)]
        public Autodesk.Revit.DB.FamilyType WrappedType { get; private set; }


        internal FamilyType(Autodesk.Revit.DB.FamilyType wrappedType)
        {
            WrappedType = wrappedType;
        }
        
        /// <summary>
        /// the Name of the family type.
        /// </summary>
        public string Name => WrappedType.Name;

        public override string ToString() => $"Family Type : {Name}";
        

        #region Syngleton/Cross-Conversions

        /// <summary>
        /// This is kept only for existing graphs and builds the same wrapper as the constructor.
        /// </summary>
        [Obsolete("\"FamilyType.ToOrchidType\" is deprecated, please use \"Object.ToOrchidType\" instead.")]
        public static RevitFamily.FamilyType ToOrchidType(Autodesk.Revit.DB.FamilyType familyType)
        {
            return new RevitFamily.FamilyType(familyType);
        }
        /// <summary>
        /// This is kept only for existing graphs and returns the wrapped element unchanged.
        /// </summary>
        [Obsolete("\"FamilyType.ToRevitType\" is deprecated, please use \"Object.ToRevitType\" instead.")]
        public static Autodesk.Revit.DB.FamilyType ToRevitType(RevitFamily.FamilyType familyType)
        {
            return familyType.WrappedType;
        }

        #endregion


        #region Query
        /// <summary>
        /// Gets the current family type.
        /// </summary>
        /// <returns name="FamilyType">the current family type</returns>
        [NodeCategory("Query")]
        public static RevitFamily.FamilyType Current()
        {
            return Current(null);
        }
        /// <summary>
        /// Gets the current family type.
        /// </summary>
        /// <param name="familyDocument">optional, the source document, if not provided the current document will be taken</param>
        /// <returns name="FamilyType">the current family type</returns>
        [NodeCategory("Query")]
        public static RevitFamily.FamilyType Current([DefaultArgument("null")]Revit.Application.Document familyDocument)
        {
            /// 1a. Init params
            string orchidMethod = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";
            Autodesk.Revit.DB.Document document = RevitFamily.FamilyDocument.InitFamilyDocument(familyDocument);
            Internals.Services.TransactionEnsure(document, TransacName: orchidMethod);
            /// 1b. Init variables
            FamilyServices.CleanFamilyTypes(document);
            /// 4. Node exec
            Internals.Services.TransactionEnd(familyDocument);

            RevitFamily.FamilyType result = new RevitFamily.FamilyType(document.FamilyManager.CurrentType);

            return result;
        }
        
        /// <summary>
        /// Gets the Family Type in a Document.
        /// </summary>
        /// <returns name="FamilyType">the Family Types found in a Document.</returns>
        [NodeCategory("Query")]
        public static List<RevitFamily.FamilyType> InDocument()
        {
            return InDocument(null);
        }
        /// <summary>
        /// Gets the Family Type in a Document.
        /// </summary>
        /// <param name="familyDocument">optional, the specific document, if not provided the current document will be taken</param>
        /// <returns name="FamilyType">the Family Types found in a Document.</returns>
        [NodeCategory("Query")]
        public static List<RevitFamily.FamilyType> InDocument([DefaultArgument("null")]Revit.Application.Document familyDocument)
        {
            /// 1a. Init params
            string orchidMethod = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";
            Autodesk.Revit.DB.Document document = RevitFamily.FamilyDocument.InitFamilyDocument(familyDocument);
            Internals.Services.TransactionEnsure(document, TransacName: orchidMethod);
            /// 1b. Init variables
            FamilyServices.CleanFamilyTypes(document);
            /// 4. Node exec
            Internals.Services.TransactionEnd(familyDocument);

            // The result is ordered by name, not by the order in the family manager.
            var orchidResult =
                document.FamilyManager.Types.OfType<Autodesk.Revit.DB.FamilyType>().OrderBy(x => x.Name)
                    .Select(x => new RevitFamily.FamilyType(x)).ToList();

            return orchidResult;

        }

        #endregion

        #region Create

        /// <summary>
        /// Creates a new family type.
        /// </summary>
        /// <param name="familyDocument">optional, the source document, if not provided the current document will be taken</param>
        /// <param name="name">name of the family type name</param>
        /// <returns name="FamilyType">the current family type</returns>
        [NodeCategory("Create")]
        public static object/*RevitFamily.FamilyType*/ Create([DefaultArgument("null")]Revit.Application.Document familyDocument, [DefaultArgument("null")] string name)
        {
            /// 1a. Init params
            string orchidMethod = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";
            Autodesk.Revit.DB.Document _document = RevitFamily.FamilyDocument.InitFamilyDocument(familyDocument);
            // The transaction is opened before NewType because creating a type modifies the
            // document.
            Internals.Services.TransactionEnsure(_document, TransacName: orchidMethod);
            
            /// 1b. Init variables
            Autodesk.Revit.DB.FamilyType _familyType = null;
            try
            {
                // A null name creates no type. A fallback type is chosen further down instead.
                if (name != null)
                    _familyType = _document.FamilyManager.NewType(name);
            }
            catch (Exception)
            {
                // Any failure from NewType is reported as a name clash, and the original exception
                // is discarded.
                throw new Exception(DynamoBase.NameAlreadyInUse);
            }

            FamilyServices.CleanFamilyTypes(_document);

            object result;

            // With no name, the type named like the document title is preferred. Otherwise the
            // first type is used, which is null when the family has no types.
            if (name == null)
            {
                var types = _document.FamilyManager.Types.OfType<Autodesk.Revit.DB.FamilyType>();
                _familyType = types.Where(x => x.Name == _document.Title).FirstOrDefault();

                if (_familyType == null)
                    _familyType = types.FirstOrDefault();
            }

            // The new or chosen type becomes current, still inside the transaction opened above.
            _document.FamilyManager.CurrentType = _familyType;
            /// 4. Node exec
            Internals.Services.TransactionEnd(familyDocument);

            result = new RevitFamily.FamilyType(_familyType);

            return result;
        }
        
        #endregion

        #region Modify

        /// Get
        /// <summary>
        /// Gets the specified Family Type within a document.
        /// </summary>
        /// <param name="name">the name of the Family Type</param>
        /// <returns name="FamilyType">A Family Type within the current document</returns>
        [NodeCategory("Query")]
        public static RevitFamily.FamilyType ByName(string name)
        {
            return ByName(null, name);
        }
        /// <summary>
        /// Gets the specified Family Type within a document.
        /// </summary>
        /// <param name="familyDocument">optional, the specified document</param>
        /// <param name="name"> the name of the Family Type</param>
        /// <returns name="FamilyType">A Family Type within the current document</returns>
        [NodeCategory("Query")]
        public static RevitFamily.FamilyType ByName([DefaultArgument("null")]Revit.Application.Document familyDocument, string name)
        {
            /// 1a. Init params
            string orchidMethod = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";
            Autodesk.Revit.DB.Document document = RevitFamily.FamilyDocument.InitFamilyDocument(familyDocument);
            /// 1b. Init variables
            Autodesk.Revit.DB.FamilyType parameter = null;
            try
            {
                // The match is exact and case-sensitive, and the first type in enumeration order
                // wins.
                parameter = document.FamilyManager.Types.OfType<Autodesk.Revit.DB.FamilyType>().Where(x => x.Name == name).FirstOrDefault();
                if (parameter == null)
                    throw new Exception(DynamoBase.TypeNotFound);
            }
            catch (NullReferenceException)
            {
                throw new Exception(DynamoBase.TypeNotFound);
            }
            // The transaction is opened only after the lookup succeeds, so a missing name throws
            // before any transaction is started.
            Internals.Services.TransactionEnsure(document, TransacName: orchidMethod);
            // This lookup also changes the document: the found type becomes the current type.
            document.FamilyManager.CurrentType = parameter;
            
            /// 4. Node exec
            Internals.Services.TransactionEnd(familyDocument);

            RevitFamily.FamilyType result = new RevitFamily.FamilyType(parameter);

            return result;
        }

        /// Rename
        /// <summary>
        /// Renames the inputted Family Type.
        /// </summary>
        /// <param name="familyDocument">optional, the source document, if not provided the current document will be taken</param>
        /// <param name="sourceName">a list of current family types name</param>
        /// <param name="targetName">a list of new family types name</param>
        /// <param name="condense">should we return a single result if a single result is available?</param>
        /// <returns name="FamilyType">A Family Type within a document, return only one if condense is true and only one result is available</returns>
        public static object/*RevitFamily.FamilyType*/ Rename([DefaultArgument("null")] Revit.Application.Document familyDocument,IEnumerable<string> sourceName, IEnumerable<string> targetName, bool condense = true)
        {
            /// 1a. Init params
            string orchidMethod = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";
            Autodesk.Revit.DB.Document _document = RevitFamily.FamilyDocument.InitFamilyDocument(familyDocument);
            // Targets are paired with sources by position, so both lists must be the same length.
            if (sourceName.Count() != targetName.Count())
            {
                throw new ArgumentException(OrchidBase.InvalidKeysLenghtErrorMessage);
            }
            // Every family type is paired with every source name, and source i is paired with
            // target i. For example, 3 types and 2 names give 6 links. Only links whose type name
            // equals the source are acted on later.
            List<RenameLink<Autodesk.Revit.DB.FamilyType, string, string>> pTChain = _document.FamilyManager.Types.OfType<Autodesk.Revit.DB.FamilyType>().SelectMany(type => sourceName.Select((source, i) => new RenameLink<Autodesk.Revit.DB.FamilyType, string, string>(type, source, targetName.ToArray()[i]))).ToList();
            Internals.Services.TransactionEnsure(_document, TransacName: orchidMethod);

            List<RevitFamily.FamilyType> result = new List<RevitFamily.FamilyType>();
            pTChain.ForEach(x =>
            {
                // Name is read when each link runs, not when the chain is built. With sources A,B
                // and targets B,C, a type named A is first renamed B and then C, and it is added
                // to the result twice. Source names that match no type produce nothing and raise
                // no error.
                if (x.type.Name == x.source)
                {

                    try
                    {
                        // RenameCurrentType only acts on the current type, so the type must be
                        // made current first. The last renamed type stays current afterwards.
                        _document.FamilyManager.CurrentType = x.type;
                        _document.FamilyManager.RenameCurrentType(x.val);
                        result.Add(new RevitFamily.FamilyType(x.type));
                    }
                    catch (NullReferenceException) { throw new Exception(DynamoBase.TypeNotFound); }
                }
            });

            /// 4. Node exec
            Internals.Services.TransactionEnd(familyDocument);
            // With condense false the result is always a list, even when nothing was renamed.
            return condense ? result.SingleOrSeveral() : result;
        }

        /// Remove
        /// <summary>
        /// Removes the inputted Family Type from the current document if not null.
        /// </summary>
        /// <param name="familyDocument">optional, the source document, if not provided the current document will be taken</param>
        /// <param name="familyType">optional, the family type to be removed</param>
        /// <returns name="Removed">Wether the family type was removed or not</returns>
        public static object/*RevitFamily.FamilyType*/ Delete([DefaultArgument("null")] Revit.Application.Document familyDocument, [DefaultArgument("null")] FamilyType familyType)
        {
            /// 1a. Init params
            string orchidMethod = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";
            Autodesk.Revit.DB.Document _document = RevitFamily.FamilyDocument.InitFamilyDocument(familyDocument);
            // With no type given, the current type is the one deleted.
            familyType = familyType ?? new RevitFamily.FamilyType(_document.FamilyManager.CurrentType);
            bool result = false;
            Autodesk.Revit.DB.FamilyType _familyType = null;
            try
            {
                // The type to delete is found again by name, not through the wrapped element.
                _familyType = _document.FamilyManager.Types.OfType<Autodesk.Revit.DB.FamilyType>().Where(x => x.Name == familyType.Name).FirstOrDefault();
                if (_familyType == null)
                    throw new Exception(DynamoBase.TypeNotFound);
            }
            catch (NullReferenceException)
            {
                throw new Exception(DynamoBase.TypeNotFound);
            }


            Internals.Services.TransactionEnsure(_document, TransacName: orchidMethod);
            // DeleteCurrentType only removes the current type, so the found type is made current
            // first.
            _document.FamilyManager.CurrentType = _familyType;
            _document.FamilyManager.DeleteCurrentType();
            // This is true whenever it is reached. Failures throw instead of returning false.
            result = true;

            /// 4. Node exec
            Internals.Services.TransactionEnd(familyDocument);

            return result;
        }

        #endregion

        /// Gets
        /// <summary>
        /// Gets all nested family symbol present in the document
        /// </summary>
        /// <returns name="nestedFamilies">the nested family symbol</returns>
        [NodeCategory("Query")]
        public static object/*List<Revit.Elements.Elements>*/ GetNested([DefaultArgument("null")] Revit.Application.Document familyDocument, bool condense = true)
        {
            Autodesk.Revit.DB.Document _document = RevitFamily.FamilyDocument.InitFamilyDocument(familyDocument);
            
            // Every FamilySymbol in the document is collected, with no filtering by family or
            // category.
            Autodesk.Revit.DB.ElementClassFilter fs = new Autodesk.Revit.DB.ElementClassFilter(typeof(Autodesk.Revit.DB.FamilySymbol));

            // This sequence is lazy. It is only enumerated when the result is condensed or copied
            // into a list.
            IEnumerable<Revit.Elements.Element> orchidResult =
                new Autodesk.Revit.DB.FilteredElementCollector(_document).WherePasses(fs)
                    .Select(x => Internals.Convert.ToDynamoType(x));

            return condense ? orchidResult.SingleOrSeveral() : orchidResult.ToList();

        }

        /// <summary>
        /// Gets a nested family symbol
        /// </summary>
        /// <param name="familyDocument">optional, the document.</param>
        /// <param name="name">the name of the nested family</param>
        /// <returns name="nestedFamilies">the nested family symbol</returns>
        [NodeCategory("Query")]
        public static Revit.Elements.Element GetNestedByName([DefaultArgument("null")] Revit.Application.Document familyDocument, string name)
        {
            Autodesk.Revit.DB.Document _document = RevitFamily.FamilyDocument.InitFamilyDocument(familyDocument);

            Autodesk.Revit.DB.ElementClassFilter fs = new Autodesk.Revit.DB.ElementClassFilter(typeof(Autodesk.Revit.DB.FamilySymbol));

            var orchidResult =
                new Autodesk.Revit.DB.FilteredElementCollector(_document).WherePasses(fs)
                    .Where(x => x.Name == name).FirstOrDefault();
            
            return (Revit.Elements.Element)Internals.Convert.ToDynamoType(orchidResult);

        }
        
        /// <summary>
        /// Gets a nested family symbol
        /// </summary>
        /// <param name="familyDocument">optional, the document.</param>
        /// <param name="category">the category of the nested family</param>
        /// <param name="condense">should we return a single result if a single result is available?</param>
        /// <returns name="nestedFamilies">the nested family symbol</returns>
        [NodeCategory("Query")]
        public static object/*List<Revit.Elements.Elements>*/ GetNestedByCategory([DefaultArgument("null")] Revit.Application.Document familyDocument, Revit.Elements.Category category, bool condense = true)
        {

            Autodesk.Revit.DB.Document _document = RevitFamily.FamilyDocument.InitFamilyDocument(familyDocument);
            
            Autodesk.Revit.DB.ElementClassFilter fs = new Autodesk.Revit.DB.ElementClassFilter(typeof(Autodesk.Revit.DB.FamilySymbol));

            IEnumerable<Revit.Elements.Element> orchidResult =
                new Autodesk.Revit.DB.FilteredElementCollector(_document).WherePasses(fs).OfType<Autodesk.Revit.DB.FamilySymbol>()
                    .Where(x => x.Category.Name == category.Name)
                    .Select(x => (Revit.Elements.Element)Internals.Convert.ToDynamoType(x));

            return condense ? orchidResult.SingleOrSeveral() : orchidResult.ToList();
        }


    }
}
