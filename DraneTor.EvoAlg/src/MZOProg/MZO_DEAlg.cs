/*
 * Runs the DE scheme over a Row by Col zero-one grid stored row by row, with cell (r, c) at r *
 * Col + c. For each individual, DiffEvolve builds a trial column by column. In each crossed
 * column, one random row is rewritten from three other individuals through Difference and
 * Increase, and the rest of that column is then adjusted around that cell. Evolve replaces an
 * individual only when its trial has strictly lower Fit, updating best as it goes; it neither
 * prints nor touches worst.
 */
using System;
using DraneTor.EvoAlg.DE;

namespace DraneTor.EvoAlg.MZOProg
{
    public class MZO_DEAlg<P, S> : DEAlg<P, S, BoolVector, bool>
        where P : MZeroOneProgProblem<S>
        where S : VecSolution<BoolVector, bool>, new()
    {
        public MZO_DEAlg()
            : base(0)
        {
        }
        public MZO_DEAlg(P problem, int seed = 0)
            : base(problem, seed)
        {
            Factory = new MBoolVectorSolutionFactory<P, S>(problem, seed);
        }

        public override void SetFactory()
        {
            if (Problem == null)
                throw new ArgumentNullException("Please assign the problem instance before set the factory");
            this.Factory = new MBoolVectorSolutionFactory<P, S>(Problem, 0);
        }

        public override void SetParameters()
        {
            // Defaults are 50 individuals, a scaling factor of 0.5 and a crossover rate of 0.9.
            size = 50;
            ScalingF = 0.5;
            CrossRate = 0.9;
        }

        public override double Difference(bool pos1, bool pos2)
        {
            // Maps a bit pair to -1, 0 or 1, as if subtracting them as 0/1 integers: true minus
            // false gives 1, and false minus true gives -1.
            if (pos1) return pos2 ? 0 : 1;
            else return pos2 ? -1 : 0;
        }
        public override bool Increase(bool pos, double v)
        {
            // Flips pos only when v crosses the threshold in the flipping direction. With ScalingF
            // = 0.5, v is -0.5, 0 or 0.5. A false bit therefore becomes true when v = 0.5, while v
            // = -0.5 fails v < -0.5 and leaves a true bit as it is.
            if ((pos && v < -0.5) || (!pos && v >= 0.5)) return !pos;
            else return pos;
        }
        public override void Repair(S sol, int index, int d, bool oldv)
        {
        }
        public override S DiffEvolve(S sol, int index)
        {
            var child = new S { Content = sol.Content.Clone() };
            var tSol = RandomSelectThreeIndices(pop.Length, index);
            int r1 = tSol.Item1, r2 = tSol.Item2, r3 = tSol.Item3;
            // Column R is always processed, so every trial has at least one column worked on.
            int R = Rand.Next(Problem.Col);
            for (int i = 0; i < Problem.Col; i++)
            {
                if (Rand.NextDouble() < CrossRate || R == i)
                {
                    // Only one random row k per crossed column is rewritten; the checks below then
                    // adjust the rest of that column.
                    int k = Rand.Next(Problem.Row);

                    bool oldv = child.Content[k * Problem.Col + i];
                    child.Content[k * Problem.Col + i] = Increase(pop[r1].Content[k * Problem.Col + i], ScalingF *
                        Difference(pop[r2].Content[k * Problem.Col + i], pop[r3].Content[k * Problem.Col + i]));
                    // Repair is a no-op in this class, and the column adjustment follows inline.
                    Repair(child, index, i, oldv);
                    // If cell k went from true to false, a true is set at another row nk. If it
                    // went from false to true, the column is cleared and only row k is set. A
                    // column holding a single true therefore still holds exactly one afterwards;
                    // for example, [F, T, F] with k = 0 turned true becomes [T, F, F].
                    if (oldv)
                    {
                        if (!child.Content[k * Problem.Col + i])
                        {
                            int nk = Rand.Next(Problem.Row);
                            // Redraws until nk differs from k, so this loop needs Row to be at
                            // least 2 to end.
                            for (; nk == k; nk = Rand.Next(Problem.Row))
                                ;
                            child.Content[nk * Problem.Col + i] = true;
                        }
                    }
                    else
                    {
                        if (child.Content[k * Problem.Col + i])
                        {
                            for (int j = 0; j < Problem.Row; j++)
                            {
                                if (child.Content[j * Problem.Col + i])
                                    child.Content[j * Problem.Col + i] = false;
                            }
                            child.Content[k * Problem.Col + i] = true;
                        }
                    }
                }
            }
            // The trial is always evaluated, even if no bit changed.
            Evaluate(child);
            return child;
        }
        public override void Evolve()
        {
            S child;
            for (int i = 0; i < pop.Length; i++)
            {
                child = DiffEvolve(pop[i], i);
                if (child.Fit < pop[i].Fit)
                {
                    pop[i] = child;
                    if (pop[i].Fit < best.Fit)
                        best = pop[i];
                }
            }
            iter++;
        }

    }
}
