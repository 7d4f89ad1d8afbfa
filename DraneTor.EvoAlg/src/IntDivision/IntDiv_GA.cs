/*
 * Integer GA whose crossover keeps the element sum at Total. It blends two parents, rounds each
 * element, then adds or removes single units at random slots until the sum matches. Mutation moves
 * a random amount from the largest slot to another slot, so the sum is unchanged.
 */
using System;
using DraneTor.EvoAlg.GA;

namespace DraneTor.EvoAlg.IntDivision
{
    public class IntDiv_GA<P, S> : SGA<P, S, IntVector, int>
        where P : IntDivisionProblem<S>
        where S : VecSolution<IntVector, int>, new()
    {
        public IntDiv_GA() : base() { }

        public IntDiv_GA(P problem, int seed = 0) : base(problem, seed)
        {
            Factory = new IntDivisionSolutionFactory<P, S>(problem, seed);
        }

        public override void SetFactory()
        {
            if (Problem == null)
                throw new ArgumentNullException("Please assign the problem instance before set the factory");
            Factory = new IntDivisionSolutionFactory<P, S>(Problem);
        }

        public override S Crossover(S sol1, S sol2)
        {
            int sum = 0;
            int index = 0;
            int[] content = new int[Problem.Dimension];
            double rnd = Rand.NextDouble();
            for (index = 0; index < Problem.Dimension; ++index)
            {
                // Example: rnd 0.3 with parent values 4 and 10 gives round(8.2) = 8. Rounding each
                // slot separately is why the sum can drift from Total.
                content[index] = (int)Math.Round(rnd * sol1.Content[index] + (1 - rnd) * sol2.Content[index], 0);
                sum += content[index];
            }
            while (sum < Problem.Total)
            {
                index = Rand.Next(0, Problem.Dimension);
                content[index]++;
                sum++;
            }
            // Removal skips empty slots, so no slot goes negative. A positive slot always exists
            // while the sum exceeds a non-negative Total.
            while (sum > Problem.Total)
            {
                index = Rand.Next(0, Problem.Dimension);
                if (content[index] > 0)
                {
                    content[index]--;
                    sum--;
                }
            }

            S sol = new S { Content = content };
            Evaluate(sol);
            return sol;
        }

        public override S Mutate(S sol, int index)
        {
            return MutationFunc(this, sol, index);
        }
        /// <summary>
        /// Mutation edits sol in place and returns the same object; on ties the lowest index counts
        /// as the largest. Delta is drawn from 1 up to one less than the largest value, so that
        /// slot keeps at least 1. Example: a largest value of 5 gives a delta from 1 to 4.
        /// </summary>
        public static Func<EAlg<P,S,IntVector,int>, S, int, S> MutationFunc = (alg, sol, index) =>
        {
            int i_big = 0;
            int delta;
            for (int i = 1; i < sol.Content.Length; ++i)
                if (sol.Content[i] > sol.Content[i_big])
                    i_big = i;
            delta = alg.Rand.Next(1, sol.Content[i_big]);
            sol.Content[i_big] -= delta;
            // The units removed from i_big are added to another slot, so the sum is unchanged.
            sol.Content[alg.RandomSelectIndex(sol.Content.Length, i_big)] += delta;
            alg.Evaluate(sol);
            return sol;
        };
    }
}
