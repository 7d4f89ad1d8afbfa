/*
 * Biogeography-based optimization fitted to bit vectors: solutions come from
 * BoolVectorSolutionFactory, and mutation reuses ZO_GA's MutationFunc, which flips each bit with
 * chance about one half and evaluates the result.
 */
namespace DraneTor.EvoAlg.ZOProg {
  using System;
  using BBO;

  /// <summary>
  /// Zero-one optimization problem solving using Biogeography-Based Optimization.
  /// </summary>
  /// <typeparam name="P"></typeparam>
  /// <typeparam name="S"></typeparam>
  public class ZO_BBOAlg<P, S> : BBOAlg<P, S, BoolVector, bool>
    where P : ZeroOneProgProblem<S>
    where S : VecSolution<BoolVector, bool>, new() {

    public ZO_BBOAlg() : base() { }
    public ZO_BBOAlg(P problem, int seed = 0) : base(problem, seed) {
      this.Factory = new BoolVectorSolutionFactory<P, S>(problem, seed);
    }

    #region EAlg Implementations
    public override void SetFactory() {
      if (this.Problem == null)
        throw new ArgumentNullException("Please assign the problem instance before set the factory");
      // Unlike the constructor, passes no seed, so the new factory's generator is seeded from the
      // clock.
      Factory = new BoolVectorSolutionFactory<P, S>(Problem);
    }
    #endregion

    #region Implementations
    public override S Mutate(S sol, int index) {
      return ZO_GA<P, S>.MutationFunc(this, sol, index);
    }
    #endregion
  }
}
