/*
 * Water-wave search fitted to bit vectors: propagation flips single bits, and reflection mixes a
 * solution with the current best.
 */
namespace DraneTor.EvoAlg.ZOProg {
  using System;
  using WWO;

  /// <summary>
  /// Zero-one optimization problem solving using Water Wave Optimization.
  /// </summary>
  /// <typeparam name="P"></typeparam>
  /// <typeparam name="S"></typeparam>
  public class ZO_WWOAlg<P, S> : COMB_WWOAlg<P, S, BoolVector, bool>
    where P : ZeroOneProgProblem<S>
    where S : VecSolution<BoolVector, bool>, new() {

    public ZO_WWOAlg() : base() { }
    public ZO_WWOAlg(P problem, int seed = 0) : base(problem, seed) {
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
    public override double MoveP(S sol, int index, int d) {
      // Flips bit d in place; the returned 0 is the fitness increment given back to the caller.
      sol.Content[d] = !sol.Content[d];
      return
        0;
    }

    public override S Reflect(S sol, int index) {
      bool[] refl = new bool[Problem.Dimension];
      for (int d = 0; d < Problem.Dimension; d++) {
        // Each bit comes from sol or from best with about equal chance, decided by whether
        // Rand.Next() is even; the new solution is evaluated before it is returned.
        refl[d] = Rand.Next() % 2 == 0 ? sol.Content[d] : best.Content[d];
      }
      S s = new S();
      s.Content = refl;
      Evaluate(s);
      return s;
    }
    #endregion
  }
}
