using System;
using System.Reflection;
using Autodesk.DesignScript.Runtime;
using Autodesk.Revit.DB;
using Dynamo.Graph.Nodes;
using Revit.Application;
using Orchid.Notifications;

namespace Orchid.RevitFamily
{
    /// <summary>
    /// Reads, sets and removes family parameter formulas.
    /// </summary>
    public class Formula
    {
        private Formula()
        {
        }

        /// <summary>
        /// Gets the specified formula
        /// </summary>
        /// <param name="familyDocument">optional, the specified document, 
        /// if not provided the current document will be taken</param>
        /// <param name="parameterName">the name of parameter to access its formula</param>
        /// <returns name="Formula">A string, representing the parameter formula</returns>
        [NodeCategory("Query")]
        public static string Get([DefaultArgument("null")]Revit.Application.Document familyDocument, string parameterName)
        {
            /// 1a. Init params
            string orchidMethod = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";
            var document = RevitFamily.FamilyDocument.InitFamilyDocument(familyDocument);
            Internals.Services.TransactionEnsure(document, orchidMethod);

            FamilyServices.CleanFamilyTypes(document);

            /// 4. Node exec
            Internals.Services.TransactionEnd(familyDocument);

            string result;
            try
            {
                result = document.FamilyManager.get_Parameter(parameterName).Formula;
            }
            catch (NullReferenceException)
            {
                throw new Exception(DynamoBase.ParameterNotFound);
            }


            return result;
        }
        
       
        /// <summary>
        /// Sets the formula of the specified parameter
        /// </summary>
        /// <param name="familyDocument">optional, the specified document, if not provided the current document will be taken</param>
        /// <param name="parameterName">the name of parameter to access its formula</param>
        /// <param name="value">A string representing the new value of the parameter formula</param>
        /// <returns name="name">the new formula</returns>
        public static object/*RevitFamily.FamilyType*/ Set([DefaultArgument("null")] Revit.Application.Document familyDocument, string parameterName, string value)
        {
            /// 1a. Init params
            string orchidMethod = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";
            var document = RevitFamily.FamilyDocument.InitFamilyDocument(familyDocument);
            Internals.Services.TransactionEnsure(document, orchidMethod);

            FamilyServices.CleanFamilyTypes(document);

            /// After R23, this was throwing a "Argument exception" when failing
             try
            {
                Autodesk.Revit.DB.FamilyParameter parameter = document.FamilyManager.get_Parameter(parameterName);
                document.FamilyManager.SetFormula(parameter, value);
            }
            catch (Autodesk.Revit.Exceptions.ArgumentNullException)
            {
                throw new Exception(DynamoBase.ParameterNotFound);
            }

            /// 4. Node exec
            Internals.Services.TransactionEnd(familyDocument);
            
            return value;
        }

        /// <summary>
        /// Removes the specified formula
        /// </summary>
        /// <param name="familyDocument">optional, the specified document, if not provided the current document will be taken</param>
        /// <param name="parameterName">the name of the parameter</param>
        /// <returns name="name">true, if the formula was sucessfully removed</returns>
        public static bool Remove([DefaultArgument("null")] Revit.Application.Document familyDocument, string parameterName)
        {
            /// 1a. Init params
            string orchidMethod = $"{MethodBase.GetCurrentMethod().DeclaringType.Name}.{MethodBase.GetCurrentMethod().Name}";
            var document = RevitFamily.FamilyDocument.InitFamilyDocument(familyDocument);
            Internals.Services.TransactionEnsure(document, orchidMethod);

            FamilyServices.CleanFamilyTypes(document);
            
            /// After R23, this was throwing a "Argument exception" when failing
            bool result = false;
            try
            {
                Autodesk.Revit.DB.FamilyParameter parameter = document.FamilyManager.get_Parameter(parameterName);
                document.FamilyManager.SetFormula(parameter, null);
                result = true;
            }
            catch (Autodesk.Revit.Exceptions.ArgumentNullException)
            {
                throw new Exception(DynamoBase.ParameterNotFound);
            }

            /// 4. Node exec
            Internals.Services.TransactionEnd(familyDocument);
            
            return result;
        }

    }

}
