using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

using Autodesk.DesignScript.Runtime;
using Dynamo.Graph.Nodes;
using Orchid.Common.Global;
using Orchid.Notifications;

namespace Orchid.Common
{
  public class String
  {
    #region Private constructors

    private String()
    {
    }

    #endregion

    #region GetAllIndexes

    /// <summary>
    ///   Returns a <see cref="IEnumerable{T}"/> that contains all indexes of a text.
    /// </summary>
    /// <param name = "matchString">the text to find indexes of.</param>
    internal static IEnumerable<int> GetAllIndexes(string source, string matchString)
    {
      matchString = Regex.Escape(matchString);
      foreach (Match match in Regex.Matches(source, matchString))
      {
        yield return match.Index;
      }
    }

    #endregion

    #region Concat
    /// <summary>
    /// A wrapper around the .net string.Concat method.
    /// https://msdn.microsoft.com/library/8dbf7bsr(v=VS.80).aspx
    /// N-dimensional deep concatenation. Reurns either a string or a nested list.
    /// </summary>
    /// <param name="list"></param>
    /// <param name="lists"></param>
    /// <returns name="Result">New concatenated list</returns>
    private static IList _Concat(IList list, IList lists)
    {
      var results = new ArrayList();
      for (var i = 0; i < list.Count; i++)
      {
        var subResults = new ArrayList();
        var subLists = list[i] as IList;
        if (subLists != null && subLists != null & subLists.Count != 0)
        {
          for (var j = 0; j < lists.Count; j++)
          {
            subResults.Add((lists[j] as IList)[i]);
          }
          results.Add(_Concat(subLists, subResults));
        }
        else
        {
          for (var j = 0; j < lists.Count; j++)
          {
            subResults.Add((lists[j] as IList)[i]);
          }
          results.Add(string.Concat(subResults.ToArray()));
        }
      }
      return results;
    }
    /// <summary>
    /// A wrapper around the .net string.Concat method.
    /// https://msdn.microsoft.com/library/8dbf7bsr(v=VS.80).aspx
    /// </summary>
    /// <param name="strings"></param>
    /// <returns name="String">New concatenated string.</returns>
    public static IList Concat(params IList[] strings)
    {
      return _Concat(strings[0], strings);
    }

    #endregion

    #region Format

    /// <summary>
    /// A wrapper around the .net string.Format(), formats the given input(s) with the specified format.
    /// https://msdn.microsoft.com/en-us/library/system.string.format(v=vs.110).aspx
    /// </summary>
    /// <param name="string">The format of the given object(s).</param>
    /// <param name="items">A collection of objects to format.</param>
    /// <returns name="Format">A new formatted string.</returns>
    public static string Format(string @string, params object[] items)
    {
      return string.Format(@string, items);
    }

    #endregion

    #region Join

    /// <summary>
    /// A wrapper around the .net join method.
    /// Joines all the strings in @string with to concatenate them together using the string @separator.
    /// </summary>
    /// <param name="string">A list of strings.</param>
    /// <param name="separator">The deliminator to join the strings together.</param>
    /// <returns name="String">A new concatenated string separated by the chosen deliminator.</returns>
    public static string Join(List<string> @string, string separator)
    {
      return string.Join(separator, @string);
    }

    #endregion

    #region Split

