using System;
using System.Collections.Generic;
using System.Linq;

namespace DraneTor.EvoAlg.ZOProg
{
    /// <summary>
    /// Binary-vector biogeography search whose migrated solutions are repaired to hold between 10
    /// and 20 ones, while the initial population is drawn with 10 to 25 ones.
    /// </summary>
    public class ZO_BBOLAlg<P, S> : BBO.BBOAlg<P, S, BoolVector, bool>
        where P : ZeroOneProgProblem<S>
        where S : VecSolution<BoolVector, bool>, new()
    {
        /// <summary>
        /// default constructor
        /// </summary>
        public ZO_BBOLAlg() { }

        /// <summary>
        /// constructor1
        /// </summary>
        /// <param name="problem">problem instance</param>
        /// <param name="seed">random seed</param>
        public ZO_BBOLAlg(P problem, int seed = 0) : base(problem, seed)
        {
            // The factory must be set here because InitPop and migration build solutions through
            // it.
            Factory = new BoolVectorSolutionFactory<P, S>(problem, seed);
        }

        public override void SetFactory()
        {
            // Building the factory needs Problem, so this throws when the default constructor was
            // used and Problem is still unset.
            if (Problem == null) throw new ArgumentNullException("Please assign the problem instance before set the factory");
            Factory = new BoolVectorSolutionFactory<P, S>(Problem);
        }

        public override void InitPop()
        {
            // Initial solutions hold 10 to 20 ones, the range that Migrate repairs to.
            pop = Factory.CreatePop(size, 10, 20);
            Evaluate(pop[0]);
            // Both extremes start at member 0.
            best = worst = pop[0];
            iBest = iWorst = 0;
            for (int i = 1; i < size; i++)
            {
                Evaluate(pop[i]);
                // Lower Fit is better; the else means a member that sets a new best is not tested
                // as worst in the same step.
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
            // Rate arrays are only allocated here and stay zero until the base algorithm fills
            // them.
            immrs = new double[size];
            emrs = new double[size];
        }

        /// <summary>
        /// Implement of the abstract method defined in BBO that
        /// use the index of solutions to dermine emmigrate rate
        /// </summary>
        /// <param name="sol">The immigrant solution</param>
        /// <param name="index">immigrant index</param>
        /// <returns>The migrated solution</returns>
        public override S Migrate(S sol, int index)
        {
            //Cloning the immigrant
            S newSol = new S();
            // The content is cloned so that migration never alters the immigrant in place.
            newSol.Content = sol.Content.Clone();
            newSol.Fit = sol.Fit;
            bool changed = false;
            //foreach dimension, migration
            int newDim;
            for (int i = 0; i < Problem.Dimension; i++)
            {
                // Each dimension migrates independently with the immigrant's immigration rate, so
                // the expected count is about rate times Dimension.
                if (Rand.NextDouble() < immrs[index])
                {
                    //select an emigrant solution by roulette
                    int id = RouletteSelect(pop, index, emrs);
                    // The emigrant is chosen per dimension, so one new solution can mix bits from
                    // several members.
                    newSol.Content[i] = pop[id].Content[i];
                    if (!changed) changed = true;
                }
            }

            //repair in cast that false the restriction
            newDim = CalOneDim(newSol);
            // A count above 20 must be cut back; for example 23 ones means 3 random ones are
            // flipped off.
            if (newDim > 20)
            {
                // A repair changes the solution even if no dimension migrated, so it must be
                // re-evaluated.
                changed = true;
                newSol = DecOneDim(newSol, newDim - 20);
            }
            else if (newDim < 10)
            {
                changed = true;
                newSol = IncOneDim(newSol, 10 - newDim);
            }
            //Evaluate newSol
            if (changed) Evaluate(newSol);
            // When nothing changed, the copied Fit is still valid and no evaluation is spent.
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
            // Collects every zero position so that exactly num distinct ones can be turned on.
            for (int i = 0; i < Problem.Dimension; i++)
            {
                if (sol.Content[i] == false)
                {
                    ind.Add(i);
                }
            }
            //select num indices
            int[] selected = RandomSelectKIndicies(ind.Count, num);
            // Flipping a listed zero always yields a one, so the count rises by exactly num.
            for (int i = 0; i < selected.Length; ++i)
                sol.Content[ind[selected[i]]] = !sol.Content[ind[selected[i]]];
            return sol;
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
            // Callers pass num as count minus 20, so this list ends up holding exactly num plus 20
            // positions.
            for (int i = 0; i < Problem.Dimension; i++)
            {
                if (sol.Content[i] == true)
                {
                    ind.Add(i);
                }
            }
            //select num indices
            int[] selected = RandomSelectKIndicies(num + 20, num);
            for (int i = 0; i < selected.Length; ++i)
                sol.Content[ind[selected[i]]] = !sol.Content[ind[selected[i]]];
            return sol;
        }

        /// <summary>
        /// Describing the flip mutation
        /// </summary>
        /// <param name="sol">the solution need to be mutated</param>
        /// <param name="index">index of the solution in the population</param>
        /// <returns></returns>
        public override S Mutate(S sol, int index)
        {
            // Shares the flip mutation of ZO_GAL, which repairs to the range 10 to 20 and
            // evaluates the result.
            return ZO_GAL<P, S>.MutationFunc.Invoke(this, sol, index);
        }

        /// <summary>
        /// Compute the number of '1' of the solution
        /// </summary>
        /// <param name="sol">the solution need to be compute</param>
        /// <returns>the number of '1'</returns>
        public int CalOneDim(S sol)
        {
            // Scans only the first Problem.Dimension entries.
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
