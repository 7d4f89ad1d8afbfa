namespace DraneTor.EvoAlg {
	using System;
	using System.Linq;

  /// <summary>
  /// Extension methods for Vector class.
  /// </summary>
  public static class VectorExtension {
    #region MaxBy, MinBy
    /// <summary>
    /// Applies a transform function to each element of the source vector and returns the maximum value derived from each element (selector(v[i])).
    /// </summary>
    /// <param name="v">The vector.</param>
    /// <param name="selector">Index-based selector function.</param>
    /// <returns></returns>
    public static double MaxByIndex(this Vector v, Func<int, double> selector) {
      // The selector gets indices 0..Length-1, not elements, so it may read any array of the same
      // length. An empty vector gives NegativeInfinity.
      double max = double.NegativeInfinity;
      for (int i = 0; i < v.Length; i++) {
        double s = selector(i);
        if (s > max)
          max = s;
      }
      return max;
    }
    public static double MinByIndex(this Vector v, Func<int, double> selector) {
      // An empty vector gives PositiveInfinity.
      double min = double.PositiveInfinity;
      for (int i = 0; i < v.Length; i++) {
        double s = selector(i);
        if (s < min)
          min = s;
      }
      return min;
    }
    public static double SumByIndex(this Vector v, Func<int, double> selector) {
      // An empty vector sums to 0; ProdByIndex gives 1.
      double sum = 0.0;
      for (int i = 0; i < v.Length; i++) {
        sum += selector(i);
      }
      return sum;
    }
    public static double ProdByIndex(this Vector v, Func<int, double> selector) {
      double prod = 1.0;
      for (int i = 0; i < v.Length; i++) {
        prod *= selector(i);
      }
      return prod;
    }
    #endregion
  }
}
