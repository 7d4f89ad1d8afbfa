namespace DraneTor.EvoAlg.ZOProg {
	using System;

	/// <summary>
	/// A base class of zero-one programming problems. Derived classes should provide benchmark problems.
	/// </summary>
	public class ZeroOneProgProblem<S> : IProblem<S, BoolVector> where S : ISolution<BoolVector> {
    protected double? optimum;
    /// <summary>
    /// No constructor here sets dimension; it stays 0 unless a derived class assigns it.
    /// </summary>
    protected int dimension;

		#region Properties
    public string Name { get; set; }

    public Func<BoolVector, double> Func { get; set; }

    /// <summary>
    /// The known optimum fit value of the problem. Null if unknown.
    /// </summary>
    public double? Optimum {
      get { return this.optimum; }
    }
    // Readonly properties:
    public int Dimension {
      get { return dimension; }
    }
    #endregion

    public override string ToString() {
      return this.Name;
    }
    public virtual double Evaluate(BoolVector x) {
      return this.Func(x);
    }
    public virtual double Evaluate(S sol) {
      // Stores the fit on the solution as well as returning it.
      sol.Fit = this.Func(sol.Content);
      return sol.Fit;
    }
    public virtual bool IsFeasible(BoolVector x) {
      // Every bit vector counts as feasible unless a derived problem overrides this.
      return true;
    }

    public ZeroOneProgProblem() { }
	}
}
