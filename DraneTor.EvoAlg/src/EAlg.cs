/*
 * Base for population-based evolutionary algorithms, where lower Fit counts as better. It holds
 * the population, the best and worst members, iteration and evaluation counters, and an optional
 * neighbour link matrix. Problem and Factory must be set first; each Solve variant then calls
 * InitPop and repeats the abstract Calculate and Evolve. The loop stops on an iteration budget
 * (iter) or an evaluation budget (nfe), and the watching variants sample best.Fit along the way.
 * Helpers cover distinct random index draws, roulette selection by weight and neighbour selection
 * over the link matrix. Reset clears a run's state so the same object can solve again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace DraneTor.EvoAlg
{
    // e : element type
    // S : individual class
    // R : solution vector class
    // P : problem class
    public abstract class EAlg<P, S, R, e> : IAlg<P, S, R> where P : IProblem<S, R>
																	where S : class, ISolution<R>, new()
																	where R : IVector<e>
    {

        public const double epsilon = 1e-11;
        /// <summary>
        /// Population size used by InitPop; SolveF also uses it to turn an evaluation budget into
        /// an iteration count.
        /// </summary>
        protected int size = 30;
		protected S[] pop;
        /// <summary>
        /// Best fitness of the initial population, recorded by InitPop.
        /// </summary>
        protected double obest;
		protected S best;
		protected S worst;
        protected int iBest;
        protected int iWorst;
        /// <summary>
        /// Symmetric adjacency: [i, j] true means i and j are neighbours. Reset sets it to null.
        /// </summary>
        protected bool[,] linkMatrix;
        /// <summary>
        /// Filled by ComputeBestNeighbors; -1 marks a member with no neighbours.
        /// </summary>
        protected int[] bestNeighborIndices;
        /// <summary>
        /// Filled by ComputeSumNeighborProbs; RouletteSelectNeighbor needs it computed beforehand
        /// with the same weight function.
        /// </summary>
        protected double[] sumNeighborProbs;
        protected int iter;
        protected int iters;
        /// <summary>
        /// nfe counts evaluations made through Evaluate; nfes is the evaluation budget for the
        /// SolveF variants.
        /// </summary>
        protected int nfe;
        protected int nfes;

        #region Properities
        public string Name
        {
            get;
            set;
        }

        public P Problem
        {
            get;
            set;
        }

        public SolutionFactory<P, S, R> Factory
        {
            get;
            set;
        }

        public S[] Pop
        {
            get { return pop; }
        }

        IEnumerable<S> IAlg<P, S, R>.Pop
        {
            get { return pop; }
        }

        public int Size
        {
            get { return size; }
            set { size = value; }
        }

        public int SizeMin
        {
            get;
            set;
        }

        public S Best
        {
            get { return best; }
        }

        public S Worst
        {
            get { return worst; }
            set { worst = value; }
        }

        public int IndBest
        {
            get { return iBest; }
        }

        public int IndWorst
        {
            get { return iWorst; }
            set { iWorst = value; }
        }

        public Random Rand
        {
            get;
            set;
        }

        public bool[,] LinkMatrix
        {
            get { return linkMatrix; }
        }

        public Func<bool[,], bool[,]> FunSetToplogy
        {
            get;
            set;
        }

        public int Iter
        {
            get { return iter; }
        }

        public int Iters
        {
            get { return iters; }
            set { iters = value; }
        }

        public int Nfe
        {
            get { return nfe; }
        }

        public int Nfes
        {
            get { return nfes; }
            set { nfes = value; }
        }
        #endregion

        public EAlg()
        {
            // Seeds from the low 32 bits of the clock ticks.
            Rand = new Random((int)DateTime.Now.Ticks);
        }

        public EAlg(int seed = 0)
        {
            // Unlike the problem-taking constructor, a seed of 0 here gives a fixed Random(0), not
            // a clock-seeded one.
            Rand = new Random(seed);
        }

        public EAlg(P problem, int seed = 0)
        {
            Problem = problem;
            if (seed == 0) Rand = new Random((int)DateTime.Now.Ticks);
            else Rand = new Random(seed);
        }

        public override string ToString()
        {
            return Name;
        }

		#region Abstract members
        public abstract void SetParameters();
        public abstract void SetFactory();
        public abstract void Calculate();
		public abstract void Evolve();
        #endregion

        #region Virtual members

        /// <summary>
        /// Each call stores the fitness on sol and adds one to nfe, so evaluations made here count
        /// against the nfes budget.
        /// </summary>
        public virtual double Evaluate(S sol)
        {
            sol.Fit = Problem.Evaluate(sol);
            ++nfe;
            return sol.Fit;
        }

        /// <summary>
        /// Needs size ≥ 1. Starts with pop[0] as both best and worst, at index 0. A member that
        /// improves best cannot also exceed worst, since best ≤ worst.
        /// </summary>
        public virtual void InitPop()
        {
            // Factory must already be set; size members are created and each one is evaluated
            // once.
            pop = Factory.CreatePop(size);
            Evaluate(pop[0]);
            worst = best = pop[0];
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
        }

        public virtual void UpdateBest()
        {
            // Starts from the current best, so best changes only when a member has strictly lower
            // Fit; ties keep the earlier holder.
            if (best == null)
            {
                best = pop[0];
                iBest = 0;
            }
            for (int i = 0; i < pop.Length; i++)
                if (pop[i].Fit < best.Fit)
                {
                    best = pop[i];
                    iBest = i;
                }
        }
        public virtual void UpdateWorst()
        {
            // Unlike UpdateBest, worst is rebuilt from pop[0] each time instead of compared with
            // the old one.
            worst = pop[0];
            iWorst = 0;
            for (int i = 0; i < pop.Length; i++)
                if (pop[i].Fit > worst.Fit)
                {
                    worst = pop[i];
                    iWorst = i;
                }
        }

        public virtual void UpdateBestWorst()
        {
            // best carries over from earlier calls while worst restarts at pop[0]; a member that
            // lowers best is not also tested against worst.
            if (best == null)
            {
                best = pop[0];
                iBest = 0;
            }
            worst = pop[0];
            iWorst = 0;
            for (int i = 0; i < pop.Length; i++)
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

        /// <summary>
        /// Removes the worst member by moving the last member into its slot and truncating. This
        /// changes the index of that moved member, and iBest follows it. At most one member is
        /// removed per call, never below SizeMin.
        /// </summary>
        public virtual void ReduceSize()
        {
            if (pop.Length > SizeMin)
            {
                // Example: 5 members, iWorst = 1, iBest = 4. iBest becomes 1, pop[1] takes the old
                // last member, and the array shrinks to 4 before worst is found again.
                if (iBest == pop.Length - 1) iBest = iWorst;
                if (iWorst != pop.Length - 1) pop[iWorst] = pop[pop.Length - 1];
                pop = pop.Take(pop.Length - 1).ToArray();
                UpdateWorst();
            }
        }
		#endregion

		#region Solution retrival

        public int RandomSelectIndex(int n, int exi)
        {
            // Draws uniformly from [0, n) and redraws until the result differs from exi.
            int i = Rand.Next(n);
            while (i == exi)
                i = Rand.Next(n);
            return i;
        }

        /// <summary>
        /// Returns two distinct indices in [0, n), drawing j again until it differs from i.
        /// </summary>
        public Tuple<int, int> RandomSelectTwoIndicies(int n)
        {
            int i = Rand.Next(n);
            int j = Rand.Next(n);
            while (j == i)
                j = Rand.Next(n);
            return new Tuple<int, int>(i, j);
        }

        public Tuple<int, int> RandomSelectTwoIndicies(int n, int exi)
        {
            int i = Rand.Next(n);
            while (i == exi)
                i = Rand.Next(n);
            int j = Rand.Next(n);
            while (j == exi || j == i)
                j = Rand.Next(n);
            return new Tuple<int, int>(i, j);
        }

        public Tuple<int, int> RandomSelectTwoIndicies(int n, int exi1, int exi2)
        {
            int i = Rand.Next(n);
            while (i == exi1 || i == exi2)
                i = Rand.Next(n);
            int j = Rand.Next(n);
            while (j == exi1 || j == exi2 || j == i)
                j = Rand.Next(n);
            return new Tuple<int, int>(i, j);
        }

        public Tuple<int, int, int> RandomSelectThreeIndices(int n, int exi)
        {
            int i = Rand.Next(n);
            while (i == exi)
                i = Rand.Next(n);
            int j = Rand.Next(n);
            while (j == exi || j == i)
                j = Rand.Next(n);
            int k = Rand.Next(n);
            while (k == exi || k == i || k == j)
                k = Rand.Next(n);
            return new Tuple<int, int, int>(i, j, k);
        }

        public Tuple<int, int, int, int> RandomSelectFourIndicies(int n, int exi)
        {
            int i = Rand.Next(n);
            while (i == exi)
                i = Rand.Next(n);
            int j = Rand.Next(n);
            while (j == exi || j == i)
                j = Rand.Next(n);
            int k = Rand.Next(n);
            while (k == exi || k == i || k == j)
                k = Rand.Next(n);
            int h = Rand.Next(n);
            while (h == exi || h == i || h == j || h == k)
                h = Rand.Next(n);
            return new Tuple<int, int, int, int>(i, j, k, h);
        }

        /// <summary>
        /// Draws without replacement by taking random entries out of a shrinking list of
        /// candidates. K equal to n is allowed and returns a random order of all indices.
        /// </summary>
        public int[] RandomSelectKIndicies(int n, int K)
        {
            if (K > n) throw new ArgumentOutOfRangeException("K must be less than n");
            int[] inds = new int[K];
            List<int> list = new List<int>(n);
            for (int i = 0; i < n; i++) list.Add(i);
            int ind;
            for (int i = 0; i < K; i++)
            {
                ind = Rand.Next(list.Count);
                inds[i] = list[ind];
                list.RemoveAt(ind);
            }
            return inds;
        }

        public int[] RandomSelectKIndicies(int n, int K, int exi)
        {
            // exi is left out of the candidates, so here K must be strictly less than n.
            if (K >= n) throw new ArgumentOutOfRangeException("K must be less than n");
            int[] inds = new int[K];
            List<int> list = new List<int>(n);
            for (int i = 0; i < n; i++) if (i != exi) list.Add(i);
            int ind;
            for (int i = 0; i < K; i++)
            {
                ind = Rand.Next(list.Count);
                inds[i] = list[ind];
                list.RemoveAt(ind);
            }
            return inds;
        }

        // pbs is the unnormalized probability of every element
        public int RouletteSelect<T>(T[] collection, double[] pbs, double sum = 0)
        {
            // A sum of 0 means recompute the total from pbs.
            if (sum == 0) sum = pbs.Sum();
            // d lies in [0, sum) and the first index whose running total reaches d is chosen.
            // Example: pbs {1, 3}, d = 2.5: the total is 1 after index 0 and 4 after index 1, so 1
            // is returned.
            double d = Rand.NextDouble() * sum;
            double s = 0;
            int i = 0;
            for (; i < collection.Length; i++)
            {
                s += pbs[i];
                if (d <= s)
                {
                    break;
                }
            }
            return i;
        }

        public int RouletteSelect<T>(T[] collection, int exi, double[] pbs, double sum = 0)
        {
            if (sum == 0) sum = pbs.Sum();
            // Removes exi's weight from the total and skips it in the walk. Example: pbs {1, 2,
            // 3}, exi = 1, sum 4, d = 3: the total is 1 after index 0 and 4 after index 2, so 2 is
            // returned.
            sum -= pbs[exi];
            double d = Rand.NextDouble() * sum;
            double s = 0;
            int i = 0;
            while (i < collection.Length)
            {
                if (i == exi) { ++i; continue; }
                s += pbs[i];
                if (d <= s)
                {
                    break;
                }
                ++i;
            }
            return i;
        }

        public virtual Tuple<int, int> RouletteSelectTwo<T>(T[] collection, double[] pbs, double sum = 0)
        {
            if (sum == 0) sum = pbs.Sum();
            int ind1 = RouletteSelect<T>(collection, pbs, sum);
            // The second draw excludes the first, so the two indices differ; the full sum is
            // passed, and the excluding overload subtracts pbs[ind1] itself.
            int ind2 = RouletteSelect<T>(collection, ind1, pbs, sum);
            return new Tuple<int, int>(ind1, ind2);
        }

        public virtual int RandomlySelectNeighbor(int index)
        {
            List<int> list = new List<int>(pop.Length);
            for (int i = 0; i < pop.Length; i++)
                if (i != index && linkMatrix[index, i])
                    list.Add(i);
            // -1 signals a member with no linked neighbour.
            if (list.Count == 0) return -1;
            return list[Rand.Next(list.Count)];
        }

        public virtual int RouletteSelectNeighbor(Func<S, int, double> fun, int index)
        {
            int nbr = -1;
            // The running total here uses fun, while d is scaled by the stored sumNeighborProbs,
            // so both must come from the same weights.
            double d = Rand.NextDouble() * sumNeighborProbs[index], v = 0;
            for (int i = 0; i < pop.Length; i++)
                if (i != index && linkMatrix[index, i])
                {
                    v += fun(pop[i], i);
                    if (d < v)
                    {
                        nbr = i;
                        break;
                    }
                }
            // When no neighbour is reached, for example when all weights are zero, a neighbour is
            // picked uniformly instead.
            if (nbr < 0) return RandomlySelectNeighbor(index);
            else return nbr;
        }

        public void ComputeBestNeighbors()
        {
            bestNeighborIndices = new int[pop.Length];
            for (int i = 0; i < pop.Length; i++)
            {
                int minInd = -1;
                double minVal = double.PositiveInfinity;
                for (int j = 0; j < pop.Length; j++)
                {
                    // Strict < keeps the first of several equally fit neighbours.
                    if (i != j && linkMatrix[i, j] && pop[j].Fit < minVal)
                    {
                        minInd = j;
                        minVal = pop[minInd].Fit;
                    }    
                }
                bestNeighborIndices[i] = minInd;
            }
        }

        public void ComputeSumNeighborProbs(Func<S, int, double> fun)
        {
            sumNeighborProbs = new double[pop.Length];
            // Row sums of fun over each member's neighbours; self-links are skipped.
            for (int i = 0; i < pop.Length; i++)
                for (int j = 0; j < pop.Length; j++)
                    if (i != j && linkMatrix[i, j])
                        sumNeighborProbs[i] += fun(pop[j], j);
        }
		#endregion

		#region Simple solution interfaces

		public virtual S Solve(int iters)
        {
            this.iters = iters;
            InitPop();
            // iter is not changed in this method, so the loop ends only when the overridden
            // Calculate or Evolve raises it to iters.
            while (iter < iters)
            {
                Calculate();
                Evolve();
            }
            return best;
        }

        public virtual S Solve(int iters, out long time)
        {
            this.iters = iters;
            Stopwatch sw = new Stopwatch();
            sw.Start();
            InitPop();
            while (iter < iters)
            {
                Calculate();
                Evolve();
            }
            sw.Stop();
            time = sw.ElapsedMilliseconds;
            return best;
        }

        public virtual S SolveAndWatch(int iters, out long time, out List<double> data, int interval = 1)
        {
            this.iters = iters;
            data = new List<double>();
            Stopwatch sw = new Stopwatch();
            sw.Start();
            InitPop();
            // Samples are taken at iteration 0 and whenever iter is a multiple of interval, up to
            // iters, so interval must not be 0.
            data.Add(best.Fit);
            while (iter < iters)
            {
                Calculate();
                Evolve();
                // With iters = 100 and interval = 10 this gives 11 samples, at iterations 0, 10,
                // ..., 100.
                if(iter % interval == 0)
                    data.Add(best.Fit);
            }
            sw.Stop();
            time = sw.ElapsedMilliseconds;
            return best;
        }

        public virtual S SolveF(int nfes)
        {
            this.nfes = nfes;
            // When no iteration count was set, one is estimated from the evaluation budget. Names
            // containing "Harmony" get one iteration per evaluation. A fixed size gives nfes /
            // size, and a size shrinking toward SizeMin uses the mean of the two. Example: nfes
            // 30000, size 100, SizeMin 20 gives 500. Reset leaves iters as it is, so the estimate
            // made in the first run carries into later runs.
            if (iters == 0)
            {
                if (Name != null && Name.Contains("Harmony"))
                {
                    iters = nfes;
                }
                else if(SizeMin == 0 || SizeMin == size)
                {
                    iters = nfes / size;
                }
                else
                {
                    iters = nfes * 2 / (size + SizeMin);
                }
            }
            InitPop();
            // Runs whole generations until nfe reaches nfes, so the final count can pass nfes by
            // part of a generation.
            while (nfe < nfes)
            {
                Calculate();
                Evolve();
            }
            return best;
        }

        public virtual S SolveF(int nfes, out long time)
        {
            this.nfes = nfes;
            // the maximum number of iterations
            if (iters == 0)
            {
                if (Name != null && Name.Contains("Harmony"))
                {
                    iters = nfes;
                }
                else if (SizeMin == 0 || SizeMin == size)
                {
                    iters = nfes / size;
                }
                else
                {
                    iters = nfes * 2 / (size + SizeMin);
                }
            }
            Stopwatch sw = new Stopwatch();
            sw.Start();
            InitPop();
            // The loop also continues while nfe equals nfes.
            while (nfe <= nfes)
            {
                Calculate();
                Evolve();
            }
            sw.Stop();
            time = sw.ElapsedMilliseconds;
            return best;
        }

        // 每隔interval选择一个点 记录
        public virtual S SolveFAndWatch(int nfes, out long time, out List<double> data, int interval)
        {
            this.nfes = nfes;
            if (iters == 0)
            {
                if (Name != null && Name.Contains("Harmony"))
                {
                    iters = nfes;
                }
                else if (SizeMin == 0 || SizeMin == size)
                {
                    iters = nfes / size;
                }
                else
                {
                    iters = nfes * 2 / (size + SizeMin);
                }
            }
            data = new List<double>();
            Stopwatch sw = new Stopwatch();
            sw.Start();
            InitPop();
            int i = 0;
            while (nfe <= nfes)
            {
                Calculate();
                Evolve();
                // Every window start interval * i that nfe has reached, up to nfes, gets the best so far.
                // Example: with interval 50 and size 30, nfe 60 fills windows 0 and 50.
                while (nfe >= interval * i && interval * i <= nfes)
                {
                    data.Add(best.Fit);
                    ++i;
                }
            }
            sw.Stop();
            time = sw.ElapsedMilliseconds;
            return best;
        }

        public virtual S SolveFAndWatch(int nfes, double th, out long num, out List<double> data, int interval)
        {
            // Stays -1 until a generation ends with best.Fit at or below th, then holds the nfe
            // reached at that point.
            num = -1;
            this.nfes = nfes;
            if (iters == 0)
            {
                if (Name != null && Name.Contains("Harmony"))
                {
                    iters = nfes;
                }
                else if (SizeMin == 0 || SizeMin == size)
                {
                    iters = nfes / size;
                }
                else
                {
                    iters = nfes * 2 / (size + SizeMin);
                }
            }
            data = new List<double>();
            InitPop();
            int i = 0;
            while (nfe <= nfes)
            {
                Calculate();
                Evolve();
                if (num < 0 && best.Fit <= th)
                    num = nfe;
                // Fills every checkpoint window that nfe has reached, up to nfes, with the current
                // best.
                while (nfe >= interval * i && interval * i <= nfes)
                {
                    data.Add(best.Fit);
                    ++i;
                }
            }
            // A run that never reached th reports the full budget.
            if (num == -1) num = nfes;
            return best;
        }
		#endregion

        /// <summary>
        /// Keeps pop, iters and nfes, and reseeds Rand from the clock, replacing any seed given to
        /// a constructor.
        /// </summary>
        public virtual void Reset()
        {
            best = null;
            worst = null;
            linkMatrix = null;
            Rand = new Random((int)DateTime.Now.Ticks);
            nfe = iter = 0;
        }

        #region Topology Setting

        // set ring link matrix
        public static bool[,] SetRingTopology(bool[,] linkMatrix)
        {
            // Only the dimension of the argument is used; a new matrix is returned, so callers
            // must keep the return value.
            int n = linkMatrix.GetLength(0);
            linkMatrix = new bool[n, n];
            // Links i with i + 1 and closes the loop from n - 1 back to 0. Example: n = 4 gives
            // 0-1, 1-2, 2-3, 3-0.
            linkMatrix[n - 1, 0] = linkMatrix[0, n - 1] = true;
            for (int i = 0; i < n - 1; i++)
                linkMatrix[i + 1, i] = linkMatrix[i, i + 1] = true;
            return linkMatrix;
        }

        // set square link matrix
        public static bool[,] SetSquareTopology(bool[,] linkMatrix)
        {
            int K = 10;
            int n = linkMatrix.GetLength(0);
            if (n < K)
                throw new ArgumentException("The size of a population with square topology cannot be less than 10");
            linkMatrix = new bool[n, n];
            for (int i = 0; i < n - 1; i++)
            {
                linkMatrix[i + 1, i] = linkMatrix[i, i + 1] = true;
                // Besides the ring, links i with (i + K) mod n.
                linkMatrix[(i + K) % n, i] = linkMatrix[i, (i + K) % n] = true;
            }
            linkMatrix[n - 1, 0] = linkMatrix[0, n - 1] = true;
            // Adds the (i + K) link for i = n - 1, which the loop stops short of: (n - 1 + 10) mod
            // n is 9, that is K - 1, when n is at least 10.
            linkMatrix[K - 1, n - 1] = linkMatrix[n - 1, K - 1] = true;
            return linkMatrix;
        }

        public static Func<bool[,], bool[,]> SetRandomTopology(Random Rand, int KSize)
        {
            return (linkMatrix) =>
            {
                int n = linkMatrix.GetLength(0);
                linkMatrix = new bool[n, n];
                // prob = 1 - (1 - 1/n)^KSize is the chance a given member is hit at least once in
                // KSize uniform draws. Example: n = 20, KSize = 3 gives about 0.143. Each pair is
                // tried from both ends, and each link is set both ways.
                double prob = 1 - Math.Pow(1 - 1.0 / n, KSize);
                bool one;
                for (int i = 0; i < n; i++)
                {
                    one = true;
                    for (int j = 0; j < n; j++)
                        if (i != j && Rand.NextDouble() < prob)
                        {
                            linkMatrix[j, i] = linkMatrix[i, j] = true;
                            one = false;
                        }
                    // one tracks only links made during this row's scan; when none were made, a
                    // random partner is linked, so each member ends with at least one link.
                    if (one)
                    {
                        int k = Rand.Next(n);
                        while (i == k) k = Rand.Next(n);
                        linkMatrix[k, i] = linkMatrix[i, k] = true;
                    }
                }
                return linkMatrix;
            };
        }

		#endregion

	}
}