    /// <summary>
    /// Split a string into multiple substrings of a list
    ///  using a specified set separator contained in another string.
    /// </summary>
    /// <param name="string"></param>
    /// <param name="separator"></param>
    /// <returns name="SplitString">Substrings as a list.</returns>
    public static string[] Split(string @string, string separator)
    {
      return @string.Split(separator.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
    }

    #endregion

    #region Replace

    /// <summary>
    /// Returns a new string in which a specified string is replaced with another specified string.
    /// </summary>
    /// <param name="string"></param>
    /// <param name="searchFor"></param>
    /// <param name="replaceWith"></param>
    /// <returns name="ReplacedString">A replaced new string.</returns>
    public static string Replace(string @string, List<string> searchFor, List<string> replaceWith)
    {
      var builder = new StringBuilder(@string);

      var i = 0;
      while (i < searchFor.Count)
      {
        try
        {
          builder.Replace(searchFor[i], replaceWith[i]);
        }
        catch (Exception)
        {
        }
        i++;
      }

      return builder.ToString();
    }

    #endregion

    #region Convert To Namespace

    /// <summary>
    ///   Converts the given string to any type.
    /// </summary>
    public static Type ToType(string @string) => ToClass(@string);

    /// <summary>
    /// Converts the given string to any class.
    /// </summary>
    /// <param name="string">String of a Type.</param>
    /// <returns name="Type">Namespace of a class as a string.</returns>
    public static Type ToClass(string @string)
    {
      // First try to load the type directly
      Type type = Type.GetType(@string, false);

      if (type == null)
      {
        // Back up work-around if the above doesn't find the type
        IEnumerable<Assembly> dynamoAssemblies = AppDomain.CurrentDomain
          .GetAssemblies()
          .Where(x =>
          {
            try
            {
              return x.Location.Contains("Dynamo");
            }
            catch (Exception)
            {
              // Many in-memory assemblies throw an exception
              return false;
            }
          });

        type = dynamoAssemblies
          .Select(x => x.GetTypes())
          .SelectMany(x => x.Where(y => y.FullName.Contains(@string)))
          .FirstOrDefault();
      }

      return type;
    }

    #endregion

    #region ToNumber

    /// <summary>
    /// Converts the given text to <see cref="double"/> or <see cref="int"/> number based on the <see cref="Culture.WrappedType"/>.
    /// </summary>
    /// <returns name="Number">Converted number as <see cref="double"/> or <see cref="int"/>.</returns>
    public static object ToNumber(string @string, [DefaultArgument("null")] Global.Culture culture)
    {
      if (int.TryParse(@string, out var i)) { return i; }
      if (double.TryParse(@string, NumberStyles.Number, Culture.GetCultureInfo(ref culture), out var d)) { return d; }
      throw new ArgumentException(OrchidBase.StringToNumberInvalidNumberMessage);
    }

    #endregion

    #region Contains

    /// <summary>
    /// Search for one or multiple entities in a text, and actions the result ao a boolean.
    /// </summary>
    /// <param name="string">The string to find a string in.</param>
    /// <param name="searchFor">The expression to find.</param>
    /// <param name="ignoreCase">Ignore the case of the character in the text.</param>
    /// <returns name="Result">Resulted boolean as <see cref="bool"/>.</returns>
    [NodeCategory("Query")]
    public static bool Contains(string @string, List<string> searchFor, bool ignoreCase = false)
    {
      if (ignoreCase) { @string = @string.ToLowerInvariant(); }
      foreach (var item in searchFor)
      {
        var s = $"*{item}*";
        if (ignoreCase) { s = s.ToLowerInvariant(); }
        var s1 = Regex.Escape(s).Replace("\\*", ".*").Replace("\\?", ".");
        var pattern = $"^{s1}$";
        if (Regex.IsMatch(@string, pattern))
          return true;
      }
      return false;
    }

    #endregion

    #region Substring

    /// <summary>
    ///  Slices the string from the first specified character
    ///  to the second specified character, and outputs the <see cref="string"/> in between.
    /// </summary>
    /// <param name="string">The string you need to slice.</param>
    /// <param name="startsWith">The starting point of slicing.</param>
    /// <param name="endsWith">The ending point of slicing.</param>
    /// <param name="ignoreCase">Disregards the upper and lower case of the characters in cut.</param>
    /// <returns name="Result">Sliced string as <see cref="string"/>.</returns>
    [NodeCategory("Query")]
    public static string Substring(string @string, string startsWith, string endsWith, bool ignoreCase = false)
    {
      var _ignoreCase = ignoreCase ? StringComparison.InvariantCultureIgnoreCase : StringComparison.InvariantCulture;

      try
      {
        var indexOfStartsWith = @string.IndexOf(startsWith, _ignoreCase);
        var indexOfEndsWith = @string.IndexOf(endsWith, indexOfStartsWith + startsWith.Length, _ignoreCase);
        if (indexOfEndsWith < 0) { return null; }
        var endsWithLength = endsWith.Length;
        var result = indexOfEndsWith + endsWithLength;

        return @string.Substring(indexOfStartsWith, result - indexOfStartsWith);
      }
      catch (Exception)
      {
        return null;
      }
    }

    #endregion

  }
}
