/*
 * Water wave optimization: each member carries a wavelength that sets how far or how often
 * Propagate moves it, and a height that counts failed propagations down to a Reflect step. Evolve
 * keeps strict improvements, runs Break around each new best and rescales wavelengths by fitness
 * ratios, while Calculate shrinks wavelengths by rank. VarWWOAlg and SimWWOAlg shrink the
 * population linearly over the budget, COMB_WWOAlg treats the wavelength as a move probability,
 * and the Num_ classes supply bounded real-valued moves.
 */
using System;
using System.Linq;

namespace DraneTor.EvoAlg.WWO
{
    /// <summary>
    /// Subclasses supply MoveP and Reflect; lower Fit wins in every comparison here.
    /// </summary>
    public abstract class WWOAlg<P, S, R, e> : EAlg<P, S, R, e>
        where P : IProblem<S, R>
        where S : VecSolution<R, e>, new()
        where R : IVector<e>, ICloneable<R>
    {
        
        protected double[] wavelengths;
        /// <summary>
        /// Countdown of failed propagations per member, reset to HeightMax on success or after a
        /// Reflect.
        /// </summary>
        protected double[] waveheights;
        public double Alpha { get; set; }
        public int HeightMax { get; set; }
        public int KLocal { get; set; }
        public double[] WaveLengths { get { return wavelengths; } }
        public double[] WaveHeights { get { return waveheights; } }
        public GaussRandom gRand { get; set; }

        public WWOAlg()
        {
            Name = "WWO";
            // Without a seed the Gaussian generator is seeded from the clock, so its draws differ
            // between runs.
            gRand = new GaussRandom((int)DateTime.Now.Ticks);
        }
        public WWOAlg(P problem, int seed = 0) : base(problem, seed)
        {
            Name = "WWO";
            if (seed == 0)
                gRand = new GaussRandom((int)DateTime.Now.Ticks);
            else
                gRand = new GaussRandom(seed);
        }
        /// <summary>
        /// Moves dimension d of sol in place and returns a fitness change; COMB_WWOAlg adds that
        /// value when it skips evaluation, and the Num_ moves return 0.
        /// </summary>
        public abstract double MoveP(S sol, int index, int d);
        public abstract S Reflect(S sol, int index);

        public override void SetParameters()
        {
            Size = 10;
            Alpha = 1.0026;
            HeightMax = 12;
            KLocal = 12;
        }
        public override void InitPop()
        {
            base.InitPop();
            wavelengths = new double[size];
            waveheights = new double[size];
            for (int i = 0; i < size; i++)
            {
                wavelengths[i] = 0.5;
                waveheights[i] = HeightMax;
            }
        }
        public override void Calculate()
        {
            // epsilon keeps the divisor positive when all members share one fitness.
            double delta_fit = worst.Fit - best.Fit + epsilon;
            // Each wavelength is multiplied by Alpha to the power -(worst - f + eps)/(worst - best
            // + eps): about 1/Alpha for the best member and about 1 for the worst. Example: best
            // 1, worst 11, f 6 gives exponent near -0.5, a factor of about 0.9987 with Alpha
            // 1.0026.
            for (int i = 0; i < pop.Length; i++)
                wavelengths[i] *= Math.Pow(Alpha, (-(worst.Fit - pop[i].Fit + epsilon)) / delta_fit);
        }

        public virtual double MoveB(S sol, int index, int d)
        {
            return MoveP(sol, index, d);
        }
        public virtual S Propagate(S sol, int index)
        {
            // Works on a copy, so pop[index] is untouched unless Evolve accepts the result.
            S ssol = new S() { Content = sol.Content.Clone() };
            for (int i = 0; i < Problem.Dimension; i++)
                MoveP(ssol, index, i);
            Evaluate(ssol);
            return ssol;
        }    
        public virtual S Break(S sol, int index, int times)
        {
            // At most Dimension/2 dimensions are broken; with integer division a one-dimensional
            // problem gets none.
            if (times >= Problem.Dimension / 2)
                times = Problem.Dimension / 2;
            int[] indices = RandomSelectKIndicies(Problem.Dimension, times);
            // Unlike Propagate, this changes sol itself and returns the same object.
            foreach(int i in indices)
                MoveB(sol, index, i);
            return sol;
        }  
        public override void Evolve()
        {
            for(int i = 0; i < pop.Length; i++)
            {
                S s = Propagate(pop[i], i);
                // Only a strict improvement replaces the member; a tie counts as a failure.
                if (s.Fit < pop[i].Fit)
                {
                    pop[i] = s;
                    waveheights[i] = HeightMax;
                    if (s.Fit < best.Fit)
                    {
                        // Dividing by the old best here and multiplying by the new best after
                        // Break scales the wavelength by (new + eps)/(old + eps); a best falling
                        // from 10 to 5 roughly halves it.
                        wavelengths[i] /= (best.Fit + epsilon);
                        // Break size grows with the improvement ratio: KLocal 12, old best 10, new
                        // 5 gives 24, then capped at Dimension/2 inside Break. For a fitness at or
                        // below zero the ratio is not used and Dimension/2 is passed.
                        pop[i] = s = Break(s, i, s.Fit > 0d ? (int)(KLocal * (best.Fit + epsilon) / (s.Fit + epsilon)) : Problem.Dimension / 2);
                        best = s;
                        iBest = i;
                        wavelengths[i] *= (best.Fit + epsilon);
                    }
                }
                else
                {
                    // The member equal to best is skipped, and the && keeps its height from being
                    // decremented.
                    if (pop[i] != best && --waveheights[i] == 0)
                    {
                        // Same rescaling as for a new best, here by the ratio of the reflected
                        // member's fitness to its old one.
                        wavelengths[i] /= (pop[i].Fit + epsilon);
                        pop[i] = Reflect(pop[i], i);
                        wavelengths[i] *= (pop[i].Fit + epsilon);
                        waveheights[i] = HeightMax;
                        if (pop[i].Fit < best.Fit)
                        {
                            best = pop[i];
                            iBest = i;
                        }
                    }
                }
            }
            // worst is refreshed once per sweep, after all replacements, for the next Calculate.
            UpdateWorst();
            iter++;
        }
    }

