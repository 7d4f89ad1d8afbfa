using System;
using System.Collections.Generic;
using System.Linq;

namespace DraneTor.EvoAlg.ZOProg
{
    /// <summary>
    /// Binary biogeography search with neighbourhood links whose migrated solutions are repaired to
    /// hold between 10 and 25 ones.
    /// </summary>
    public class ZO_EBOLAlg<P, S> : BBO.EBOAlg<P, S, BoolVector, bool>
        where P : ZeroOneProgProblem<S>
        where S : VecSolution<BoolVector, bool>, new()
    {
        /// <summary>
        /// default constructor
        /// </summary>
        public ZO_EBOLAlg() { }

        /// <summary>
        /// constructor1
        /// </summary>
        /// <param name="problem">problem instance</param>
        /// <param name="seed">random seed</param>
        public ZO_EBOLAlg(P problem, int seed = 0) : base(problem, seed)
        {
            Factory = new BoolVectorSolutionFactory<P, S>(problem, seed);
        }

        public override void SetFactory()
        {
            if (Problem == null) throw new ArgumentNullException("Please assign the problem instance before set the factory");
            Factory = new BoolVectorSolutionFactory<P, S>(Problem);
        }

        public override void InitPop()
        {
            linkMatrix = new bool[size, size];
            // The topology must be set before InitPop, since the link matrix is built from it.
            if (FunSetToplogy == null) throw new ArgumentNullException("SetToplogy function have not been set");
            linkMatrix = FunSetToplogy(linkMatrix);
            // The 10 to 25 range here matches the repair bound in Migrate.
            pop = Factory.CreatePop(size, 10, 25);
            Evaluate(pop[0]);
            best = worst = pop[0];
            iBest = iWorst = 0;
            for (int i = 1; i < size; i++)
            {
                Evaluate(pop[i]);
                if (pop[i].Fit < best.Fit)
                {
                    best = pop[i];
                    iBest = i;
                }
                else if (pop[i].Fit > worst.Fit)
                {
                    worst = pop[i];
                    iWorst = i;
                }
            }
            obest = best.Fit;
            immrs = new double[size];
            emrs = new double[size];
        }

        public override bool Blend(S sol, int d, S sol1, S sol2)
        {
            // Takes the bit of whichever source has lower, meaning better, fitness; on a tie the
            // second source wins.
            return sol1.Fit < sol2.Fit ? sol1.Content[d] : sol2.Content[d];
        }

        /// <summary>
        /// Left empty; the one-count repair is done once after the loop in Migrate.
        /// </summary>
        public override void Repair(S sol, int index, int d, bool olde) { }

        public override S Migrate(S sol, int index)
        {
            S newSol = new S();
            newSol.Content = sol.Content.Clone();

            S neighbor, comparator;
            // One random dimension is always migrated, so every call changes at least one
            // position.
            int o1Ind = Rand.Next(Problem.Dimension);
            for (int d = 0; d < Problem.Dimension; ++d)
            {
                // A neighbour is drawn for every dimension even when that dimension is not
                // migrated.
                int ni = RouletteSelectNeighbor((s, i) => immrs[i], index);
                neighbor = pop[ni];
                if (Rand.NextDouble() < immrs[index] || o1Ind == d)
                {
                    bool oldv = newSol.Content[d];
                    if (Rand.NextDouble() < Immaturity)
                    {
                        // Draws two members other than index and ni and keeps the fitter as the
                        // comparator.
                        Tuple<int, int> rands = RandomSelectTwoIndicies(pop.Length, index, ni);
                        comparator = pop[rands.Item1].Fit < pop[rands.Item2].Fit ? pop[rands.Item1] : pop[rands.Item2];
                        // The fitter of comparator and neighbour goes first, though Blend picks
                        // the fitter itself either way.
                        if (comparator.Fit < neighbor.Fit)
                            newSol.Content[d] = Blend(sol, d, comparator, neighbor);
                        else
                            newSol.Content[d] = Blend(sol, d, neighbor, comparator);
                    }
                    else
                        newSol.Content[d] = Blend(sol, d, sol, neighbor);

                    Repair(newSol, index, d, oldv);
                }
            }

            //repair in case that false
            int num = CalOneDim(newSol);
            // The cap here is 25, not the 20 used by the other algorithms in this library.
            if (num > 25)//number of '1' in the solution exceeds 25
            {
                newSol = DecOneDim(newSol, num - 25);
            }
            else if (num < 10)//number of '1' in the solution less than 10
            {
                newSol = IncOneDim(newSol, 10 - num);
            }

            // Always evaluated, because the forced dimension means the content may have changed.
            Evaluate(newSol);
            return newSol;
        }

        /// <summary>
        /// Repair the newsol in case the number of '1' less than 10
        /// </summary>
        /// <param name="sol">new sol</param>
        /// <param name="num">Number of '1' to add</param>
        /// <returns>The repaired solution</returns>
        public S IncOneDim(S sol, int num)
        {
            //List to store the 0-position index
            List<int> ind = new List<int>();
            // Collects the zero positions so num distinct ones can be switched on.
            for (int i = 0; i < Problem.Dimension; i++)
            {
                if (sol.Content[i] == false)
                {
                    ind.Add(i);
                }
            }
            //select num indices
            int[] selected = RandomSelectKIndicies(ind.Count, num);
            for (int i = 0; i < selected.Length; ++i)
                sol.Content[ind[selected[i]]] = !sol.Content[ind[selected[i]]];
            return sol;
        }

        /// <summary>
        /// Repair the newsol in case the number of '1' more than 25
        /// </summary>
        /// <param name="sol">new sol</param>
        /// <param name="num">Number of '1' to remove</param>
        /// <returns>The repaired solution</returns>
        public S DecOneDim(S sol, int num)
        {
            //List to store the 1-position index
            List<int> ind = new List<int>(num + 25);
            // Callers pass num as count minus 25, so exactly num plus 25 positions are listed.
            for (int i = 0; i < Problem.Dimension; i++)
            {
                if (sol.Content[i] == true)
                {
                    ind.Add(i);
                }
            }
            //select num indices
            int[] selected = RandomSelectKIndicies(num + 25, num);
            for (int i = 0; i < selected.Length; ++i)
                sol.Content[ind[selected[i]]] = !sol.Content[ind[selected[i]]];
            return sol;
        }

        /// <summary>
        /// Compute the number of '1' of the solution
        /// </summary>
        /// <param name="sol">the solution need to be compute</param>
        /// <returns>the number of '1'</returns>
        public int CalOneDim(S sol)
        {
            int cnt = 0;
            for (int i = 0; i < Problem.Dimension; ++i)
            {
                if (sol.Content[i] == true)
                {
                    cnt++;
                }
            }
            return cnt;
        }
    }
}
