/*
 * Creates permutation solutions with Problem.Dimension elements. CreateEmpty gives an all-zero
 * vector, which is not yet a valid permutation, and CreateRandom gives a random ordering of 0 to
 * Dimension-1.
 */
namespace DraneTor.EvoAlg.Perm
{
    public class PermSolutionFactory<P, S> : SolutionFactory<P, S, PermVector>
        where P : PermProblem<S>
        where S : class, ISolution<PermVector>, new()
    {
        public PermSolutionFactory(P problem, int seed = 0)
            : base(problem, seed)
        {
        }
        public override S CreateEmpty()
        {
            var sol = new S();
            sol.Content = new PermVector(Problem.Dimension, false);
            return sol;
        }
        public override S CreateRandom()
        {
            var sol = new S();
            sol.Content = PermVector.CreateRandom(Rand, Problem.Dimension);
            return sol;
        }
    }
}