    /// <summary>
    /// Adds linear population reduction after each WWOAlg sweep, starting from 50 members.
    /// </summary>
    public abstract class VarWWOAlg<P, S, R, e> : WWOAlg<P, S, R, e>
        where P : IProblem<S, R>
        where S : VecSolution<R, e>, new()
        where R : IVector<e>, ICloneable<R>
    {
        public VarWWOAlg()
        {
            Name = "VarWWO";
        }
        public VarWWOAlg(P problem, int seed = 0) : base(problem, seed)
        {
            Name = "VarWWO";
        }

        public override void SetParameters()
        {
            size = 50;
            SizeMin = 3;
            Alpha = 1.0026;
            HeightMax = 12;
            KLocal = 12;
        }
        public override void InitPop()
        {
            base.InitPop();
        }
        /// <summary>
        /// Removes the worst member by moving the last member, with its wavelength and height, into
        /// its slot and then truncating pop. wavelengths and waveheights keep their length, so their
        /// tails go unused. The variants without reflection have no heights.
        /// </summary>
        public override void ReduceSize()
        {
            if (pop.Length > SizeMin)
            {
                // A best in the last slot is about to move into iWorst's slot, so iBest follows
                // it.
                if (iBest == pop.Length - 1) iBest = iWorst;
                if (iWorst != pop.Length - 1)
                {
                    pop[iWorst] = pop[pop.Length - 1];
                    wavelengths[iWorst] = wavelengths[pop.Length - 1];
                    if (waveheights != null) waveheights[iWorst] = waveheights[pop.Length - 1];
                }
                pop = pop.Take(pop.Length - 1).ToArray();
                UpdateWorst();
            }
        }
        public override void Evolve()
        {
            base.Evolve();
            // Target size falls linearly from size to SizeMin over the evaluation budget nfes, or
            // over iters when nfes is 0. Example: size 50, SizeMin 3, half of nfes used gives
            // Math.Round(26.5), which rounds to even, 26.
            int tmpSize = (int)Math.Round(size -
                    ((nfes > 0) ?
                    (double)(size - SizeMin) * nfe / nfes :
                    (double)(size - SizeMin) * iter / iters));
            if (tmpSize < SizeMin) tmpSize = SizeMin;
            // At most one member is removed per sweep, so pop can lag behind a target that drops
            // faster.
            if (pop.Length > tmpSize)
                ReduceSize();
        }
    }

