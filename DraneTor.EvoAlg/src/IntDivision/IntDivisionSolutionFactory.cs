/*
 * Builds random integer division solutions by recursively cutting Total into Dimension parts. It
 * fills the array from its last slot toward the first, and each step hands the rest of the sum to
 * the remaining slots.
 */
using System;
using System.Linq;

namespace DraneTor.EvoAlg.IntDivision
{
    public class IntDivisionSolutionFactory<P,S> : SolutionFactory<P,S,IntVector>
        where P:IntDivisionProblem<S>
        where S:class,ISolution<IntVector>,new()
    {

        public IntDivisionSolutionFactory(P problem, int seed = 0) : base(problem,seed) { }
        public override S CreateEmpty()
        {
            var sol = new S();
            sol.Content = new IntVector(Problem.Dimension);
            return sol;
        }

        public override S CreateRandom()
        {
            var change = new int[Problem.Dimension];
            RandDivide(Rand, Problem.Total, Problem.Dimension, ref change);
            if (change.Sum() != Problem.Total) change[0]++;
            var sol = new S();
            sol.Content = new IntVector(change);
            return sol;
        }

        private void RandDivide(Random rand, int sum, int K, ref int[] x)
        {
            // With one slot left, or at most one unit left, the whole remainder goes into x[0].
            if (K == 1 || sum <= 1)
            {
                x[0] = sum;
            }
            else
            {
                if (sum == K)
                {
                    for (int k = 0; k < K; k++)
                        x[k] = 1;
                }
                else
                {
                    // The last slot's value comes from band k, [k*avg, (k+1)*avg), with band 0
                    // chosen half the time, band 1 a quarter, band 2 an eighth and so on. Example:
                    // sum 10 and K 4 give avg 2, because Math.Round rounds 2.5 to even. A draw a =
                    // 0.6 falls in band 1, so x[3] is 2 or 3.
                    int avg = (int)Math.Round((double)sum / K);
                    double a = Rand.NextDouble();
                    double threshold = 0.5;
                    double dec = 0.25;

                    int k = 0;
                    for (; k < K; k++)
                    {
                        if (a < threshold)
                        {
                            x[K - 1] = rand.Next(k * avg, (k + 1) * avg);
                            break;
                        }
                        threshold += dec;
                        dec /= 2;
                    }
                    // Capping at the remaining sum keeps the share passed to the recursive call
                    // from going negative.
                    if (x[K - 1] > sum) x[K - 1] = sum;
                    RandDivide(rand, sum - x[K - 1], K - 1, ref x);
                }
            }
        }
    }
}
