/*
 * Creates solutions over a BoolVector grid for a zero-one problem. CreateEmpty sizes a bool array
 * by Problem.Dimension, and CreateRandom asks BoolVector.CreateRandom for a Row by Col vector
 * using the factory's Rand. The algorithms address cell (r, c) as r * Col + c, so Dimension has to
 * cover Row times Col.
 */
namespace DraneTor.EvoAlg.MZOProg
{
    public class MBoolVectorSolutionFactory<P, S> : SolutionFactory<P, S, BoolVector>
        where P : MZeroOneProgProblem<S>
        where S : class, ISolution<BoolVector>, new()
    {
        public MBoolVectorSolutionFactory(P problem, int seed = 0)
            : base(problem, seed)
        {
        }
        public override S CreateEmpty()
        {
            var sol = new S();
            sol.Content = new bool[Problem.Dimension];
            return sol;
        }
        public override S CreateRandom()
        {
            var sol = new S();
            sol.Content = BoolVector.CreateRandom(Rand, Problem.Row, Problem.Col);
            return sol;
        }
    }
}
