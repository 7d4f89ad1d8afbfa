/*
 * Particle swarm optimization fitted to bit vectors; solutions must also clone themselves as S.
 * Difference and Increase map bits to numbers and back as in ZO_DEAlg.
 */
namespace DraneTor.EvoAlg.ZOProg {
  using System;
  using PSO;

  /// <summary>
  /// Zero-one optimization problem solving using Particle Swarm Optimization.
  /// </summary>
  /// <typeparam name="P"></typeparam>
  /// <typeparam name="S"></typeparam>
  public class ZO_PSOAlg<P, S> : PSOAlg<P, S, BoolVector, bool>
    where P : ZeroOneProgProblem<S>
    where S : VecSolution<BoolVector, bool>, ICloneable<S>, new() {

    public ZO_PSOAlg() : base() { }
    public ZO_PSOAlg(P problem, int seed = 0) : base(problem, seed) {
      this.Factory = new BoolVectorSolutionFactory<P, S>(problem, seed);
    }

    #region EAlg Implementations
    public override void SetFactory() {
      if (this.Problem == null)
        throw new ArgumentNullException("Please assign the problem instance before set the factory");
      Factory = new BoolVectorSolutionFactory<P, S>(Problem);
    }
    #endregion

    #region Implementations
    // Cannot optimize this for sure
    public override double Difference(bool pos1, bool pos2) {
      // true against false gives 1, false against true gives -1, equal bits give 0.
      if (pos1)
        return pos2 ? 0 : 1;
      else
        return pos2 ? -1 : 0;
    }

    public override bool Increase(bool pos, double v) {
      // Flips only for a strong enough step: true with v below -0.5 becomes false, false with v of
      // 0.5 or more becomes true; any other v keeps the bit.
      if ((pos && v < -0.5) || (!pos && v >= 0.5))
        return !pos;
      return pos;
    }

    // Not neccessary for Zero one problem
    public override void Repair(S sol, int index, int d, bool oldv) { }
    #endregion
  }
}
