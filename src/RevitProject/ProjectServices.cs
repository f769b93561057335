/*
 * Maps user-typed filter rule names and comparison symbols to canonical rule name strings, and
 * rejects Area instances where another spatial element is required.
 */
using Autodesk.DesignScript.Runtime;
using Orchid.Notifications;

using Revit.Filter;

namespace Orchid.RevitProject
{
  [IsVisibleInDynamoLibrary(false)]
  internal class ProjectServices
  {
    #region Internal

    /// <summary>
    /// RuleString accepts both GeaterOrEqual and GreaterOrEqual as spellings of "GreaterOrEqual".
    /// </summary>
    internal enum RuleType
    {
      BeginsWith = 0,
      Contains = 1,
      EndsWith = 2,
      Equals = 3,
      Greater = 4,
      Less = 5,
      GeaterOrEqual = 6,
      GreaterOrEqual = 7,
      LessOrEqual = 8,
      NotBeginsWith = 9,
      NotContains = 10,
      NotEndsWith = 11,
      NotEquals = 12
    }

    #endregion

    /// <summary>
    /// Matching ignores case because both the input and the enum names are lowercased. Symbols such
    /// as "==", "&gt;=" and "!=" are also accepted, so "&gt;=" and "GEATERorEqual" both return
    /// "GreaterOrEqual". Any unmatched input throws with the DynamoBase.InvalidFilterType message,
    /// and a null input throws at ToLower.
    /// </summary>
    internal static string RuleString(string ruleType)
    {
      var r = ruleType.ToLower();
      if (r == FilterRule.RuleType.BeginsWith.ToString().ToLower()) { return "BeginsWith"; }
      if (r == FilterRule.RuleType.Contains.ToString().ToLower()) { return "Contains"; }
      if (r == FilterRule.RuleType.EndsWith.ToString().ToLower()) { return "EndsWith"; }
      if (r == FilterRule.RuleType.Equals.ToString().ToLower() || r == "==") { return "Equals"; }
      if (r == FilterRule.RuleType.Greater.ToString().ToLower() || r == ">") { return "Greater"; }
      if (r == FilterRule.RuleType.Less.ToString().ToLower() || r == "<")  { return "Less"; }
      if (r == RuleType.GeaterOrEqual.ToString().ToLower() || r == RuleType.GreaterOrEqual.ToString().ToLower() || r == ">=")  { return "GreaterOrEqual"; }
      if (r == FilterRule.RuleType.LessOrEqual.ToString().ToLower() || r == "<=")  { return "LessOrEqual"; }
      if (r == FilterRule.RuleType.NotBeginsWith.ToString().ToLower())  { return "NotBeginsWith"; }
      if (r == FilterRule.RuleType.NotContains.ToString().ToLower())  { return "NotContains"; }
      if (r == FilterRule.RuleType.NotEndsWith.ToString().ToLower())  { return "NotEndsWith"; }
      if (r == FilterRule.RuleType.NotEquals.ToString().ToLower() || r == "!=") { return "NotEquals"; }

      throw (new System.Exception(DynamoBase.InvalidFilterType));
    }
    internal static void VerifyIsNotArea(Autodesk.Revit.DB.SpatialElement spatialElement)
    {
      // The check compares the exact runtime type, so only an instance whose type is exactly Area
      // throws.
      if ((object)spatialElement.GetType() == typeof(Autodesk.Revit.DB.Area)) { throw (new System.Exception(OrchidBase.InvalidType)); }
    }
  }
}
