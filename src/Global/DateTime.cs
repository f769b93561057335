using System;
using Autodesk.DesignScript.Runtime;

namespace Orchid.Common.Global
{
  public class DateTime
  {
    #region Private constructors

    private DateTime()
    {
    }

    #endregion

    #region Now

    /// <summary>
    /// Returns the <see cref="DateTime"/> object that is set to the current date and time.
    /// </summary>
    /// <param name="culture">The preferred format of the date and time.</param>
    /// <returns name="DateTime">Returns the <see cref="DateTime"/> object as <see cref="System.DateTime"/>.</returns>
    [CanUpdatePeriodically(true)]
    public static System.DateTime Now([DefaultArgument("null")] Culture culture)
    {
      if (culture == null)
      {
        culture = Culture.Current;
      }
      var local = System.DateTime.Now.ToString("T", culture.WrappedType);
      return System.DateTime.Parse(local, culture.WrappedType);
    }

    #endregion

    #region Today

    /// <summary>
    /// Returns the <see cref="DateTime"/> object that is set to the current date.
    /// </summary>
    /// <param name="culture">The preferred format of the date and time.</param>
    /// <returns name="DateTime">Returns the <see cref="DateTime"/> object as <see cref="System.DateTime"/>.</returns>
    public static System.DateTime Today([DefaultArgument("null")] Culture culture)
    {
      if (culture == null)
      {
        culture = Culture.Current;
      }
      var date = System.DateTime.Today.ToString("d", culture.WrappedType);
      return System.DateTime.Parse(date, culture.WrappedType);
    }

    #endregion

  }
}
