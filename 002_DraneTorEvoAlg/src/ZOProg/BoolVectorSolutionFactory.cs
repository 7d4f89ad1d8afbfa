namespace DraneTor.EvoAlg.ZOProg {
  public class BoolVectorSolutionFactory<P, S> : SolutionFactory<P, S, BoolVector>
    where P : ZeroOneProgProblem<S>
    where S : class, ISolution<BoolVector>, new() {
    public BoolVectorSolutionFactory(P problem, int seed = 0) : base(problem, seed) { }

    public override S CreateEmpty() {
      S s = new S();
      // All bits false; the bool[] converts to BoolVector.
      s.Content = new bool[Problem.Dimension];
      return s;
    }
    public override S CreateRandom() {
      S s = new S();
      // Uses the factory's Rand, so the factory's seed governs the bits.
      s.Content = BoolVector.CreateRandom(Rand, Problem.Dimension);
      return s;
    }
  }
}
