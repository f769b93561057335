using Dynamo.Graph.Nodes;

namespace Orchid.Common
{
  public class Number
  {
    #region Properties
    private const double ZeroMin = -0.000001;
    private const double ZeroMax = 0.000001;
    #endregion

    #region Private constructors

    private Number()
    {
    }

    #endregion

    #region Query number

    /// <summary>
    /// Checks if the given number is a <see cref="double"/> type that's almost zero.
    /// </summary>
    /// <param name="number">Nearly Zero number as <see cref="double"/>.</param>
    /// <returns> property of a nearly zero number as <see cref="bool"/>.</returns>
    [NodeCategory("Query")]
    public static bool IsAlmostZero(double number)
    {
      if (number > ZeroMin && number < ZeroMax) { return true; }
      return false;
    }

    #endregion

    #region Conertions

    public static double ToDouble(int number)
    {
      var result = (double)number;
      return result;
    }

    public static int ToInteger(double number)
    {
      var result = (int)number;
      return result;
    }

    #endregion
  }
}
