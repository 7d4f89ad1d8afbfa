/*
 * Neighbourhood water-wave search fitted to bit vectors, where each propagation move flips one
 * bit.
 */
namespace DraneTor.EvoAlg.ZOProg {
  using System;
  using WWO;

  /// <summary>
  /// Zero-one optimization problem solving using Neighborhood Water Wave Optimization.
  /// </summary>
  /// <typeparam name="P"></typeparam>
  /// <typeparam name="S"></typeparam>
  public class ZO_NWWOAlg<P, S> : COMB_NWWOAlg<P, S, BoolVector, bool>
    where P : ZeroOneProgProblem<S>
    where S : VecSolution<BoolVector, bool>, new() {

    public ZO_NWWOAlg() : base() { }
    public ZO_NWWOAlg(P problem, int seed = 0) : base(problem, seed) {
      this.Factory = new BoolVectorSolutionFactory<P, S>(problem, seed);
    }

    #region EAlg Implementations
    public override void SetFactory() {
      if (this.Problem == null)
        throw new ArgumentNullException("Please assign the problem instance before set the factory");
      // Passes no seed, so the factory's generator is seeded from the clock.
      Factory = new BoolVectorSolutionFactory<P, S>(Problem);
    }
    #endregion

    #region Implementations
    public override double MoveP(S sol, int index, int d) {
      // Flips bit d of sol in place; the returned 0 is the fitness increment that Propagate adds
      // up.
      sol.Content[d] = !sol.Content[d];
      return
        0;
    }
    #endregion
  }
}
