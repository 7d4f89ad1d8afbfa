/*
 * Genetic algorithm fitted to bit vectors, whose mutation lives in a static delegate so other
 * algorithms, such as ZO_BBOAlg, can share it.
 */
namespace DraneTor.EvoAlg.ZOProg {
  using System;
  using GA;

  /// <summary>
  /// Zero-one optimization problem solving using Genetic Algorithm.
  /// </summary>
  /// <typeparam name="P"></typeparam>
  /// <typeparam name="S"></typeparam>
  public class ZO_GA<P, S> : GA<P, S, BoolVector, bool>
    where P : ZeroOneProgProblem<S>
    where S : VecSolution<BoolVector, bool>, new() {

    public ZO_GA() : base() { }
    public ZO_GA(P problem, int seed = 0) : base(problem, seed) {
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
    public override S Mutate(S sol, int index) {
      return MutationFunc(this, sol, index);
    }
    // Used in other classes:
    public static Func<EAlg<P,S,BoolVector,bool>, S, int, S> MutationFunc =
      (EAlg<P, S, BoolVector, bool> alg, S sol, int index) => {
        // Works on a copy, so sol is unchanged; each bit flips when Rand.Next() is even, about
        // half the time, and the copy is evaluated before it is returned.
        S s = new S();
        s.Content = sol.Content.Clone();
        for (int i = 0; i < alg.Problem.Dimension; i++)
          if (alg.Rand.Next() % 2 == 0)
            s.Content[i] = !s.Content[i];
        alg.Evaluate(s);
        return s;
      };
    #endregion
  }
}
