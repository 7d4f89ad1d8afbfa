/*
 * Adapts blended biogeography-based optimization to integer division problems. Blend draws a new
 * coordinate between two parents' values, Repair rebalances the other coordinates through
 * Problem.RepairAt so the fixed sum is kept, and mutation reuses IntDiv_GA's MutationFunc.
 */
using System;
using DraneTor.EvoAlg.IntProg;
using DraneTor.EvoAlg.BBO;
using System.Collections.Concurrent;
namespace DraneTor.EvoAlg.IntDivision
{
    /// <summary>
    /// The solver for IntDivision problem by using BlendBBO Algorithm
    /// </summary>
    public class IntDiv_BlendBBOAlg<P, S> : BlendBBOAlg<P, S,IntVector,int>
        where P : IntDivisionProblem<S>
        where S:VecSolution<IntVector,int>,new()
    {


        public IntDiv_BlendBBOAlg() : base() { }
        public IntDiv_BlendBBOAlg(P problem, int seed = 0) : base(problem,seed)
        {
            Factory = new IntDivisionSolutionFactory<P,S>(problem, seed);
        }
        public override void SetFactory()
        {
            if (Problem == null) throw new ArgumentNullException("Please assign the problem instance before set the factory");
            Factory = new IntDivisionSolutionFactory<P,S>(Problem);
        }

        public override int Blend(S sol1,S sol2, int d)
        {
            // Picks a uniform integer from the smaller value to the larger one inclusive; the +1
            // makes the larger value reachable because Next excludes its upper bound. Values 4 and
            // 7 give Next(4, 8), so 4 to 7, and equal values give that value.
            return sol1.Content[d] < sol2.Content[d] ?
                this.Rand.Next(sol1.Content[d], sol2.Content[d] + 1) : this.Rand.Next(sol2.Content[d], sol1.Content[d] + 1);

        }
        public override void Repair(S sol, int index, int d, int olde)
        {
            Problem.RepairAt(this,sol, d, sol.Content[d] - olde);
        }

        public override S Mutate(S sol, int index)
        {
            return IntDiv_GA<P,S>.MutationFunc(this, sol, index);
        }
    }
}
