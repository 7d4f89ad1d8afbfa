/*
 * Builds BoolVector solutions for zero-one problems: empty ones hold all false, random ones come
 * from BoolVector.CreateRandom, and the CreatePop extension draws solutions with a bounded number
 * of true bits. None are evaluated here.
 */
namespace DraneTor.EvoAlg.ZOProg {
  public class BoolVectorSolutionFactory<P, S> : SolutionFactory<P, S, BoolVector>
    where P : ZeroOneProgProblem<S>
    where S : class, ISolution<BoolVector>, new() {
    public BoolVectorSolutionFactory(P problem, int seed = 0) : base(problem, seed) { }

    public override S CreateEmpty() {
      S s = new S();
      // A new bool[] is all false; it becomes a BoolVector on assignment.
      s.Content = new bool[Problem.Dimension];
      return s;
    }
    public override S CreateRandom() {
      S s = new S();
      s.Content = BoolVector.CreateRandom(Rand, Problem.Dimension);
      return s;
    }
  }

  public static class BoolVectorSolutionFactory {
    /// <summary>
    /// np random solutions, each with a number of ones drawn from lo to hi inclusive; hi must not
    /// exceed the problem's dimension.
    /// </summary>
    public static S[] CreatePop<P, S>(this SolutionFactory<P, S, BoolVector> factory, int np, int lo, int hi)
      where P : IProblem<S, BoolVector>
      where S : class, ISolution<BoolVector>, new() {
      S[] pop = new S[np];
      for (int i = 0; i < np; i++) {
        pop[i] = new S();
        pop[i].Content = new bool[factory.Problem.Dimension];
        // hi + 1 makes hi inclusive. The counter drops only when a still-false position is set, so
        // draws of an already set position are retried; lo 2 and hi 2 sets exactly two distinct
        // bits.
        for (int ones = factory.Rand.Next(lo, hi + 1); ones > 0; ) {
          int d = factory.Rand.Next(factory.Problem.Dimension);
          if (!pop[i].Content[d]) {
            pop[i].Content[d] = true;
            ones--;
          }
        }
      }
      return pop;
    }
  }
}