    /// <summary>
    /// Combinatorial variant: the wavelength is a per-dimension move probability, and returned move
    /// deltas can stand in for evaluations.
    /// </summary>
    public abstract class COMB_WWOAlg<P, S, R, e> : VarWWOAlg<P, S, R, e>
        where P : IProblem<S, R>
        where S : VecSolution<R, e>, new()
        where R : IVector<e>, ICloneable<R>
    {
        /// <summary>
        /// When true, values returned by MoveP and MoveB are added to Fit instead of evaluating; it
        /// defaults to false, so every changed solution is evaluated.
        /// </summary>
        public bool CanFitIncrement { get; set; }
        public int UpperIncSteps { get; set; }

        public COMB_WWOAlg()
        {
            Name = "COMB_WWO";
        }
        public COMB_WWOAlg(P problem, int seed = 0) : base(problem, seed)
        {
            Name = "COMB_WWO";
        }
        public override void SetParameters()
        {
            base.SetParameters();
            UpperIncSteps = 2;
        }
        public virtual bool NoNewEva(S sol, int index)
        {
            // Skips evaluation only when the expected number of moved dimensions, wavelength times
            // Dimension, is below UpperIncSteps; e.g. wavelength 0.015 in 100 dimensions expects
            // 1.5 moves, under the default 2.
            return CanFitIncrement && wavelengths[index] * Problem.Dimension < UpperIncSteps;
        }
        public override S Propagate(S sol, int index)
        {
            // The copy starts with sol's fitness, so an unmoved copy equals sol and Evolve counts
            // it as a failure.
            S ssol = new S() { Content = sol.Content.Clone(), Fit = sol.Fit };
            bool moved = false;
            double delta = 0d;
            for (int i = 0; i < Problem.Dimension; i++)
            {
                if (Rand.NextDouble() < wavelengths[index])
                {
                    delta += MoveP(ssol, index, i);
                    moved = true;
                }
            }
            if (moved)
            {
                // The deltas summed over all moved dimensions are added to the copied fitness.
                if (NoNewEva(sol, index))
                    ssol.Fit += delta;
                else
                    Evaluate(ssol);
            }
            return ssol;
        }
        public override S Break(S sol, int index, int times)
        {
            if (times >= Problem.Dimension / 2)
                times = Problem.Dimension / 2;
            // sol itself is returned when no single move improves it.
            S result = sol;
            int[] indices = RandomSelectKIndicies(Problem.Dimension, times);
            // Sorted order plus the strict comparison below lets the lowest index win among equal
            // results.
            Array.Sort(indices);
            foreach (int i in indices)
            {
                // Each candidate changes one dimension of a fresh copy of the original sol, so
                // moves are tried separately, not chained.
                S ssol = new S() { Content = sol.Content.Clone(), Fit = sol.Fit };
                double delta = MoveB(ssol, index, i);
                if (CanFitIncrement)
                    ssol.Fit += delta;
                else
                    Evaluate(ssol);
                if (ssol.Fit < result.Fit)
                    result = ssol;
            }
            return result;
        }
    }

    /// <summary>
    /// This is the simple WWO algorithm, for literature comparison only
    /// </summary>
    public abstract class SimWWOAlg<P, S, R, e> : VarWWOAlg<P, S, R, e>
        where P : IProblem<S, R>
        where S : VecSolution<R, e>, new()
        where R : IVector<e>, ICloneable<R>
    {
        public SimWWOAlg()
        {
            Name = "SimWWO";
        }
        public SimWWOAlg(P problem, int seed = 0) : base(problem, seed)
        {
            Name = "SimWWO";
        }
        public override void SetParameters()
        {
            size = 50;
            // HeightMax is left unset; this Evolve never reads heights.
            SizeMin = 6;
            Alpha = 1.0026;
            KLocal = 12;
        }
        /// <summary>
        /// This variant has no reflection, and its Evolve never calls Reflect.
        /// </summary>
        public override S Reflect(S sol, int index)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Replaces the inherited Evolve entirely: same success branch as WWOAlg, nothing on
        /// failure, and the population reduction inlined so it runs once per sweep.
        /// </summary>
        public override void Evolve()
        {
            for (int i = 0; i < pop.Length; i++)
            {
                S s = Propagate(pop[i], i);
                if (s.Fit < pop[i].Fit)
                {
                    pop[i] = s;
                    if (s.Fit < best.Fit)
                    {
                        wavelengths[i] /= (best.Fit + epsilon);
                        pop[i] = s = Break(s, i, s.Fit > 0d ? (int)(KLocal * (best.Fit + epsilon) / (s.Fit + epsilon)) : Problem.Dimension / 2);
                        best = pop[i];
                        iBest = i;
                        wavelengths[i] *= (best.Fit + epsilon);
                    }
                }
            }
            UpdateWorst();
            iter++;
            int tmpSize = (int)Math.Round(size -
                (nfes > 0 ?
                (double)(size - SizeMin) * nfe / nfes :
                (double)(size - SizeMin) * iter / iters));
            if (tmpSize < SizeMin) tmpSize = SizeMin;
            if (pop.Length > tmpSize)
                ReduceSize();
        }
    }


