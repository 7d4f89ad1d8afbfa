/*
 * Specializes COMB_NWWOAlg for 0-1 vectors whose count of true bits is kept between 10 and 20.
 * Propagate flips a random number of bits, bounded by the solution's wavelength. Break tries one
 * MoveB step per chosen dimension and keeps the lowest fit. DecOneDim and IncOneDim repair the
 * count through MoveP, and CalOneDim measures it. InitPop must run first, since it fills pop and
 * the wavelengths these methods read.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DraneTor.EvoAlg.ZOProg
{
    public class ZO_NWWOLAlg<P, S> : WWO.COMB_NWWOAlg<P, S, BoolVector, bool>
        where P : ZeroOneProgProblem<S>
        where S : VecSolution<BoolVector, bool>, new()
    {
        /// <summary>
        /// default constructor
        /// </summary>
        public ZO_NWWOLAlg() { }

        /// <summary>
        /// constructor1
        /// </summary>
        /// <param name="problem">problem instance</param>
        /// <param name="seed">random seed</param>
        public ZO_NWWOLAlg(P problem, int seed = 0) : base(problem, seed)
        {
            Factory = new BoolVectorSolutionFactory<P, S>(problem, seed);
        }

        public override void SetFactory()
        {
            // Without a problem, no factory can be built; this factory gets no seed.
            if (Problem == null) throw new ArgumentNullException("Please assign the problem instance before set the factory");
            Factory = new BoolVectorSolutionFactory<P, S>(Problem);
        }

        /// <summary>
        /// Flips bit d and reports a fit change of 0, so increments summed from it stay zero.
        /// </summary>
        public override double MoveP(S sol, int index, int d)
        {
            sol.Content[d] = !sol.Content[d];
            return 0;
        }

        public override void InitPop()
        {
            // Passes 10 and 20, the same numbers the repairs below use as bounds on true bits.
            pop = Factory.CreatePop(size, 10, 20);
            Evaluate(pop[0]);
            best = worst = pop[0];
            iBest = iWorst = 0;
            // Lowest Fit becomes best and highest becomes worst; a member that sets a new best is
            // not also tested for worst.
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
            wavelengths = new double[size];
            // Dimension is integral, so the halving truncates: 41 dimensions give a starting
            // wavelength of 20.
            double wl0 = Problem.Dimension / 2;
            for (int i = 0; i < size; ++i) wavelengths[i] = wl0;
        }

        public override S Propagate(S sol, int index)
        {
            S newSol = new S();
            newSol.Content = sol.Content.Clone();
            newSol.Fit = sol.Fit;

            // times is drawn between 1 and the rounded wavelength, so a wavelength of 20 allows 1
            // to 20 flips.
            int times = Rand.Next(1, (int)Math.Round(wavelengths[index]) + 1);
            int[] ds = RandomSelectKIndicies(Problem.Dimension, times);
            Array.Sort(ds);
            double incre = 0;
            foreach (int d in ds)
                incre += MoveP(newSol, index, d);

            //repair in cast that false the restriction
            int newDim = CalOneDim(newSol);
            // The excess or shortfall is passed on: 23 ones pass 3 to remove, and 7 ones pass 3 to
            // add.
            if (newDim > 20)
            {
                newSol = DecOneDim(newSol, newDim - 20);
            }
            else if (newDim < 10)
            {
                newSol = IncOneDim(newSol, 10 - newDim);
            }
            //Evaluate newSol
            if (NoNewEva(sol, index)) newSol.Fit += incre;
            else Evaluate(newSol);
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
            // Collects the positions of true bits; callers pass num as the count minus 20, so the
            // list holds num + 20 entries.
            for (int i = 0; i < Problem.Dimension; i++)
            {
                if (sol.Content[i] == true)
                {
                    ind.Add(i);
                }
            }
            //select num indices
            int[] selected = RandomSelectKIndicies(num + 20, num);
            // Each chosen entry is flipped to false through MoveP, which ignores the index; 23
            // ones with num 3 end at 20.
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
            // Collects the positions of false bits; num of them are flipped to true, so 7 ones
            // with num 3 end at 10.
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

        public override S Break(S sol, int index, int times)
        {
            // Caps the tries at half the dimension, truncated: 41 dimensions allow at most 20.
            if (times >= Problem.Dimension / 2) times = Problem.Dimension / 2;
            S selected = sol;
            int[] ds = RandomSelectKIndicies(Problem.Dimension, times);
            Array.Sort(ds);
            // Each try starts from a fresh copy of sol, so moves at different dimensions do not
            // add up.
            foreach (int d in ds)
            {
                S newSol = new S();
                newSol.Content = sol.Content.Clone();
                newSol.Fit = sol.Fit;
                double incre = MoveB(newSol, index, d);
                // With CanFitIncrement, the fit comes from MoveB's increment without repair;
                // otherwise the count is repaired and the copy is evaluated.
                if (CanFitIncrement) newSol.Fit += incre;
                else
                {
                    int newDim = CalOneDim(newSol);
                    if (newDim > 20)
                    {
                        newSol = DecOneDim(newSol, newDim - 20);
                    }
                    else if (newDim < 10)
                    {
                        newSol = IncOneDim(newSol, 10 - newDim);
                    }
                    Evaluate(newSol);
                }
                // Keeps the lowest fit seen; if no try beats sol, sol itself is returned.
                if (newSol.Fit < selected.Fit) selected = newSol;
            }
            return selected;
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
