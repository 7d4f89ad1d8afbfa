using System;
using System.Collections.Generic;
using System.Linq;

namespace DraneTor.EvoAlg.ZOProg
{
    /// <summary>
    /// Binary genetic search whose children and mutants are repaired to hold between 10 and 20
    /// ones.
    /// </summary>
    public class ZO_GAL<P, S> : GA.GA<P, S, BoolVector, bool>
        where P : ZeroOneProgProblem<S>
        where S : VecSolution<BoolVector, bool>, new()
    {
        /// <summary>
        /// default constructor
        /// </summary>
        public ZO_GAL() { }

        /// <summary>
        /// constructor1
        /// </summary>
        /// <param name="problem">problem instance</param>
        /// <param name="seed">random seed</param>
        public ZO_GAL(P problem, int seed = 0) : base(problem, seed)
        {
            // The factory supplies both the initial population and the empty children in
            // Crossover.
            Factory = new BoolVectorSolutionFactory<P, S>(problem, seed);
        }

        public override void SetFactory()
        {
            if (Problem == null) throw new ArgumentNullException("Please assign the problem instance before set the factory");
            Factory = new BoolVectorSolutionFactory<P, S>(Problem);
        }

        public override void InitPop()
        {
            // The initial range 10 to 20 matches the repair bound used after crossover and
            // mutation.
            pop = Factory.CreatePop(size, 10, 20);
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
            // pbs is only allocated here; the base algorithm fills it.
            pbs = new double[size];
        }

        /// <summary>
        /// Describes the uniform crossover
        /// </summary>
        /// <param name="sol1">The first solution</param>
        /// <param name="sol2">The second solution</param>
        /// <returns>The tuple of two child in new gerneration</returns>
        public override Tuple<S, S> Crossover(S sol1, S sol2)
        {
            // The length of the first parent sets the loop, so both parents are expected to share
            // one dimension.
            int dim = sol1.Content.Length;
            S child1 = Factory.CreateEmpty();
            S child2 = Factory.CreateEmpty();
            for (int i = 0; i < dim; ++i)
            {
                // Each position goes to either child with even odds, and each child takes one
                // parent's bit at every position.
                if (Rand.Next() % 2 == 0)
                {
                    child1.Content[i] = sol1.Content[i];
                    child2.Content[i] = sol2.Content[i];
                }
                else
                {
                    child1.Content[i] = sol2.Content[i];
                    child2.Content[i] = sol1.Content[i];
                }
            }

            //repair in cast that false the restriction
            int newDim1 = CalOneDim(child1);
            // Each child is repaired on its own, since uniform crossover can leave the two with
            // different counts.
            if (newDim1 > 20)
            {
                child1 = DecOneDim(child1, newDim1 - 20);
            }
            else if (newDim1 < 10)
            {
                child1 = IncOneDim(child1, 10 - newDim1);
            }
            int newDim2 = CalOneDim(child2);
            if (newDim2 > 20)
            {
                child2 = DecOneDim(child2, newDim2 - 20);
            }
            else if (newDim2 < 10)
            {
                child2 = IncOneDim(child2, 10 - newDim2);
            }

            //evaluate
            Evaluate(child1);
            // Children are always evaluated because their content is new.
            Evaluate(child2);
            return new Tuple<S, S>(child1, child2);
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
        /// Repair the newsol in case the number of '1' more than 20
        /// </summary>
        /// <param name="sol">new sol</param>
        /// <param name="num">Number of '1' to remove</param>
        /// <returns>The repaired solution</returns>
        public S DecOneDim(S sol, int num)
        {
            //List to store the 1-position index
            List<int> ind = new List<int>(num + 20);
            // Callers pass num as count minus 20, so exactly num plus 20 positions are listed.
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
            // Delegates to the shared static MutationFunc, which the biogeography class also uses.
            return MutationFunc.Invoke(this, sol, index);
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

        /// <summary>
        /// Static and typed on EAlg so other algorithms over bool vectors can reuse the same
        /// mutation.
        /// </summary>
        public static Func<EAlg<P, S, BoolVector, bool>, S, int, S> MutationFunc = (alg, sol, index) =>
        {
            S newSol = new S();
            newSol.Content = sol.Content.Clone();
            // Each bit flips with probability one half, so about half of Dimension bits change.
            for (int i = 0; i < alg.Problem.Dimension; ++i)
                if (alg.Rand.Next() % 2 == 0)
                    newSol.Content[i] = !newSol.Content[i];

            //repair in cast that false the restriction
            int newDim = 0;
            for (int i = 0; i < alg.Problem.Dimension; ++i)
            {
                if (newSol.Content[i])
                {
                    ++newDim;
                }
            }
            if (newDim > 20)
            {
                //List to store the 1-position index
                List<int> ind = new List<int>(newDim);
                for (int i = 0; i < alg.Problem.Dimension; ++i)
                {
                    if (newSol.Content[i])
                    {
                        ind.Add(i);
                    }
                }
                //select newDim - 20 indices
                int[] selected = new int[newDim - 20];
                List<int> selection = new List<int>(newDim);
                for (int i = 0; i < newDim; ++i) selection.Add(i);
                for (int i = 0; i < newDim - 20; ++i)
                {
                    int k = alg.Rand.Next(selection.Count);
                    selected[i] = selection[k];
                    // Removing the drawn entry keeps every pick distinct, so exactly newDim minus
                    // 20 ones are cleared.
                    selection.RemoveAt(k);
                }
                foreach (int t in selected)
                {
                    newSol.Content[ind[t]] = !newSol.Content[ind[t]];
                }
            }
            else if (newDim < 10)
            {
                //List to store the 0-position index
                List<int> ind = new List<int>();
                for (int i = 0; i < alg.Problem.Dimension; i++)
                {
                    if (newSol.Content[i] == false)
                    {
                        ind.Add(i);
                    }
                }
                //select num indices
                int[] selected = new int[10 - newDim];
                List<int> selection = new List<int>(ind.Count);
                for (int i = 0; i < ind.Count; ++i) selection.Add(i);
                for (int i = 0; i < 10 - newDim; ++i)
                {
                    int k = alg.Rand.Next(selection.Count);
                    selected[i] = selection[k];
                    selection.RemoveAt(k);
                }
                foreach(int t in selected)
                {
                    // Each pick is a zero position, so the count rises to exactly 10.
                    newSol.Content[ind[t]] = !newSol.Content[ind[t]];
                }
            }
            //Evaluate
            alg.Evaluate(newSol);
            // Always evaluated, since the mutant is a fresh copy.
            return newSol;
        };
    }
}
