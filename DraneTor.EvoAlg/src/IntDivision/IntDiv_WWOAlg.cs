/*
 * Integer WWO for the division problem. SetParameters caps KLocal below Dimension and sets the
 * breaking step beta from Avg. MoveP shifts one dimension by a random amount, and MoveB tries a
 * beta-unit move and undoes it if fitness worsens. Reflect builds the midpoint of a wave and the
 * best solution, then adds or removes single units until the sum equals Total; ReflectFunc is
 * static, so IntDiv_NumWWOAlg shares it.
 */
using System;
using DraneTor.EvoAlg.WWO;

namespace DraneTor.EvoAlg.IntDivision
{
    public class IntDiv_WWOAlg<P, S> : COMB_WWOAlg<P, S, IntVector, int>
        where P : IntDivisionProblem<S>
        where S : VecSolution<IntVector, int>, new()
    {
        /// <summary>
        /// Beta stays at the value SetParameters gives it, since no method in this class changes it
        /// afterwards.
        /// </summary>
        protected int beta;

        public int BetaMax { get; set; }
        public int BetaMin { get; set; }

        public IntDiv_WWOAlg() : base() { }

        public IntDiv_WWOAlg(P problem, int seed = 0) : base(problem, seed)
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
            // KLocal is capped at Dimension - 1. Example: Dimension 4 with KLocal 6 gives 3.
            if (KLocal >= Problem.Dimension)
                KLocal = Problem.Dimension - 1;
            // Example: Avg 10 gives 2, and any Avg below 4 gives 0.
            BetaMax = (int)Math.Floor(Problem.Avg / 4);
            beta = BetaMax;
            BetaMin = 1;
        }

        public override double MoveP(S sol, int index, int d)
        {
            int bk = sol.Content[d];
            int move;
            if (sol.Content[d] > 0)
            {
                // A move of 1 up to the current value keeps a downward move at or above 0. Values
                // above half of Total always go down; the others go either way with even chance.
                move = Rand.Next(1, sol.Content[d] + 1);
                if (sol.Content[d] > Problem.Total / 2 || Rand.Next() % 2 == 0)
                    move = -move;
            }
            else
                move = Rand.Next(1, (int)Math.Round(Problem.Avg * 2) + 1);
            // A zero value instead rises by 1 up to twice Avg rounded, and RepairAt receives the
            // signed change from bk.
            sol.Content[d] += move;
            Problem.RepairAt(this, sol, d, sol.Content[d] - bk);
            return 0;
        }

        public override double MoveB(S sol, int index, int d)
        {
            // The fitness before the move, given back when the move is undone.
            double fit = sol.Fit;
            // Taking beta units from d requires d to hold more than beta, so d keeps at least 1.
            // The units go to another dimension, which keeps the sum.
            if(Rand.Next() %2 ==0 && sol.Content[d] > beta)
            {
                int pos = RandomSelectIndex(Problem.Dimension, d);
                sol.Content[d] -= beta;
                sol.Content[pos] += beta;
                // A strictly worse fitness is undone by restoring the saved Fit, so no second
                // evaluation is needed; an equal fitness keeps the move.
                if(Evaluate(sol) > fit)
                {
                    sol.Content[d] += beta;
                    sol.Content[pos] -= beta;
                    sol.Fit = fit;
                }
            }
            else
            {
                // Otherwise d gains beta, capped at Total minus its value. Example: Total 12,
                // value 11 and beta 2 give a move of 1.
                int delta = Problem.Total - sol.Content[d];
                int move = beta <= delta ? beta : delta;
                sol.Content[d] += move;
                int[] meterages = Problem.RepairAt(this, sol, d, move);
                if(Evaluate(sol) > fit)
                {
                    sol.Content[d] -= move;
                    // The undo subtracts each entry of the array RepairAt returned, after the move
                    // has been taken back from d.
                    for (int i = 0; i < Problem.Dimension; ++i)
                        sol.Content[i] -= meterages[i];
                    sol.Fit = fit;
                }
            }
            return 0;
        }

        public override S Reflect(S sol, int index)
        {
            return ReflectFunc(this, sol, index, best);
        }
        /// <summary>
        /// The midpoint uses integer division, which truncates: best 5 and sol 2 give 3. Any excess
        /// is then removed from random non-empty slots and any shortfall is filled at random slots,
        /// one unit at a time. The result is a new solution, so sol keeps its values.
        /// </summary>
        public static Func<EAlg<P,S,IntVector,int>, S, int, S, S> ReflectFunc = (alg, sol, index, exSol) =>
        {
            int[] content = new int[alg.Problem.Dimension];
            int i, sum = 0;
            for (i = 0; i < alg.Problem.Dimension; i++)
            {
                content[i] = (alg.Best.Content[i] + sol.Content[i]) / 2;
                sum += content[i];
            }
            while (sum > alg.Problem.Total)
            {
                i = alg.Rand.Next(alg.Problem.Dimension);
                // Drawing again until a non-empty slot is found keeps every slot non-negative.
                while (content[i] == 0)
                    i = alg.Rand.Next(alg.Problem.Dimension);
                content[i]--;
                sum--;
            }
            while (sum < alg.Problem.Total)
            {
                content[alg.Rand.Next(alg.Problem.Dimension)]++;
                sum++;
            }
            S newSol = new S() { Content = content };
            // The new solution is evaluated before it is returned.
            alg.Evaluate(newSol);
            return newSol;
        };
    }
}
