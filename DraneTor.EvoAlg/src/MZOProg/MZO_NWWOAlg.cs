/*
 * Runs water wave optimization with a shrinking population on a boolean grid of Row rows by Col
 * columns, stored row-major so cell (r, c) sits at index r * Col + c; lower fitness is better.
 * Evolve propagates each wave by moving true cells within random columns and keeps improvements.
 * On a new global best it runs Break, a search over one-column MoveB neighbours. Wavelengths set
 * how many columns one propagation touches, and the population then shrinks linearly toward
 * SizeMin.
 */
using System;
using DraneTor.EvoAlg.WWO;
using DraneTor.EvoAlg;
using DraneTor.EvoAlg.IntDivision;
namespace DraneTor.EvoAlg.MZOProg
{
    /// <summary>
    /// NWWO Algorithm with population size reduction for MZero One Programming
    /// </summary>
    public class MZO_NWWOAlg<P, S> : COMB_NWWOAlg<P, S, BoolVector, bool>
        where P : MZeroOneProgProblem<S>
        where S : VecSolution<BoolVector, bool>, new()
    {
        public MZO_NWWOAlg() : base() { }
        public MZO_NWWOAlg(P problem, int seed = 0) : base(problem, seed)
        {
            Factory = new MBoolVectorSolutionFactory<P, S>(problem, seed);
        }
        public override void SetFactory()
        {
            if (Problem == null) throw new ArgumentNullException("Please assign the problem instance before set the factory");
            Factory = new MBoolVectorSolutionFactory<P, S>(Problem);
        }
        public override void InitPop()
        {
            this.pop = Factory.CreatePop(size);
            Evaluate(pop[0]);
            this.worst = this.best = pop[0];
            this.iBest = this.iWorst = 0;
            for (int i = 1; i < size; i++)
            {
                Evaluate(pop[i]);
                if (pop[i].Fit < this.best.Fit)
                {
                    this.best = pop[i];
                    this.iBest = i;
                }
                else if (pop[i].Fit > this.worst.Fit)
                {
                    this.worst = pop[i];
                    this.iWorst = i;
                }
            }
            this.wavelengths = new double[size];
            // Col / 2 is integer division, so with 7 columns every wave starts at wavelength 3.
            double initWave = Problem.Col / 2;
            for (int i = 0; i < size; i++) wavelengths[i] = initWave;
        }

        public override void Calculate()
        {
            double fr = worst.Fit - best.Fit + epsilon;
            // Wavelength rises geometrically with the fitness gap, from about 1 for the best wave
            // to Col for the worst. With Col 10, a wave halfway between best and worst gets
            // 10^0.5, roughly 3.16.
            for (int i = 0; i < pop.Length; i++) wavelengths[i] = Math.Pow(
                Problem.Col,
                (pop[i].Fit - best.Fit + epsilon) / fr);
        }

        public override S Propagate(S sol, int index)
        {
            S ns = new S() { Content = sol.Content.Clone(), Fit = sol.Fit };
            // The number of MoveP steps is drawn from 1 to the rounded wavelength, one step per
            // selected column.
            int TimesOfPropagation = Rand.Next(1, (int)Math.Round(wavelengths[index]) + 1);
            var operationIndices = RandomSelectKIndicies(Problem.Col, TimesOfPropagation);
            Array.Sort(operationIndices);
            double diff = 0;
            foreach (var chosenDim in operationIndices) diff += MoveP(ns, index, chosenDim);

            if (NoNewEva(sol, index)) ns.Fit += diff;
            else Evaluate(ns);
            return ns;
        }

        public override S Break(S sol, int index, int times)
        {
            if (times >= Problem.Col / 2) times = Problem.Col / 2;

            S best = sol;
            var operationIndices = RandomSelectKIndicies(Problem.Col, times);
            Array.Sort(operationIndices);

            S ns;
            double diff;
            foreach (int chosenDim in operationIndices)
            {
                // Each neighbour starts from a fresh copy of the original sol and changes only one
                // column, so moves don't accumulate. The result is the best neighbour, or sol
                // itself if none is better.
                ns = new S() { Content = sol.Content.Clone(), Fit = sol.Fit };
                diff = MoveB(ns, index, chosenDim);
                if (CanFitIncrement) ns.Fit += diff;
                else Evaluate(ns);

                if (ns.Fit < best.Fit) best = ns;
            }
            return best;
        }

        public override double MoveP(S sol, int index, int d)
        {
            int sentRow = Rand.Next(Problem.Row);
            // A true chosen cell is cleared after a different row in column d is set true. A false
            // chosen cell is set after another row found holding true in that column is cleared.
            if (sol.Content[sentRow * Problem.Col + d])
            {
                int recRow = RandomSelectIndex(Problem.Row, sentRow);
                sol.Content[recRow * Problem.Col + d] = true;
                sol.Content[sentRow * Problem.Col + d] = !sol.Content[sentRow * Problem.Col + d];
            }
            else
            {
                int recRow = RandomSelectIndex(Problem.Row, sentRow);
                while (!sol.Content[recRow * Problem.Col + d])
                    recRow = RandomSelectIndex(Problem.Row, sentRow);
                sol.Content[recRow * Problem.Col + d] = false;
                sol.Content[sentRow * Problem.Col + d] = !sol.Content[sentRow * Problem.Col + d];
            }
            return 0;
        }

        public override void Evolve()
        {
            for (int i = 0; i < pop.Length; i++)
            {
                var newSol = Propagate(pop[i], i);
                if (newSol.Fit < pop[i].Fit)
                {
                    pop[i] = newSol;
                    if (newSol.Fit < best.Fit)
                    {
                        // Dividing by the old best plus epsilon here and multiplying by the new
                        // best afterward scales this wavelength by the ratio of new best to old
                        // best.
                        this.wavelengths[i] /= best.Fit + epsilon;
                        // Break runs KLocal times (old best over new fitness) steps, or Col / 2
                        // when the new fitness is not positive.
                        pop[i] = newSol = Break(newSol, i, newSol.Fit>0? (int)(KLocal * (best.Fit + epsilon) / (newSol.Fit + epsilon)):Problem.Col/2);
                        best = pop[i];
                        this.iBest = i;
                        this.wavelengths[i] *= best.Fit + epsilon;
                    }
                }
            }
            UpdateWorst();
            iter++;
            // Uses a linear schedule by evaluations when nfes is set, else by iterations. For
            // example, size 50, SizeMin 10 and half the budget used give a new size of 30.
            int newSize = (int)Math.Round(
                size - (nfes > 0 ? (size - SizeMin) * (double)nfe / nfes :
                (size - SizeMin) * (double)iter / iters));
            if (newSize < SizeMin) newSize = SizeMin;
            if (pop.Length > newSize) ReduceSize();
        }
    }
}
