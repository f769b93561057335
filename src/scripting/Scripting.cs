/*
 * Builds package and definition folder paths from the preset Dynamo paths and reads the text of a
 * script file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Orchid.Common
{
  public class Scripting
  {
    #region Private constructors

    private Scripting()
    {
    }

    #endregion

    /// <summary>
    /// Returns the installed Dynamo packges path.
    /// </summary>
    /// <returns name="Paths">Collection of packages paths.</returns>
    [Obsolete("\"Scripting.DynamoPackagesPath\" is deprecated, please use \"Dynamo.PackagesPath\" instead.")]
    public static System.Collections.Generic.List<string> DynamoPackagesPath()
    {
      // Each preset path is cast to string and gets "\packages" appended, so "X" becomes
      // "X\packages".
      var result = AdeskApp.Dynamo.PresetDynamoPath().Cast<string>().Select(r => $"{r}\\packages").ToList();
      return result;
    }

    /// <summary>
    /// Returns the installed Dynamo definitions path.
    /// </summary>
    /// <returns name="Paths">Collection of definitions paths.</returns>
    [Obsolete("\"Scripting.DynamoDefinitionsPath\" is deprecated, please use \"Dynamo.DefinitionsPath\" instead.")]
    public static System.Collections.Generic.List<string> DynamoDefinitionsPath()
    {
      // Works the same way as the packages list, but appends "\definitions".
      var result = AdeskApp.Dynamo.PresetDynamoPath().Cast<string>().Select(r => $"{r}\\definitions").ToList();
      return result;
    }

    public static string ScriptFileReader(string path, string file, bool refresh = false)
    {
      path = Environment.ExpandEnvironmentVariables(path);

      try
      {
        // Only path has environment variables expanded, and file is appended with no separator, so
        // path must end with its own separator; for example, "%TEMP%\" plus "a.py".
        return File.ReadAllText(path + file);
      }
      catch (Exception)
      {
        throw;
      }
    }
  }
}
