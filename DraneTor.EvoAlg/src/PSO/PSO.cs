/*
 * Particle swarm search over vector solutions, written generically so that subclasses supply what
 * a difference, a step and a bound repair mean for the element type. InitPop gives each member a
 * velocity and a cloned personal best, and Calculate sets the inertia weight from the share of the
 * budget used. Evolve passes every member through Move, which runs AdjustVelocity, then Increase
 * and Repair for each dimension, then Evaluate. It then refreshes the personal and global bests
 * from the moved member. The Num_ classes supply subtraction, addition and bound clamping for
 * real-valued vectors, for PSOAlg and for CLPSOAlg.
 */
using System;

namespace DraneTor.EvoAlg.PSO
{
    public abstract partial class PSOAlg<P, S, R, e> : EAlg<P, S, R, e>
        where P : IProblem<S, R>
        where S : VecSolution<R, e>, ICloneable<S>, new()
        where R : IVector<e>, ICloneable<R>
    {
        /// <summary>
        /// Bounds of the inertia weight: Calculate interpolates from WMax at the start of the
        /// budget to WMin at its end.
        /// </summary>
        public double WMax { get; set; }
        public double WMin { get; set; }
        /// <summary>
        /// CRate1 scales the pull toward the member's personal best and CRate2 the pull toward the
        /// global best; each is multiplied by a fresh uniform draw per dimension.
        /// </summary>
        public double CRate1 { get; set; }
        public double CRate2 { get; set; }
        /// <summary>
        /// Current inertia weight read by AdjustVelocity; Reset restores it to WMax.
        /// </summary>
        protected double wInertia;
        public Vector[] Velocities { get { return velocities; } }
        /// <summary>
        /// velocities[i] belongs to pop[i]; Repair may zero single entries.
        /// </summary>
        protected Vector[] velocities;
        public S[] PBests { get { return pbests; } }
        protected S[] pbests;
        public PSOAlg() : base() { Name = "PSO"; }
        public PSOAlg(P problem, int seed = 0) : base(problem, seed) { Name = "PSO"; }

        public override void SetParameters()
        {
            // Inertia starts at WMax and decays linearly to WMin over the budget in Calculate.
            WMax = wInertia = 0.9;
            WMin = 0.4;
            CRate1 = CRate2 = 2;
        }
        public override void InitPop()
        {
            base.InitPop();
            // A copy, as Evolve keeps it, so that moving pop[iBest] leaves the best found alone.
            best = ((ICloneable<S>)best).Clone();
            // One velocity and one personal best per member, indexed like pop.
            velocities = new Vector[size];
            pbests = new S[size];
            for (int i = 0; i < size; i++)
            {
                velocities[i] = new Vector(Problem.Dimension);
                // Clones, so later moves of pop[i] do not change its personal best.
                pbests[i] = ((ICloneable<S>)pop[i]).Clone();
            }
        }
        public override void Calculate()
        {
            // The evaluation budget takes precedence over the iteration budget; with neither set,
            // the inertia keeps its value. With WMax 0.9, WMin 0.4 and 500 of 1000 evaluations
            // used, the weight is 0.9 - 0.5 * 0.5 = 0.65.
            if (nfes > 0)
                wInertia = WMax - (WMax - WMin) * ((double)nfe / nfes);
            else if (iters > 0)
                wInertia = WMax - (WMax - WMin) * ((double)iter / iters);
        }
        /// <summary>
        /// Returns the signed gap from pos2 toward pos1, used as one velocity component.
        /// </summary>
        public abstract double Difference(e pos1, e pos2);
        public virtual void AdjustVelocity(S sol, int index)
        {
            // Standard update: inertia plus random pulls toward the member's personal best and
            // toward the global best.
            for (int i = 0; i < Problem.Dimension; i++)
                velocities[index][i] = wInertia * velocities[index][i] +
                    Rand.NextDouble() * CRate1 * Difference(pbests[index].Content[i], sol.Content[i]) +
                    Rand.NextDouble() * CRate2 * Difference(best.Content[i], sol.Content[i]);
        }
        /// <summary>
        /// Applies velocity v to one coordinate and returns the new coordinate.
        /// </summary>
        public abstract e Increase(e pos, double v);
        /// <summary>
        /// Receives the coordinate from before the move so that an override can restore it or
        /// compare against it.
        /// </summary>
        public abstract void Repair(S sol, int index, int d, e oldv);
        /// <summary>
        /// Moves sol in place: new velocities first, then every dimension by its velocity.
        /// </summary>
        public virtual S Move(S sol, int index)
        {
            AdjustVelocity(sol, index);
            for (int d = 0; d < Problem.Dimension; d++)
            {
                e oldv = sol.Content[d];
                sol.Content[d] = Increase(sol.Content[d], velocities[index][d]);
                // Repair runs per dimension, before Evaluate, so fitness is measured on the
                // repaired position.
                Repair(sol, index, d, oldv);
            }
            Evaluate(sol);
            return sol;
        }
        public override void Evolve()
        {
            for (int i = 0; i < pop.Length; i++)
            {
                // Move updates pop[i] in place; fitness is compared right after.
                Move(pop[i], i);
                // Only a strict improvement replaces the personal best, and the global best is
                // checked only then; ties keep the older solutions.
                if (pop[i].Fit < pbests[i].Fit)
                {
                    pbests[i] = ((ICloneable<S>)pop[i]).Clone();
                    if (pop[i].Fit < best.Fit)
                        best = ((ICloneable<S>)pop[i]).Clone();
                }
            }
            iter++;
        }
        public override void Reset()
        {
            base.Reset();
            // Calculate may have lowered the inertia, so it is put back for a fresh run.
            wInertia = WMax;
        }
    }

