/*
 * Creates solutions for integer programming problems: either an all-zero vector of the problem's
 * dimension, or one whose coordinates are each drawn independently between that coordinate's
 * bounds.
 */
namespace DraneTor.EvoAlg.IntProg
{
    /// <summary>
    /// Implement of IFactory for creating integer vector solution
    /// </summary>
    public class IntVectorSolutionFactory<P,S>:SolutionFactory<P,S,IntVector>
        where P:IntProgProblem<S>
        where S:class,ISolution<IntVector>,new()
    {
        public IntVectorSolutionFactory(P problem,int seed=0) : base(problem,seed) { }
        public override S CreateEmpty()
        {
            var sol = new S();
            sol.Content = new int[Problem.Dimension];
            return sol;
        }

        public override S CreateRandom()
        {
            var c = new int[Problem.Dimension];
            for(int i=0;i<Problem.Dimension;i++)
            {
                // Next excludes the upper bound, so bounds 0 and 5 yield values 0 to 4.
                c[i] = Rand.Next(Problem.Lowers[i], Problem.Uppers[i]);
            }
            var sol = new S();
            sol.Content = c;
            return sol;
        }
    }
}
