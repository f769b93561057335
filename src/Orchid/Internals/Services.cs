using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

using Autodesk.Revit.ApplicationServices;
using RevitServices.Persistence;
using RevitServices.Transactions;

namespace Orchid.Internals
{
    /// <summary>
    /// Services shared by the nodes: transactions, list shapes, enums, versions and files.
    /// </summary>
    internal static class Services
    {
        #region Transactions

        /// <summary>Opens (or joins) the transaction of the node on a document.</summary>
        internal static void TransactionEnsure(Autodesk.Revit.DB.Document doc, string TransacName)
        {
            TransactionManager.Instance.EnsureInTransaction(doc);
        }

        /// <summary>The node is done with its transaction; it is committed with the run.</summary>
        internal static void TransactionClose()
        {
            TransactionManager.Instance.TransactionTaskDone();
        }

        /// <summary>Commits the node's transaction now, for work that needs the result at once.</summary>
        internal static void TransactionDone()
        {
            TransactionManager.Instance.ForceCloseTransaction();
        }

        /// <summary>Ends the transaction on a given document: committed now unless it is the current document.</summary>
        internal static void TransactionEnd(Revit.Application.Document doc)
        {
            var document = doc?.ToRevitType();

            if (document == null || document == DocumentManager.Instance.CurrentDBDocument) TransactionClose();
            else TransactionDone();
        }

        /// <summary>Closes any open transaction, before work that Revit refuses inside one.</summary>
        internal static void KillTransactionManager()
        {
            TransactionManager.Instance.ForceCloseTransaction();
        }

        #endregion

        #region Lists

        /// <summary>The single item of a list of one, else the list.</summary>
        internal static object SingleOrSeveral(this IEnumerable items)
        {
            var list = items.Cast<object>().ToList();
            return list.Count == 1 ? list[0] : list;
        }

        /// <summary>The same for callers holding the items as one object: an item that is no list stays as it is.</summary>
        internal static object SingleOrSeveral(object items)
        {
            return items is IEnumerable list && !(items is string) ? list.SingleOrSeveral() : items;
        }

        /// <summary>All the items of a nested list, at any depth, in one list.</summary>
        internal static IEnumerable Flatten(this IEnumerable items)
        {
            foreach (var item in items)
            {
                if (item is IEnumerable nested && !(item is string))
                {
                    foreach (var inner in nested.Flatten()) yield return inner;
                }
                else
                {
                    yield return item;
                }
            }
        }

        /// <summary>The index just after the last item of a nested list.</summary>
        internal static IList CountMax(IList nested)
        {
            return new List<object> { nested.Count };
        }

        #endregion

        #region Values

        internal static object ParseToEnum(Type enumType, object value)
        {
            return Enum.Parse(enumType, value.ToString(), true);
        }

        /// <summary>Whether a value is a number of any numeric type.</summary>
        internal static bool IsNumber(this object value)
        {
            return value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint
                || value is long || value is ulong || value is float || value is double || value is decimal;
        }

        internal static bool IsWithin(double value, double min, double max)
        {
            return value >= min && value <= max;
        }

        internal static bool IsInteger(double value)
        {
            return value == System.Math.Truncate(value);
        }

        internal static string RemoveWhitespace(string text)
        {
            return new string(text.Where(x => !char.IsWhiteSpace(x)).ToArray());
        }

        internal static bool NotValidFileName(string name)
        {
            return string.IsNullOrWhiteSpace(name) || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0;
        }

        #endregion

        #region Application

        private static Application App => DocumentManager.Instance.CurrentUIApplication.Application;

        /// <summary>The Revit version, e.g. 2025.</summary>
        internal static double RevitVersion => double.Parse(App.VersionNumber, CultureInfo.InvariantCulture);

        /// <summary>The Revit version with its update, e.g. 2025.3.</summary>
        internal static double RevitSubVersion => double.Parse(App.SubVersionNumber, CultureInfo.InvariantCulture);

        /// <summary>The culture name of a Revit language.</summary>
        internal static string PatchCulture(LanguageType language)
        {
            switch (language)
            {
                case LanguageType.German: return "de-DE";
                case LanguageType.Spanish: return "es-ES";
                case LanguageType.French: return "fr-FR";
                case LanguageType.Italian: return "it-IT";
                case LanguageType.Dutch: return "nl-NL";
                case LanguageType.Chinese_Simplified: return "zh-CN";
                case LanguageType.Chinese_Traditional: return "zh-TW";
                case LanguageType.Japanese: return "ja-JP";
                case LanguageType.Korean: return "ko-KR";
                case LanguageType.Russian: return "ru-RU";
                case LanguageType.Czech: return "cs-CZ";
                case LanguageType.Polish: return "pl-PL";
                case LanguageType.Hungarian: return "hu-HU";
                case LanguageType.Brazilian_Portuguese: return "pt-BR";
                case LanguageType.English_GB: return "en-GB";
                default: return "en-US";
            }
        }

        /// <summary>Writes a resource embedded in Orchid to a file.</summary>
        internal static void GetEmbeddedResourceFile(string targetFilePath, string manifestResourceName)
        {
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(manifestResourceName))
            using (var file = File.Create(targetFilePath))
            {
                stream.CopyTo(file);
            }
        }

        #endregion
    }
}
