/*
 * Runs biogeography-based optimization on integer division problems, where the integer entries of
 * each vector must keep a fixed sum. Migrate copies a solution and, dimension by dimension with
 * probability immrs[index], takes the value of an emigrant chosen by roulette over emrs. Each
 * value taken is followed by Problem.RepairAt, which spreads the opposite change over other
 * coordinates so the sum holds. Mutation is handed to IntDiv_GA's shared MutationFunc.
 */
using System;
using DraneTor.EvoAlg.IntProg;
using DraneTor.EvoAlg.BBO;
using System.Collections.Concurrent;
namespace DraneTor.EvoAlg.IntDivision
{
    /// <summary>
    /// The solver for  IntDivision problem by using BBO algorithm
    /// </summary>
    public class IntDiv_BBOAlg<P, S> : BBOAlg<P, S, IntVector, int>
        where P : IntDivisionProblem<S>
        where S:VecSolution<IntVector,int>,new()
    {
        public IntDiv_BBOAlg() : base() { }
        public IntDiv_BBOAlg(P problem, int seed = 0): base(problem,seed) { Factory=new IntDivisionSolutionFactory<P,S>(problem, seed); }
        public override void SetFactory()
        {
            if (Problem == null) throw new ArgumentNullException("Please assign the problem instance before set the factory");
            Factory = new IntDivisionSolutionFactory<P,S>(Problem);
        }

        public override S Migrate(S sol, int index)
        {
            bool changed = false;
            var ns = new S() { Content = sol.Content.Clone(), Fit = sol.Fit };
            for (int j = 0; j < Problem.Dimension; j++)
            {
                if (Rand.NextDouble() < immrs[index])
                {
                    var chosen = RouletteSelect(pop, index,emrs);
                    // Example: own value 3 and emigrant value 5 give change 2, so after copying
                    // the 5, RepairAt takes 2 units away from other coordinates.
                    int change = pop[chosen].Content[j] - ns.Content[j];
                    if (change != 0)
                    {
                        ns.Content[j] = pop[chosen].Content[j];
                        Problem.RepairAt(this, ns, j, change);
                        if (!changed) changed = true;
                    }
                }
            }
            if (changed) Evaluate(ns);
            return ns;
        }

        public override S Mutate(S sol, int index)
        {
            return IntDiv_GA<P,S>.MutationFunc(this,sol,index);
        }
    }
}
