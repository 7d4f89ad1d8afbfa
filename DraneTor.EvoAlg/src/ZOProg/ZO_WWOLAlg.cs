/*
 * Specializes COMB_WWOAlg for 0-1 vectors whose count of true bits is kept between 10 and 20.
 * Propagate flips each bit with probability equal to the solution's wavelength. Break tries one
 * MoveB step per chosen dimension and keeps the lowest fit. Reflect mixes the solution bit by bit
 * with best. Each result is repaired with DecOneDim or IncOneDim, which flip bits through MoveP,
 * using the count from CalOneDim. InitPop must run first, since it fills pop, best and the
 * per-solution wave arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DraneTor.EvoAlg.ZOProg
{
    public class ZO_WWOLAlg<P, S> : WWO.COMB_WWOAlg<P, S, BoolVector, bool>
        where P : ZeroOneProgProblem<S>
        where S : VecSolution<BoolVector, bool>, new()
    {
        /// <summary>
        /// default constructor
        /// </summary>
        public ZO_WWOLAlg() { }

        /// <summary>
        /// constructor1
        /// </summary>
        /// <param name="problem">problem instance</param>
        /// <param name="seed">random seed</param>
        public ZO_WWOLAlg(P problem, int seed = 0) : base(problem, seed)
        {
            Factory = new BoolVectorSolutionFactory<P, S>(problem, seed);
        }

        public override void SetFactory()
        {
            // Without a problem, no factory can be built; this factory gets no seed.
            if (Problem == null) throw new ArgumentNullException("Please assign the problem instance before set the factory");
            Factory = new BoolVectorSolutionFactory<P, S>(Problem);
        }

        public override void InitPop()
        {
            // Passes 10 and 20, the same numbers the repairs use as bounds on true bits.
            pop = Factory.CreatePop(size, 10, 20);
            Evaluate(pop[0]);
            best = worst = pop[0];
            iBest = iWorst = 0;
            for (int i = 1; i < size; ++i)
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
            // Both arrays are indexed like pop; every wavelength starts at 0.5 and every height at
            // HeightMax.
            wavelengths = new double[size];
            waveheights = new double[size];
            for (int i = 0; i < size; ++i)
            {
                wavelengths[i] = 0.5;
                waveheights[i] = HeightMax;
            }
        }

        public override double MoveP(S sol, int index, int d)
        {
            // Flips bit d and reports no fit change, so increments summed from it stay 0.
            sol.Content[d] = !sol.Content[d];
            return 0;
        }

        public override S Propagate(S sol, int index)
        {
            S newSol = new S();
            newSol.Content = sol.Content.Clone();
            newSol.Fit = sol.Fit;

            // If no bit flipped and the count is in range, the copy keeps sol's fit without
            // evaluation.
            bool changed = false;
            double incre = 0;
            // Each bit flips with probability wavelengths[index]; at 0.5 over 30 dimensions, about
            // 15 flips are expected.
            for (int d = 0; d < Problem.Dimension; ++d)
                if (Rand.NextDouble() < wavelengths[index])
                {
                    incre += MoveP(newSol, index, d);
                    if (!changed) changed = true;
                }

            //repair in cast that false the restriction
            int newDim = CalOneDim(newSol);
            // The excess or shortfall is passed on: 22 ones remove 2, and 8 ones add 2.
            if (newDim > 20)
            {
                changed = true;
                newSol = DecOneDim(newSol, newDim - 20);
            }
            else if (newDim < 10)
            {
                changed = true;
                newSol = IncOneDim(newSol, 10 - newDim);
            }
            //Evaluate newSol
            if (changed)
            {
                // When NoNewEva holds, the copied fit plus the summed increments is kept;
                // otherwise newSol is evaluated.
                if (NoNewEva(sol, index)) newSol.Fit += incre;
                else Evaluate(newSol);
            }
            return newSol;
        }

        public override S Break(S sol, int index, int times)
        {
            // Caps the tries at half the dimension, truncated: 41 dimensions allow at most 20.
            if (times >= Problem.Dimension / 2) times = Problem.Dimension / 2;
            S selected = sol;
            int[] ds = RandomSelectKIndicies(Problem.Dimension, times);
            Array.Sort(ds);
            // Each try starts from a fresh copy of sol, so moves do not add up.
            foreach (int d in ds)
            {
                S newSol = new S();
                newSol.Content = sol.Content.Clone();
                newSol.Fit = sol.Fit;
                double incre = MoveB(newSol, index, d);

                int newDim = CalOneDim(newSol);
                if (newDim > 20)
                {
                    newSol = DecOneDim(newSol, newDim - 20);
                }
                else if (newDim < 10)
                {
                    newSol = IncOneDim(newSol, 10 - newDim);
                }

                // The count is repaired before this choice; with CanFitIncrement, the fit comes
                // from MoveB's increment.
                if (CanFitIncrement) newSol.Fit += incre;
                else Evaluate(newSol);

                // Keeps the lowest fit; if no try beats sol, sol itself is returned.
                if (newSol.Fit < selected.Fit) selected = newSol;
            }
            return selected;
        }

        public override S Reflect(S sol, int index)
        {
            bool[] newContent = new bool[Problem.Dimension];
            // Each bit comes from sol or best, chosen by the parity of Rand.Next().
            for (int d = 0; d < Problem.Dimension; ++d)
                newContent[d] = Rand.Next() % 2 == 0 ? sol.Content[d] : best.Content[d];
            S newSol = new S();
            newSol.Content = newContent;

            int newDim = CalOneDim(newSol);
            if (newDim > 20)
            {
                newSol = DecOneDim(newSol, newDim - 20);
            }
            else if (newDim < 10)
            {
                newSol = IncOneDim(newSol, 10 - newDim);
            }
            // newSol starts without a fit, so it is always evaluated after repair.
            Evaluate(newSol);
            return newSol;
        }

        /// <summary>
        /// Repair the newsol in case the number of '1' more than 20
        /// </summary>
        /// <param name="sol">new sol</param>
        /// <param name="num">Number of '1' to remove</param>
        /// <returns>The repaired solution</returns>
        public S DecOneDim(S sol, int num)
        {
            //List to store the 1-position index
            List<int> ind = new List<int>(num + 20);
            // Collects the positions of true bits; callers pass num as the count minus 20, so
            // there are num + 20 of them.
            for (int i = 0; i < Problem.Dimension; i++)
            {
                if (sol.Content[i] == true)
                {
                    ind.Add(i);
                }
            }
            //select num indices
            int[] selected = RandomSelectKIndicies(num + 20, num);
            // The chosen positions are flipped to false through MoveP; 23 ones with num 3 end at
            // 20.
            for (int i = 0; i < selected.Length; ++i)
                MoveP(sol, 0, ind[selected[i]]);
            return sol;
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
            // Collects the positions of false bits; num of them are flipped true, so 7 ones with
            // num 3 end at 10.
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
                MoveP(sol, 0, ind[selected[i]]);
            return sol;
        }

        /// <summary>
        /// Compute the number of '1' of the solution
        /// </summary>
        /// <param name="sol">the solution need to be compute</param>
        /// <returns>the number of '1'</returns>
        public int CalOneDim(S sol)
        {
            // Counts true bits over the problem's dimensions only.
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
