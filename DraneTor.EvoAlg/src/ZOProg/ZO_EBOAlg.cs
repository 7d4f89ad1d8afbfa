/*
 * Ecogeography-based optimization fitted to bit vectors; Blend copies bit d from whichever of two
 * solutions has the lower Fit, and Repair does nothing because any bit value is valid.
 */
namespace DraneTor.EvoAlg.ZOProg {
  using System;
  using BBO;

  /// <summary>
  /// Zero-one optimization problem solving using Ecogeography-Based Optimization.
  /// </summary>
  /// <typeparam name="P"></typeparam>
  /// <typeparam name="S"></typeparam>
  public class ZO_EBOAlg<P, S> : EBOAlg<P, S, BoolVector, bool>
    where P : ZeroOneProgProblem<S>
    where S : VecSolution<BoolVector, bool>, new() {

    public ZO_EBOAlg() : base() { }
    public ZO_EBOAlg(P problem, int seed = 0) : base(problem, seed) {
      this.Factory = new BoolVectorSolutionFactory<P, S>(problem, seed);
    }

    #region EAlg Implementations
    public override void SetFactory() {
      if (this.Problem == null)
        throw new ArgumentNullException("Please assign the problem instance before set the factory");
      // Passes no seed, so the new factory's generator is seeded from the clock.
      Factory = new BoolVectorSolutionFactory<P, S>(Problem);
    }
    #endregion

    #region Implementations
    public override bool Blend(S sol, int d, S sol1, S sol2) {
      // sol is not read; on equal Fit the bit comes from sol2.
      return sol1.Fit < sol2.Fit ? sol1.Content[d] : sol2.Content[d];
    }

    // Not neccessary for Zero one problem
    public override void Repair(S sol, int index, int d, bool oldv) { }
    #endregion
  }
}
