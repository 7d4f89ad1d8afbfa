/*
 * Abstract factory holding a problem and a random generator; subclasses supply empty and random
 * solutions, and CreatePop fills a population by calling CreateRandom once per slot.
 * VectorSolutionFactory draws each coordinate uniformly between the problem's bounds.
 */
namespace DraneTor.EvoAlg {
  using System;

  public abstract class SolutionFactory<P, S, R> where P : IProblem<S, R> where S : class, ISolution<R>, new() {

    #region Properties
    public virtual P Problem { get; set; }
    public virtual Random Rand { get; set; }
    #endregion

    public SolutionFactory(P problem, int seed = 0) {
      this.Problem = problem;
      // A seed of 0 seeds from the clock's tick count cut to int, so such runs differ each time;
      // any other seed repeats the same sequence.
      if (seed == 0)
        Rand = new Random((int)DateTime.Now.Ticks);
      else
        Rand = new Random(seed);
    }

    #region ISolutionGenerator<S> Members
    public abstract S CreateEmpty();
    /// <summary>
    /// Create and initialize a solution randomly.
    /// </summary>
    /// <returns>The randomly created solution.</returns>
    public abstract S CreateRandom();
    /// <summary>
    /// Solutions come back without a fitness; callers evaluate them.
    /// </summary>
    public S[] CreatePop(int np) {
      S[] pop = new S[np];
      for (int i = 0; i < np; i++)
        pop[i] = CreateRandom();
      return pop;
    }
    #endregion
  }

  public class VectorSolutionFactory<P, S> : SolutionFactory<P, S, Vector> where P : NumOptProblem<S> where S : VecSolution<Vector, double>, new() {
    public VectorSolutionFactory(P problem, int seed = 0) : base(problem, seed) { }

    public override S CreateEmpty() {
      S s = new S();
      s.Content = new Vector(new double[Problem.Dimension]);
      return s;
    }
    public override S CreateRandom() {
      double[] x = new double[Problem.Dimension];
      for (int i = 0; i < Problem.Dimension; i++) {
        // NextDouble lies in [0,1), so x[i] lies in [Lowers[i], Uppers[i]).
        x[i] = Problem.Lowers[i] + Rand.NextDouble() * (Problem.Uppers[i] - Problem.Lowers[i]);
      }
      S s = new S();
      s.Content = new Vector(x);
      return s;
    }
  }
}
