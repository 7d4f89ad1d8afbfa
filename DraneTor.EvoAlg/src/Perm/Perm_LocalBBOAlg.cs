/*
 * Runs the LocalBBOAlg scheme on permutations, drawing migration neighbours through the topology
 * set by SetRandomTopology. Migrate walks the positions. At a migrating position, it copies the
 * run of elements that follow the current element in a neighbour, using swaps so the result stays
 * a permutation, and then jumps past that run. Mutation reuses Perm_GA's segment-reversal
 * MutationFunc.
 */
using System;
using DraneTor.EvoAlg.BBO;

namespace DraneTor.EvoAlg.Perm
{
    public class Perm_LocalBBOAlg<P, S> : LocalBBOAlg<P, S, PermVector, int>
        where P : PermProblem<S>
        where S : VecSolution<PermVector, int>, new()
    {
        public Perm_LocalBBOAlg()
            : base()
        {
            // Both constructors install the same topology using the instance's Rand.
            FunSetToplogy = SetRandomTopology(Rand, 3);
        }
        public Perm_LocalBBOAlg(P problem, int seed = 0)
            : base(problem, seed)
        {
            FunSetToplogy = SetRandomTopology(Rand, 3);
            Factory = new PermSolutionFactory<P, S>(problem, seed);
        }
        public override void SetFactory()
        {
            if (Problem == null)
                throw new ArgumentNullException("Please assign the problem instance before set the factory");
            this.Factory = new PermSolutionFactory<P, S>(Problem, 0);
        }
        public override S Migrate(S sol, int index)
        {
            var sol1 = new S();
            sol1.Content = sol.Content.Clone();
            sol1.Fit = sol.Fit;

            bool improved = false;
            int i = 0; 
            int dim = Problem.Dimension;
            while (i < dim - 1)
            {
                if (Rand.NextDouble() < immrs[index])
                {
                    int nbrIndex;

                    // step lies in [1, dim-i-1], so positions i through i+step-1 stay inside the
                    // vector.
                    int step = Rand.Next(1, dim - i);
                    nbrIndex = RouletteSelectNeighbor((s, ix) => emrs[ix], index);

                    // Finds the current element in the neighbour. Positions i+1 to i+step-1 then
                    // receive the elements that follow it there, wrapping past the end. For
                    // example, with sol1 = [0,1,2,3,4,5], neighbour [3,0,4,1,5,2], i = 0 and step
                    // = 3: 0 sits at index 1, so 4 and then 1 are swapped into positions 1 and 2,
                    // giving [0,4,1,3,2,5].
                    var posInNbr = pop[nbrIndex].Content.IndexOf(sol1.Content[i]);
                    for (int j = 1; j < step; j++)
                    {
                        int posInSol = sol1.Content.IndexOf(pop[nbrIndex].Content[(posInNbr + j) % dim]);
                        if (i + j != posInSol)
                        {
                            sol1.Content.Swap(i + j, posInSol);
                            if (!improved) improved = true;
                        }
                    }
                    // The copied run is skipped; a step of 1 copies nothing and simply advances.
                    i += step;
                }
                else i++;
            }
            // Only an actual swap marks the copy for re-evaluation.
            if (improved)
                Evaluate(sol1);
            return sol1;
        }

        public override S Mutate(S sol, int index)
        {
            return Perm_GA<P, S>.MutationFunc(this, sol, index, MutationRate);
        }
    }
}
