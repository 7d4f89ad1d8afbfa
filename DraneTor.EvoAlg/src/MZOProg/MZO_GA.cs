/*
 * Runs a GA over a Row by Col zero-one grid stored row by row (cell (r, c) at r * Col + c), with
 * each column acting as one gene. Evolve repeatedly picks two parents by roulette over pbs, makes
 * two children with a column-wise uniform Crossover, and may mutate them with the static
 * MutationFunc, which MZO_BBOAlg also calls. The new generation replaces pop wholesale, and worst
 * is then recomputed with UpdateWorst.
 */
using System;
using DraneTor.EvoAlg.GA;

namespace DraneTor.EvoAlg.MZOProg
{
    public class MZO_GA<P, S> : GA<P, S, BoolVector, bool>
        where P : MZeroOneProgProblem<S>
        where S : VecSolution<BoolVector, bool>, new()
    {
        public MZO_GA()
            : base()
        {
        }
        public MZO_GA(P problem, int seed = 0)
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
            // Defaults are 50 individuals and a mutation rate of 0.2.
            size = 50;
            MutationRate = 0.2;
        }

        public override S Mutate(S sol, int index)
        {
            return MZO_GA<P, S>.MutationFunc(this, sol, index);
        }

        /// <summary>
        /// Shared mutation: each column is touched with probability 1/2, and a random row fr is
        /// picked. If cell fr is true, its true moves to another row, to; otherwise the column is
        /// cleared and fr alone becomes true. For example, from [F, T, F], fr = 1 with to = 2 gives
        /// [F, F, T], while fr = 0 gives [T, F, F]. The mutant is always evaluated, and sol is left
        /// unchanged.
        /// </summary>
        public static Func<EAlg<P, S, BoolVector, bool>, S, int, S> MutationFunc =
            (alg, sol, index) =>
            {
                var sol1 = new S
                {
                    Content = sol.Content.Clone()
                };
                for (int c = 0; c < alg.Problem.Col; c++)//picking ci
                {
                    if (alg.Rand.Next()%2 == 0)
                    {
                        int fr = alg.Rand.Next(alg.Problem.Row);
                        if (sol1.Content[fr*alg.Problem.Col + c]) //pick up
                        {
                            int to = alg.Rand.Next(alg.Problem.Row);
                            // Needs Row to be at least 2; otherwise no to different from fr exists
                            // and the loop never ends.
                            for (; to == fr; to = alg.Rand.Next(alg.Problem.Row))
                                ;
                            sol1.Content[to*alg.Problem.Col + c] = true;
                        }
                        else //put one
                        {
                            for (int i = 0; i < alg.Problem.Row; i++)
                            {
                                if (sol1.Content[i*alg.Problem.Col + c]) sol1.Content[i*alg.Problem.Col + c] = false;
                            }
                        }
                        // This flip completes both branches: it clears fr after the move, or sets
                        // fr after the clear.
                        sol1.Content[fr*alg.Problem.Col + c] = !sol1.Content[fr*alg.Problem.Col + c];

                    }
                }
                alg.Evaluate(sol1);
                return sol1;
            };

        /// <summary>
        /// Each column goes whole to one child and the other parent's column goes to the other
        /// child, each way with probability 1/2, so the two children are complementary column by
        /// column. Children start from Factory.CreateEmpty, so Factory must already be set.
        /// </summary>
        public override System.Tuple<S, S> Crossover(S sol1, S sol2)
        {
            int row = Problem.Row;
            int col = Problem.Col;
            var child1 = Factory.CreateEmpty();
            var child2 = Factory.CreateEmpty();
            for (int c = 0; c < col; c++)
            {
                if (Rand.Next() % 2 == 0)
                {
                    for (int r = 0; r < row; r++)
                    {
                        child1.Content[r * col + c] = sol1.Content[r * col + c];
                        child2.Content[r * col + c] = sol2.Content[r * col + c];
                    }
                }
                else
                {
                    for (int r = 0; r < row; r++)
                    {
                        child1.Content[r * col + c] = sol2.Content[r * col + c];
                        child2.Content[r * col + c] = sol1.Content[r * col + c];
                    }
                }
            }
            Evaluate(child1);
            Evaluate(child2);
            return new System.Tuple<S, S>(child1, child2);
        }

        /// <summary>
        /// Fills newPop two children per pass; with an odd population length the last pass keeps
        /// only the first child.
        /// </summary>
        public override void Evolve()
        {
            var newPop = new S[pop.Length];
            Tuple<int, int> idx;
            Tuple<S, S> children;

            for (int i = 0; i < newPop.Length; )
            {
                // Within a generation, parents always come from the old pop and never from newPop.
                idx = RouletteSelectTwo(pop, pbs);
                children = Crossover(pop[idx.Item1], pop[idx.Item2]);

                newPop[i] = children.Item1;
                // A child that beats best becomes best and skips mutation. Otherwise it may be
                // mutated, unless the old occupant of the same slot, pop[i], is the best.
                if (newPop[i].Fit < best.Fit) best = newPop[i];
                else if (pop[i] != best && Rand.NextDouble() < MutationRate)
                    newPop[i] = Mutate(newPop[i], i);

                if (++i == newPop.Length) break;
                newPop[i] = children.Item2;
                if (newPop[i].Fit < best.Fit) best = newPop[i];
                else if (pop[i] != best && Rand.NextDouble() < MutationRate)
                    newPop[i] = Mutate(newPop[i], i);
                ++i;
            }

            // best is printed before pop is swapped, so it already reflects this generation's
            // children.
            Console.Write(nfe + ": best allocation: \n");
            foreach (bool x in best.Content)
            {
                if (x) Console.Write(1 + " ");
                else Console.Write(0 + " ");
            }
            Console.WriteLine("\n best picking time =" + best.Fit);
            iter++;

            // newPop replaces pop wholesale, so no parent survives unless it was reproduced in a
            // child.
            pop = newPop;
            // worst is recomputed here because no step above tracks it.
            UpdateWorst();
        }

    }
}
