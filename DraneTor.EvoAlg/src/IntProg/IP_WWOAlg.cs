using System;
using DraneTor.EvoAlg.IntDivision;
using DraneTor.EvoAlg.WWO;
namespace DraneTor.EvoAlg.IntProg
{
    /// <summary>
    /// The solver for Integer programming problem by using WWO(Water Wave Optimization) Algorithm
    /// </summary>
    public class IP_WWOAlg<P,S> : WWOAlg<P, S, IntVector,int>
        where P : IntProgProblem<S>
        where S: VecSolution<IntVector,int>,new()
    {
        protected Vector sranges;
        protected double beta;
        /// <summary>
        /// This behaviour will call the virtual SetFactory method,
        /// so when contructing the algorithm explictly，it's essential to use the no-argument constructor first,
        /// ans then call the AssignProblem method,or using anothor constructor with argument of problem reference
        /// </summary>
        public IP_WWOAlg() : base() { }

        /// <summary>
        /// Constructor with argument of problem reference.The constructor will assign it to the Problem property of the class,
        /// and call the SetFactory method 
        /// Use this method will also call SetFactory.
        /// </summary>
        public IP_WWOAlg(P problem, int seed = 0) : base(problem,seed) { Factory = new IntVectorSolutionFactory<P, S>(problem, seed); }
        /// <summary>
        /// Be careful to call after assignment of the problem by AssignProblem method or using the proper constructor
        /// </summary>

        public override void SetFactory()
        {
            if (Problem == null) throw new ArgumentNullException("Please assign the problem instance before set the factory");
            Factory = new IntVectorSolutionFactory<P,S>(Problem);
        }
        public double BetaMax { get; set; }
        public double BetaMin { get; set; }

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
            sranges = beta * (Vector)Problem.Ranges;
        }

        public override void Calculate()
        {
            base.Calculate();
            // beta falls linearly from BetaMax to BetaMin over the evaluation budget, or over the
            // iterations when there is no evaluation budget. For example, halfway through gives
            // about 0.1255.
            if (nfes > 0) beta = BetaMax - (BetaMax - BetaMin) * nfe / nfes;
            else if (iters > 0) beta = BetaMax - (BetaMax - BetaMin) * iter / iters;
            sranges = beta * (Vector)Problem.Ranges;
        }
        
        public override double MoveP(S sol, int index, int d)
        {
            return MovePFunc(this, sol, index, d);
        }
        public override double MoveB(S sol, int index, int d)
        {
            return MoveBFunc(this, sol, index, d, sranges[d]);
        }

        public override S Reflect(S sol, int index)
        {
            return ReflectFunc(this, sol, index, best);
        }

        public static Func<WWOAlg<P,S,IntVector,int>,S,int,int,double> MovePFunc = (alg,sol,index,d) => {
            // This shifts by up to ±wavelength×range. An out-of-range value is redrawn uniformly
            // in [lower, upper).
            sol.Content[d] += (int)Math.Round((alg.Rand.NextDouble() * 2 - 1) * alg.WaveLengths[index] * alg.Problem.Ranges[d]);
            if (sol.Content[d] < alg.Problem.Lowers[d] || sol.Content[d] >= alg.Problem.Uppers[d]) sol.Content[d] = alg.Rand.Next(alg.Problem.Lowers[d], alg.Problem.Uppers[d]);
            return 0;
        };

        public static Func<WWOAlg<P,S,IntVector,int>,S,int,int,double,double> MoveBFunc = (alg,sol,index,d,srange) => {
            int oldv = sol.Content[d];
            double oldfit = sol.Fit;
            // This uses gRand with a scale of srange, which is beta times the range. The change is
            // undone when the evaluated fitness gets worse.
            sol.Content[d] += (int)Math.Round(alg.gRand.NextDouble() * srange);
            if (sol.Content[d] < alg.Problem.Lowers[d] || sol.Content[d] >= alg.Problem.Uppers[d])
                sol.Content[d] = alg.Rand.Next(alg.Problem.Lowers[d], alg.Problem.Uppers[d]);
            if (alg.Evaluate(sol) > oldfit)
            {
                sol.Content[d] = oldv;
                sol.Fit = oldfit;
            }
            // Always returns 0, because the solution has already been evaluated here.
            return 0;
        };
        public static Func<WWOAlg<P,S,IntVector,int>,S,int,S,S> ReflectFunc = (alg,sol,index,exSol) => {
            int[] vec = new int[alg.Problem.Dimension];
            for (int j = 0; j < alg.Problem.Dimension; j++)
            {
                // (a + b)/2 is integer division before the random term is added. The new value
                // falls around the midpoint toward exSol.
                vec[j] = (int)Math.Round( (sol.Content[j] + exSol.Content[j]) / 2 + alg.gRand.NextDouble() * (exSol.Content[j] - sol.Content[j]) / 2);
                if (vec[j] < alg.Problem.Lowers[j] || vec[j] >= alg.Problem.Uppers[j]) vec[j] = alg.Rand.Next(alg.Problem.Lowers[j], alg.Problem.Uppers[j]);
            }
            var ns = new S() { Content = vec};
            alg.Evaluate(ns);
            return ns;
        };
    }

}