    /// <summary>
    /// Real-valued WWO on bounded boxes; its static move delegates are reused by the other Num_
    /// classes.
    /// </summary>
    public class Num_WWOAlg<S> : WWOAlg<NumOptProblem<S>, S, Vector, double> where S : VecSolution<Vector, double>, new()
    {
        /// <summary>
        /// Uniform step in [-1, 1) times wavelength times the dimension's range, so the initial
        /// wavelength 0.5 allows half the range either way. A result outside the bounds becomes a
        /// uniform point in the range. Returns 0, so no fitness change is reported.
        /// </summary>
        public static Func<WWOAlg<NumOptProblem<S>, S, Vector, double>, S, int, int, double> MovePFunc = (alg, sol, index, d) =>
        {
            sol.Content[d] += (alg.Rand.NextDouble() * 2 - 1) * alg.WaveLengths[index] * alg.Problem.Ranges[d];
            if (sol.Content[d] < alg.Problem.Lowers[d] || sol.Content[d] > alg.Problem.Uppers[d])
                sol.Content[d] = alg.Problem.Lowers[d] + alg.Rand.NextDouble() * alg.Problem.Ranges[d];
            return 0;
        };
        /// <summary>
        /// Gaussian step scaled by srange, then one evaluation; a worse result restores both the
        /// coordinate and Fit, so this never worsens sol but always costs an evaluation.
        /// </summary>
        public static Func<WWOAlg<NumOptProblem<S>, S, Vector, double>, S, int, int, double, double> MoveBFunc = (alg, sol, index, d, srange) =>
        {
            double temp = sol.Content[d];
            double tmpVal = sol.Fit;
            sol.Content[d] += alg.gRand.NextDouble() * srange;
            if (sol.Content[d] < alg.Problem.Lowers[d] || sol.Content[d] > alg.Problem.Uppers[d])
                sol.Content[d] = alg.Problem.Lowers[d] + alg.Rand.NextDouble() * alg.Problem.Ranges[d];
            if (alg.Evaluate(sol) > tmpVal)
            {
                sol.Content[d] = temp;
                sol.Fit = tmpVal;
            }
            return 0;
        };
        /// <summary>
        /// Places each coordinate around the midpoint of sol and exSol with Gaussian spread of half
        /// their gap: sol 2, best 6 gives 4 + 2g. Out-of-bounds values are resampled uniformly, and
        /// the new solution is evaluated once.
        /// </summary>
        public static Func<WWOAlg<NumOptProblem<S>, S, Vector, double>, S, int, S, S> ReflectFunc = (alg, sol, index, exSol) =>
        {
            double[] cont = new double[alg.Problem.Dimension];
            for (int i = 0; i < alg.Problem.Dimension; i++)
            {
                cont[i] = (sol.Content[i] + exSol.Content[i]) / 2 + alg.gRand.NextDouble() * (exSol.Content[i] - sol.Content[i]) / 2;
                if (cont[i] < alg.Problem.Lowers[i] || cont[i] > alg.Problem.Uppers[i])
                    cont[i] = alg.Problem.Lowers[i] + alg.Rand.NextDouble() * alg.Problem.Ranges[i];
            }
            S newSol = new S() { Content = cont };
            alg.Evaluate(newSol);
            return newSol;
        };
        public Num_WWOAlg() : base() { }
        public Num_WWOAlg(NumOptProblem<S> problem, int seed = 0) : base(problem, seed)
        {
            // Only this constructor seeds the factory with seed; SetFactory uses 0.
            this.Factory = new VectorSolutionFactory<NumOptProblem<S>, S>(problem, seed);
        }
        public double BetaMax { get; set; }
        public double BetaMin { get; set; }
        protected Vector sranges;
        protected double beta;
        public override void SetFactory()
        {
            if (Problem == null)
                throw new ArgumentNullException("Please assign the problem instance before set the factory");
            Factory = new VectorSolutionFactory<NumOptProblem<S>, S>(Problem, 0);
        }
        public override void SetParameters()
        {
            base.SetParameters();
            BetaMax = 0.25;
            BetaMin = 0.001;
        }
        public override void InitPop()
        {
            base.InitPop();
            beta = BetaMax;
            // sranges scales every range by beta and sets the Gaussian step size of MoveB.
            sranges = beta * Problem.Ranges;
        }
        public override void Calculate()
        {
            base.Calculate();
            // beta falls linearly from BetaMax to BetaMin over nfes, or over iters when nfes is 0;
            // at half the budget it is 0.25 - 0.249 * 0.5 = 0.1255. With neither budget set, beta
            // keeps its last value.
            if (nfes > 0)
                beta = BetaMax - (BetaMax - BetaMin) * (double)nfe / nfes;
            else if (iters > 0)
                beta = BetaMax - (BetaMax - BetaMin) * (double)iter / iters;
            sranges = beta * Problem.Ranges;
        }
        public override double MoveP(S sol, int index, int d)
        {
            return Num_WWOAlg<S>.MovePFunc(this, sol, index, d);  
        }
        public override double MoveB(S sol, int index, int d)
        {
            return Num_WWOAlg<S>.MoveBFunc(this, sol, index, d, sranges[d]);
        }
        public override S Reflect(S sol, int index)
        {
            // Reflection is centered between the member and the current best.
            return Num_WWOAlg<S>.ReflectFunc(this, sol, index, best);
        }
    }


