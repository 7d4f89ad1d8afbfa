/*
 * Integer variable-wavelength WWO for the division problem. Propagation shifts one dimension by a
 * step scaled by the wave's wavelength and Avg. The breaking move shifts beta units and is undone
 * if fitness gets worse, and Reflect is borrowed from IntDiv_WWOAlg. Beta shrinks from BetaMax
 * towards BetaMin as evaluations are used, and SetParameters reads Avg, so Problem must be set
 * first.
 */
using System;
using DraneTor.EvoAlg.WWO;

namespace DraneTor.EvoAlg.IntDivision
{
    public class IntDiv_NumWWOAlg<P, S> : VarWWOAlg<P, S, IntVector, int>
        where P : IntDivisionProblem<S>
        where S : VecSolution<IntVector, int>, new()
    {
        /// <summary>
        /// The current breaking step, kept at 1 or more by SetParameters and Calculate.
        /// </summary>
        protected int beta;

        public int BetaMax { get; set; }
        public int BetaMin { get; set; }

        public IntDiv_NumWWOAlg() : base() { }

        public IntDiv_NumWWOAlg(P problem, int seed = 0) : base(problem, seed)
        {
            Factory = new IntDivisionSolutionFactory<P, S>(problem, seed);
        }

        public override void SetFactory()
        {
            if (Problem == null)
                throw new ArgumentNullException("Please assign the problem instance before set the factory");
            Factory = new IntDivisionSolutionFactory<P, S>(Problem);
        }

        public override void SetParameters()
        {
            base.SetParameters();
            // BetaMax is a quarter of Avg rounded down, with a minimum of 1. Example: Avg 10 gives
            // 2 and Avg 3 gives 1.
            BetaMax = (int)Math.Round(Math.Floor(Problem.Avg / 4));
            if (BetaMax < 1)
                BetaMax = 1;
            beta = BetaMax;
            BetaMin = 1;
        }

        public override void Calculate()
        {
            base.Calculate();
            // Beta decays linearly with the evaluation count. Example: BetaMax 5, BetaMin 1 and
            // nfe 500 of 1000 give round(3.0) = 3.
            beta = (int)Math.Round((BetaMax - (BetaMax - BetaMin) * (double)nfe / nfes));
            if (beta < 1)
                beta = 1;
        }

        public override double MoveP(S sol, int index, int d)
        {
            int bk = sol.Content[d];
            // The step size reaches up to 4 times wavelength times Avg, and its sign is chosen
            // with even chance. Example: wavelength 0.5, Avg 10 and draw 0.25 give 5.
            int move = (int)Math.Round(Rand.NextDouble() * 4 * wavelengths[index] * Problem.Avg);
            if (Rand.Next() % 2 == 0)
                move = -move;
            sol.Content[d] += move;
            // A value outside 0 to Total is redrawn from 0 up to, but not including, Avg + 1
            // rounded. RepairAt then receives the net change measured from bk.
            if (sol.Content[d] < 0 || sol.Content[d] > Problem.Total)
                sol.Content[d] = Rand.Next(0, (int)Math.Round(Problem.Avg + 1));
            Problem.RepairAt(this, sol, d, sol.Content[d] - bk);
            return 0;
        }

        public override double MoveB(S sol, int index, int d)
        {
            // The fitness before the move, given back when the move is undone.
            double fit = sol.Fit;
            // The first branch moves beta units from d to another dimension, leaving the sum
            // unchanged. It runs only when d holds more than beta, so d stays positive.
            if (Rand.Next() % 2 == 0 && sol.Content[d] > beta)
            {
                int pos = RandomSelectIndex(Problem.Dimension, d);
                sol.Content[d] -= beta;
                sol.Content[pos] += beta;
                // The fitness returned by Evaluate is compared with the fitness before the move. A
                // strictly worse result restores both slots and the stored fitness, so a tie keeps
                // the move.
                if (Evaluate(sol) > fit)
                {
                    sol.Content[d] += beta;
                    sol.Content[pos] -= beta;
                    sol.Fit = fit;
                }
            }
            else
            {
                // The second branch raises d by beta, capped so that d does not exceed Total.
                // Example: Total 20, value 18 and beta 3 give a move of 2.
                int delta = Problem.Total - sol.Content[d];
                int move = beta <= delta ? beta : delta;
                sol.Content[d] += move;
                // The undo removes the move from d and subtracts the array RepairAt returns from
                // every dimension.
                int[] meterages = Problem.RepairAt(this, sol, d, move);
                if (Evaluate(sol) > fit)
                {
                    sol.Content[d] -= move;
                    for (int i = 0; i < Problem.Dimension; ++i)
                        sol.Content[i] -= meterages[i];
                    sol.Fit = fit;
                }
            }
            return 0;
        }

        public override S Reflect(S sol, int index)
        {
            return IntDiv_WWOAlg<P, S>.ReflectFunc(this, sol, index, best);
        }
    }
}
