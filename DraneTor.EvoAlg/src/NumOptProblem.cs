namespace DraneTor.EvoAlg {
	using System;

	/// <summary>
	/// A base class of numerical problems. Derived classes should provide benchmark problems.
	/// </summary>
	public class NumOptProblem<S> : IProblem<S, Vector> where S : VecSolution<Vector, double>, new() {
    protected double? optimum;
    protected double? recAccu;
    protected int dimension;
    // domain: [lowers, uppers]
    protected Vector lowers; // lower bounds
    protected Vector uppers; // upper bounds
    protected Vector ranges; // upper - lower

		#region Properties
    public string Name { get; set; }

    public Func<Vector, double> Func { get; set; }

    /// <summary>
    /// The known optimum fit value of the problem. Null if unknown.
    /// </summary>
    public double? Optimum {
      get { return this.optimum; }
    }
    /// <summary>
    /// The required accuracy such that an algorithm is considered a successful run.
    /// </summary>
    public double? RecAccu {
      get { return this.recAccu; }
    }
    // Readonly properties:
    public int Dimension {
      get { return dimension; }
    }
    public Vector Lowers {
      get { return lowers; }
    }
    public Vector Uppers {
      get { return uppers; }
    }
    public Vector Ranges {
      get { return ranges; }
    }
    #endregion

    public NumOptProblem(Func<Vector, double> func, int dimension, string name = null, double? optimum = null, double? requiredAccuracy = null) {
      this.Func = func;
      this.dimension = dimension;
      // The double[] arrays convert implicitly to Vector; every coordinate defaults to the domain
      // [0,1] with range 1.
      this.lowers = new double[dimension]; // Assmue [0,1]
      this.uppers = new double[dimension];
      this.ranges = new double[dimension];
      for (int i = 0; i < dimension; i++)
        ranges[i] = uppers[i] = 1.0;
      // Without a name, falls back to the delegate's ToString, which gives its type name.
      this.Name = (name != null) ? name : func.ToString();
      this.optimum = optimum;
      this.recAccu = requiredAccuracy;
    }

    public NumOptProblem(Func<Vector, double> func, Vector lowers, Vector uppers, string name = null, double? optimum = null, double? requiredAccuracy = null) {
      if (lowers.Length != uppers.Length)
        throw new ArgumentException("Inequal lengthes");
      this.Func = func;
      this.dimension = lowers.Length;
      this.lowers = lowers;
      this.uppers = uppers;
      // Ranges is computed once here; lowers and uppers are kept by reference, so editing them
      // later does not update Ranges.
      this.ranges = uppers - lowers;
      this.Name = (name != null) ? name : func.ToString();
      this.optimum = optimum;
      this.recAccu = requiredAccuracy;
    }

    #region Problem Methods
    public override string ToString() {
      return this.Name;
    }
    public double Evaluate(Vector x) {
      return this.Func(x);
    }
    public double Evaluate(S sol) {
      // Stores the fit on the solution as well as returning it.
      sol.Fit = this.Func(sol.Content);
      return sol.Fit;
    }
    public bool IsFeasible(Vector x) {
      // Bounds are inclusive; x needs at least Dimension elements.
      for (int i = 0; i < dimension; i++)
        if (x[i] < lowers[i] || x[i]> uppers[i])
          return false;
      return true;
    }
	}
  #endregion
}