    /// <summary>
    /// The bounded real-valued moves of Num_WWOAlg on top of the shrinking population.
    /// </summary>
    public class Num_VarWWOAlg<S> : VarWWOAlg<NumOptProblem<S>, S, Vector, double> where S : VecSolution<Vector, double>, new()
    {
        public double BetaMax { get; set; }
        public double BetaMin { get; set; }
        protected Vector sranges;
        protected double beta;
        public Num_VarWWOAlg() : base()
        {
            gRand = new GaussRandom((int)DateTime.Now.Ticks);
        }
        public Num_VarWWOAlg(NumOptProblem<S> problem, int seed = 0) : base(problem, seed)
        {
            // Replaces the generator from the base constructor with one seeded by seed itself,
            // even when seed is 0.
            gRand = new GaussRandom(seed);
        }
        public override void SetFactory()
        {
            if (Problem == null)
                throw new ArgumentNullException("Please assign the problem instance before set the factory");
            Factory = new VectorSolutionFactory<NumOptProblem<S>, S>(Problem, 0);
        }
        public override void SetParameters()
        {
            base.SetParameters();
            BetaMax = 0.25;
            BetaMin = 0.001;
        }
        public override void InitPop()
        {
            base.InitPop();
            beta = BetaMax;
            sranges = beta * Problem.Ranges;
        }
        public override void Calculate()
        {
            base.Calculate();
            if (nfes > 0) 
                beta = BetaMax - (BetaMax - BetaMin) * (double)nfe / nfes;
            else if (iters > 0)
                beta = BetaMax - (BetaMax - BetaMin) * (double)iter / iters;
            sranges = beta * Problem.Ranges;
        }
        public override double MoveP(S sol, int index, int d)
        {
            return Num_WWOAlg<S>.MovePFunc(this, sol, index, d);
        }
        public override double MoveB(S sol, int index, int d)
        {
            return Num_WWOAlg<S>.MoveBFunc(this, sol, index, d, sranges[d]);
        }
        public override S Reflect(S sol, int index)
        {
            return Num_WWOAlg<S>.ReflectFunc(this, sol, index, best);
        }
    }


    /// <summary>
    /// Real-valued moves for SimWWOAlg; Reflect is not overridden, so it still throws.
    /// </summary>
    public class Num_SimWWOAlg<S> : SimWWOAlg<NumOptProblem<S>, S, Vector, double> where S : VecSolution<Vector, double>, new()
    {
        protected Vector sranges;
        protected double beta;
        public double BetaMax { get; set; }
        public double BetaMin { get; set; }
        public Num_SimWWOAlg() : base()
        {
            gRand = new GaussRandom((int)DateTime.Now.Ticks);
        }
        public Num_SimWWOAlg(NumOptProblem<S> problem, int seed = 0) : base(problem, seed)
        {
            gRand = new GaussRandom(seed);
            // Unlike Num_VarWWOAlg, this constructor also builds the factory, seeded with seed.
            Factory = new VectorSolutionFactory<NumOptProblem<S>, S>(problem, seed);
        }
        public override void SetFactory()
        {
            if (Problem == null)
                throw new ArgumentNullException("Please assign the problem instance before set the factory");
            Factory = new VectorSolutionFactory<NumOptProblem<S>, S>(Problem, 0);
        }
        public override void SetParameters()
        {
            base.SetParameters();
            BetaMax = 0.25;
            BetaMin = 0.001;
        }
        public override void InitPop()
        {
            base.InitPop();
            beta = BetaMax;
            sranges = beta * Problem.Ranges;
        }
        public override void Calculate()
        {
            base.Calculate();
            if (nfes > 0)
                beta = BetaMax - (BetaMax - BetaMin) * (double)nfe / nfes;
            else if (iters > 0)
                beta = BetaMax - (BetaMax - BetaMin) * (double)iter / iters;
            sranges = beta * Problem.Ranges;
        }
        public override double MoveP(S sol, int index, int d)
        {
            return Num_WWOAlg<S>.MovePFunc(this, sol, index, d);
        }
        public override double MoveB(S sol, int index, int d)
        {
            return Num_WWOAlg<S>.MoveBFunc(this, sol, index, d, sranges[d]);
        }
    }


