using System.Linq;

namespace Orchid.Common
{
  /// <summary>
  /// Only static members exist. The private constructor prevents instances.
  /// </summary>
  public class Math
  {
    #region Private constructors

    private Math()
    {
    }

    #endregion

    /// <summary>
    /// A single shared generator is used because System.Random instances created close together can
    /// share a seed and repeat the same sequence.
    /// </summary>
    private static readonly System.Random SharedRandom = new System.Random();

    /// <summary>
    /// Generate a random number between 0 to a range.
    /// </summary>
    /// <param name="range">Range number. The default is 1.</param>
    /// <returns name="Number">Random generated number as <see cref="double" />.</returns>
    public static double Random(int range = 1)
    {
      // System.Random is not thread-safe. Concurrent calls without this lock can corrupt its
      // state.
      lock (SharedRandom)
      {
        // NextDouble is in [0, 1), so the result is in [0, range). For example, 0.25 with range 10
        // gives 2.5. Range 0 always gives 0, and a negative range gives values in (range, 0].
        return SharedRandom.NextDouble() * range;
      }
    }
    /// <summary>
    /// Generate a list of random numbers between 0 to a range.
    /// </summary>
    /// <param name="amount">Amount of items in the list.</param>
    /// <param name="range">Range number. The default is 1.</param>
    /// <returns name="Numbers">List of random generated numbers as <see cref="System.Collections.Generic.List{double}" />.</returns>
    public static System.Collections.Generic.List<double> RandomList(int amount, int range = 1)
    {
      var result = new System.Collections.Generic.List<double>();
      // The lock is taken once for the whole list rather than once per value.
      lock (SharedRandom)
      {
        // An amount of zero or less returns an empty list.
        for (var i = 0; i < amount; ++i)
        {
          result.Add(SharedRandom.NextDouble() * range);
        }
      }
      return result;
    }

    #region Relational operations
    /// <summary>
    /// Addition operation on more than 2 numbers.
    /// </summary>
    /// <param name="values">List of numbers.</param>
    /// <returns name="Result">Result of the operation as <see cref="double" />.</returns>
    public static double Addition(params double[] values)
    {
      // An empty input gives 0. The other operations below throw instead.
      var result = values.Sum();
      return result;
    }
    /// <summary>
    /// Subtruction operation on more than 2 numbers.
    /// </summary>
    /// <param name="values">List of numbers.</param>
    /// <returns name="Result">Result of the operation as <see cref="double" />.</returns>
    public static double Subtraction(params double[] values)
    {
      // This is a left fold, so the first value minus each of the rest. For example, (10, 3, 2)
      // gives 5. A single value is returned unchanged, and no values throws
      // InvalidOperationException.
      var result = values.Aggregate((x, y) => x - y);
      return result;
    }
    /// <summary>
    /// Multiplication operation on more than 2 numbers.
    /// </summary>
    /// <param name="values">List of numbers.</param>
    /// <returns name="Result">Result of the operation as <see cref="double" />.</returns>
    public static double Multiplication(params double[] values)
    {
      // No values throws InvalidOperationException, and a single value is returned unchanged.
      var result = values.Aggregate((x, y) => x * y);
      return result;
    }
    /// <summary>
    /// Division operation on more than 2 numbers.
    /// </summary>
    /// <param name="values">List of numbers.</param>
    /// <returns name="Result">Result of the operation as <see cref="double" />.</returns>
    public static double Division(params double[] values)
    {
      // This is a left fold: (100, 5, 2) gives 10. Dividing doubles by zero yields infinity or NaN
      // instead of throwing. No values throws InvalidOperationException.
      var result = values.Aggregate((x, y) => x / y);
      return result;
    }
    #endregion
  }
}
