/*
 * Lists and parses Revit language values and resolves them into cultures. ByName parses
 * case-insensitively and throws the shared not-found message on failure. Culture accepts either a
 * language value or its name, falling back to ByName when the direct cast fails. It then builds a
 * culture from the name that Services.PatchCulture returns.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Dynamo.Graph.Nodes;
using Autodesk.Revit.ApplicationServices;
using Orchid.Common;
using Orchid.Internals;
using Orchid.Notifications;
using Orchid.Common.Global;



namespace Orchid.AdeskApp
{
    /// <summary>
    /// Orchid language operations
    /// </summary>
    public class Language
    {
        #region Public Methods

        [NodeCategory("Query")]
        public static List<LanguageType> All()
        {
            var langs = 
                ((IEnumerable<LanguageType>)Enum.GetValues(typeof(LanguageType)))
                .ToList();

            return langs;
        }

        [NodeCategory("Query")]
        public static LanguageType
            ByName(string name)
        {
            LanguageType langType;
            // Enum.TryParse also accepts numeric strings, so a digit string parses even if it
            // names no member.
            if (!Enum.TryParse(name, true, out langType))
            {
                throw new Exception(DynamoBase.TypeNotFound);
            }

            return langType;
        }

        [NodeCategory("Query")]
        public static Culture
            Culture(
                object language)
        {
            LanguageType lang;
            try
            {
                lang = (LanguageType)language;
            }
            catch (Exception)
            {
                // Reached when the input is not a language value; input that is not a string makes
                // this cast throw.
                lang = Orchid.AdeskApp.Language.ByName(
                    (string)language);
            }

            string langPatch = Services.PatchCulture(lang);

            return new Culture(System.Globalization.CultureInfo.GetCultureInfo(langPatch));
        }

        private Language() { }


        #endregion



    }
}