    /// <summary>
    /// Each member keeps a sign per dimension, so propagation moves the same way until it fails,
    /// then flips those signs.
    /// </summary>
    public class Num_DWWOAlg<S> : Num_SimWWOAlg<S> where S : VecSolution<Vector, double>, new()
    {
        /// <summary>
        /// One vector of +1 or -1 entries per member, aligned with pop by index.
        /// </summary>
        protected IntVector[] directions;
        public Num_DWWOAlg() : base()
        {
            Name = "DWWO";
        }
        public Num_DWWOAlg(NumOptProblem<S> problem, int seed = 0) : base(problem, seed)
        {
            Name = "DWWO";
        }
        public override void SetFactory()
        {
            if (Problem == null)
                throw new ArgumentNullException("Please assign the problem instance before set the factory");
            Factory = new VectorSolutionFactory<NumOptProblem<S>, S>(Problem, 0);
        }
        public override void InitPop()
        {
            base.InitPop();
            directions = new IntVector[pop.Length];
            for (int i = 0; i < pop.Length; i++)
            {
                directions[i] = new IntVector(Problem.Dimension);
                // Each sign comes from the parity of Rand.Next().
                for (int d = 0; d < Problem.Dimension; d++)
                    directions[i][d] = Rand.Next() % 2 == 0 ? 1 : -1;
            }
        }
        public override double MoveP(S sol, int index, int d)
        {
            // Step in the stored direction, up to wavelength times range; out-of-bounds values are
            // resampled uniformly as in MovePFunc.
            sol.Content[d] += directions[index][d] * Rand.NextDouble() * WaveLengths[index] * Problem.Ranges[d];
            if (sol.Content[d] < Problem.Lowers[d] || sol.Content[d] > Problem.Uppers[d])
                sol.Content[d] = Problem.Lowers[d] + Rand.NextDouble() * Problem.Ranges[d];
            return 0;
        }
        public override S Propagate(S sol, int index)
        {
            // Only a random subset of dimensions moves, unlike WWOAlg.Propagate, which moves all
            // of them.
            int count = Rand.Next(1, Problem.Dimension);
            int[] indices = RandomSelectKIndicies(Problem.Dimension, count);
            S ssol = new S() { Content = sol.Content.Clone() };
            foreach (int i in indices)
                MoveP(ssol, index, i);
            // A worse result flips the direction of every moved dimension, so the next try goes
            // the other way; the worse copy is still returned, and Evolve rejects it.
            if (Evaluate(ssol) > sol.Fit)
            {
                foreach (int i in indices)
                    directions[index][i] = -directions[index][i];
            }
            return ssol;
        }
        /// <summary>
        /// Unlike VarWWOAlg.ReduceSize, wavelengths and directions are truncated together with pop,
        /// so all three keep the same length.
        /// </summary>
        public override void ReduceSize()
        {
            if (pop.Length > SizeMin)
            {
                if (iBest == pop.Length - 1) iBest = iWorst;
                if (iWorst != pop.Length - 1)
                {
                    pop[iWorst] = pop[pop.Length - 1];
                    wavelengths[iWorst] = wavelengths[pop.Length - 1];
                    directions[iWorst] = directions[pop.Length - 1];
                }
                pop = pop.Take(pop.Length - 1).ToArray();
                wavelengths = wavelengths.Take(pop.Length).ToArray();
                directions = directions.Take(pop.Length).ToArray();
                UpdateWorst();
            }
        }
    }
}
