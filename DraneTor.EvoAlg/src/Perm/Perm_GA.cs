/*
 * Runs a GA on permutations. Crossover exchanges a middle segment between two parents and fills
 * the rest of each child from that child's own parent. Any value that would repeat is redirected
 * through the segment mapping, so each child stays a permutation. The static MutationFunc applies
 * random segment reversals and is shared by Perm_BBOAlg and Perm_LocalBBOAlg.
 */
using System;
using System.Linq;
using DraneTor.EvoAlg.GA;

namespace DraneTor.EvoAlg.Perm
{
    public class Perm_GA<P, S> : GA<P, S, PermVector, int>
        where P : PermProblem<S>
        where S : VecSolution<PermVector, int>, new()
    {
        public Perm_GA()
            : base()
        {
        }
        public Perm_GA(P problem, int seed = 0)
            : base(problem, seed)
        {
            this.Factory = new PermSolutionFactory<P, S>(problem, seed);
        }
        public override void SetFactory()
        {
            if (Problem == null)
                throw new ArgumentNullException("Please assign the problem instance before set the factory");
            this.Factory = new PermSolutionFactory<P, S>(Problem, 0);
        }

        public override Tuple<S, S> Crossover(S sol1, S sol2)
        {
            int n = Problem.Dimension;
            //Reference: A Genetic Algorithm Approach for Order Picking Optimization in Kiva Mobile Fulfillment System
            var ch1 = new int[n];
            var ch2 = new int[n];
            // The segment [index1, index2) is never empty and excludes the first and last
            // positions. This needs n to be at least 3; below that, Rand.Next(1, n - 2) throws
            // because its lower bound exceeds its upper bound.
            int index1 = Rand.Next(1, n - 2), index2 = Rand.Next(index1 + 1, n - 1);
            for (int i1 = index1; i1 < index2; i1++)
            {
                ch1[i1] = sol2.Content[i1];
                ch2[i1] = sol1.Content[i1];
            }
            for (int i = 0; i < index1; i++)
            {
                int val = sol1.Content[i];
                // Only the segment is searched, so the zeros not yet filled outside it cannot
                // cause false matches. While val already sits in the segment at index, it is
                // replaced by this parent's value at that index, following the mapping until a
                // free value appears. For example, with sol1 = [0,1,2,3,4,5], sol2 = [3,4,5,0,1,2]
                // and segment [1,3), ch1's middle is 4, 5. Position 4 takes 4, finds it at index 1
                // and maps it to sol1[1] = 1, which gives ch1 = [0,4,5,3,1,2].
                int index = Array.IndexOf(ch1, val, index1, index2 - index1);
                while (index >= 0)
                {
                    val = sol1.Content[index];
                    index = Array.IndexOf(ch1, val, index1, index2 - index1);
                }
                ch1[i] = val;

                val = sol2.Content[i];
                index = Array.IndexOf(ch2, val, index1, index2 - index1);
                while (index >= 0)
                {
                    val = sol2.Content[index];
                    index = Array.IndexOf(ch2, val, index1, index2 - index1);
                }
                ch2[i] = val;
            }
            // The positions after the segment are filled with the same mapping.
            for (int i = index2; i < n; i++)
            {
                int val = sol1.Content[i];
                int index = Array.IndexOf(ch1, val, index1, index2 - index1);
                while (index >= 0)
                {
                    val = sol1.Content[index];
                    index = Array.IndexOf(ch1, val, index1, index2 - index1);
                }
                ch1[i] = val;

                val = sol2.Content[i];
                index = Array.IndexOf(ch2, val, index1, index2 - index1);
                while (index >= 0)
                {
                    val = sol2.Content[index];
                    index = Array.IndexOf(ch2, val, index1, index2 - index1);
                }
                ch2[i] = val;
            }
            var v1 = new PermVector(n, false);
            var v2 = new PermVector(n, false);
            // The arrays are handed over directly; both have length n, as the vectors expect.
            v1.values = ch1;
            v2.values = ch2;
            var s1 = new S();
            s1.Content = v1;
            var s2 = new S();
            s2.Content = v2;
            Evaluate(s1);
            Evaluate(s2);
            return new Tuple<S, S>(s1, s2);
        }
        public override S Mutate(S sol, int index)
        {
            return Perm_GA<P, S>.MutationFunc(this, sol, index, MutationRate);
        }

        /// <summary>
        /// Each of n trials reverses a random segment with probability mr, giving about n * mr
        /// reversals on average; for example, n = 10 and mr = 0.2 give 2. The copy keeps sol's Fit
        /// and is re-evaluated only if a reversal was drawn.
        /// </summary>
        public static Func<EAlg<P, S, PermVector, int>, S, int, double, S> MutationFunc =
            (alg, sol, index, mr) =>
            {
                // 2-opt mutation
                bool improved = false;
                var sol1 = new S();
                sol1.Content = sol.Content.Clone();
                sol1.Fit = sol.Fit;
                int n = alg.Problem.Dimension;
                for (int i = 0; i < n; i++)
                {
                    if (alg.Rand.NextDouble() < mr)
                    {
                        int pos1 = alg.Rand.Next(n);
                        int pos2 = alg.Rand.Next(n);
                        // Redraws pos2 until it differs from pos1 and the pair is not the first
                        // and last positions. With n below 3, no such pair exists and the loop
                        // never ends.
                        while (pos2 == pos1 || (pos2 == 0 && pos1 == n - 1) || (pos1 == 0 && pos2 == n - 1))
                            pos2 = alg.Rand.Next(n);

                        sol1.Content.Reverse(pos1, pos2);

                        if (!improved) improved = true;
                    }
                }
                if (improved) alg.Evaluate(sol1);
                return sol1;
            };
    }
}