    /// <summary>
    /// Real-valued PSO: with a personal best of 3 and a position of 1, Difference gives 2 and
    /// Increase adds the velocity to the position.
    /// </summary>
    public class Num_PSOAlg<S> : PSOAlg<NumOptProblem<S>, S, Vector, double> where S : VecSolution<Vector, double>, ICloneable<S>, new()
    {
        public Num_PSOAlg() { }
        public Num_PSOAlg(NumOptProblem<S> problem, int seed = 0) : base(problem, seed)
        {
            this.Factory = new VectorSolutionFactory<NumOptProblem<S>, S>(problem, seed);
        }
        public override void SetFactory()
        {
            // Needs Problem to be set first; this factory is seeded with 0, while the constructor
            // passes its own seed.
            if (Problem == null)
                throw new ArgumentNullException("Please assign the problem instance before set the factory");
            Factory = new VectorSolutionFactory<NumOptProblem<S>, S>(Problem, 0);
        }
        public override double Difference(double pos1, double pos2)
        {
            return pos1 - pos2;
        }
        public override double Increase(double pos, double v)
        {
            return pos + v;
        }
        public override void Repair(S sol, int index, int d, double oldv)
        {
            // Clamps to the violated bound and zeroes that velocity so the particle does not keep
            // pushing outward.
            if (sol.Content[d] < Problem.Lowers[d])
            {
                sol.Content[d] = Problem.Lowers[d];
                velocities[index][d] = 0;
            }
            else if (sol.Content[d] > Problem.Uppers[d])
            {
                sol.Content[d] = Problem.Uppers[d];
                velocities[index][d] = 0;
            }
        }
    }

    /// <summary>
    /// Supplies the same real-valued difference, step and clamping to CLPSOAlg.
    /// </summary>
    public class Num_CLPSOAlg<S> : CLPSOAlg<NumOptProblem<S>, S, Vector, double> where S : VecSolution<Vector, double>, ICloneable<S>, new()
    {
        public Num_CLPSOAlg() { }
        public Num_CLPSOAlg(NumOptProblem<S> problem, int seed = 0) : base(problem, seed)
        {
            this.Factory = new VectorSolutionFactory<NumOptProblem<S>, S>(problem, seed);
        }
        public override void SetFactory()
        {
            if (Problem == null)
                throw new ArgumentNullException("Please assign the problem instance before set the factory");
            Factory = new VectorSolutionFactory<NumOptProblem<S>, S>(Problem, 0);
        }
        public override double Difference(double pos1, double pos2)
        {
            return pos1 - pos2;
        }
        public override double Increase(double pos, double v)
        {
            return pos + v;
        }
        public override void Repair(S sol, int index, int d, double oldv)
        {
            // Same clamp as in Num_PSOAlg: with a lower bound of 0, a coordinate of -0.3 becomes 0
            // and that velocity becomes 0.
            if (sol.Content[d] < Problem.Lowers[d])
            {
                sol.Content[d] = Problem.Lowers[d];
                velocities[index][d] = 0;
            }
            else if (sol.Content[d] > Problem.Uppers[d])
            {
                sol.Content[d] = Problem.Uppers[d];
                velocities[index][d] = 0;
            }
        }
    }
}
