/*
 * Defines small problems with known optima, along with subclasses that record what Break and
 * Mutate return, and uses them to exercise every algorithm family of the library. The Run helper
 * passes each algorithm through AlgTestData.Get and checks the layout of the resulting table and
 * that the sampled bests never rise. EvenSplit and Unsort only ever clear their AllFeasible flag,
 * so a single assertion after several runs on one shared instance covers every algorithm in that
 * group. The remaining tests probe the summary statistics, sampling by evaluations, vector
 * hashing, population bookkeeping, parameter defaults, breaking moves, elitism and seeding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DraneTor.EvoAlg;
using DraneTor.EvoAlg.DE;
using DraneTor.EvoAlg.GA;
using DraneTor.EvoAlg.IntDivision;
using DraneTor.EvoAlg.IntProg;
using DraneTor.EvoAlg.MZOProg;
using DraneTor.EvoAlg.Perm;
using DraneTor.EvoAlg.PSO;
using DraneTor.EvoAlg.WWO;
using DraneTor.EvoAlg.ZOProg;
using Xunit;

namespace ScientificComputing.Tests
{
    using NumSol = VecSolution<Vector, double>;
    using IntSol = VecSolution<IntVector, int>;
    using PermSol = VecSolution<PermVector, int>;
    using BoolSol = VecSolution<BoolVector, bool>;

    /// <summary>
    /// Parts of a total: the closer to an even split the better. Notes any evaluated vector whose
    /// parts do not sum to Total.
    /// </summary>
    public class EvenSplit : IntDivisionProblem<IntSol>
    {
        /// <summary>
        /// The flag stays true only while every vector evaluated on this instance, across all the
        /// algorithms sharing it, is feasible.
        /// </summary>
        public bool AllFeasible = true;
        public EvenSplit() : base(20, 5) { }
        public override double Evaluate(IntVector vector)
        {
            AllFeasible &= IsFeasible(vector);
            // Parts are scored by their distance from 4, which is 20 split 5 ways. For example,
            // (4,4,4,4,4) scores 0, and (6,2,4,4,4) scores 4 + 4 = 8.
            return vector.Sum(v => (v - 4) * (v - 4));
        }
    }

    /// <summary>
    /// Distance from the identity ordering. Notes any evaluated vector that is no permutation.
    /// </summary>
    public class Unsort : PermProblem<PermSol>
    {
        public bool AllFeasible = true;
        public Unsort(int n = 6) : base(n) { }
        public override double Evaluate(PermVector p)
        {
            AllFeasible &= IsFeasible(p);
            // Each position adds its distance from its identity value. For example, [1,0,2,...]
            // scores 1 + 1 + 0 for its first three positions.
            return Enumerable.Range(0, Dimension).Sum(i => Math.Abs(p[i] - i));
        }
    }

    /// <summary>
    /// Counts the zeros of a bit vector.
    /// </summary>
    public class OneMax : ZeroOneProgProblem<BoolSol>
    {
        /// <summary>
        /// Minimizing the number of zeros makes the all-ones vector the optimum, with a score of 0.
        /// </summary>
        public OneMax(int n = 12) { dimension = n; Func = x => x.Count(b => !b); }
    }

    /// <summary>
    /// Counts the columns of a 3 by 10 one-mark-per-column matrix whose mark is not in row 0.
    /// </summary>
    public class RowZero : MZeroOneProgProblem<BoolSol>
    {
        /// <summary>
        /// Only the first col bits are inspected, and each false one among them counts against the
        /// solution, so the score is 0 when all 10 of those bits are set.
        /// </summary>
        public RowZero() { row = 3; col = 10; dimension = 30; Func = x => Enumerable.Range(0, col).Count(c => !x[c]); }
    }

    /// <summary>
    /// Keeps the last solution that Break hands back.
    /// </summary>
    public class NWWOBreaks : MZO_NWWOAlg<RowZero, BoolSol>
    {
        /// <summary>
        /// The test clears this before each generation, so a non-null value afterwards means Break
        /// ran in that generation.
        /// </summary>
        public BoolSol Broken;
        public override BoolSol Break(BoolSol sol, int index, int times)
        {
            return Broken = base.Break(sol, index, times);
        }
    }

    /// <summary>
    /// Keeps every mutant that Mutate hands back.
    /// </summary>
    public class PermGAMutants : Perm_GA<Unsort, PermSol>
    {
        /// <summary>
        /// The list keeps every mutant in the order produced, across every generation the algorithm
        /// runs.
        /// </summary>
        public List<PermSol> Mutants = new List<PermSol>();
        public override PermSol Mutate(PermSol sol, int index)
        {
            var m = base.Mutate(sol, index);
            Mutants.Add(m);
            return m;
        }
    }

    public class LibraryTests
    {
        /// <summary>
        /// Two runs of four iterations, sampled every two: each run row holds the samples at
        /// iterations 0, 2 and 4 and then the time; the best never gets worse than the random start.
        /// </summary>
        static void Run<P, S, R, E>(EAlg<P, S, R, E> alg, P problem, SolutionFactory<P, S, R> factory)
            where P : IProblem<S, R> where S : class, ISolution<R>, new() where R : IVector<E>
        {
            // Two runs, upper 4 and interval 2 give header row 0 as 0, 2, 4 and then null for the
            // time column. Columns 0 to 2 of each run row are the bests at those iterations, and
            // column 3 is the time.
            var data = AlgTestData<P, S, R, E>.Get(alg, problem, factory, 2, 4, 2);
            Assert.Equal(new object[] { 0, 2, 4, null }, Enumerable.Range(0, 4).Select(c => data.Data[0, c]));
            for (int run = 1; run <= 2; run++)
            {
                var samples = Enumerable.Range(0, 3).Select(c => (double)data.Data[run, c]).ToArray();
                // The problems are minimized, so each later sample must be no larger than the one
                // before. The algorithm's name is passed as the failure message to show which
                // algorithm broke the rule.
                Assert.True(samples[0] >= samples[1] && samples[1] >= samples[2], alg.Name);
                Assert.IsType<long>(data.Data[run, 3]);
            }
            // NaN in any summary value would mean it was computed from missing or invalid run
            // data.
            Assert.False(double.IsNaN(data.Median) || double.IsNaN(data.MeanBest) || double.IsNaN(data.Std), alg.Name);
            Assert.StartsWith(alg.Name, data.ToString());
        }

        [Fact]
        public void NumericAlgorithmsRun()
        {
            // The sphere has 4 coordinates and is centred at 0.5. The name "Sphere" is passed to
            // the problem but is not checked here.
            var problem = new NumOptProblem<NumSol>(x => x.Sum(v => (v - 0.5) * (v - 0.5)), 4, "Sphere");
            var factory = new VectorSolutionFactory<NumOptProblem<NumSol>, NumSol>(problem);
            Run(new Num_DEAlg<NumSol>(), problem, factory);
            Run(new Num_PSOAlg<NumSol>(), problem, factory);
            Run(new Num_CLPSOAlg<NumSol>(), problem, factory);
            Run(new Num_WWOAlg<NumSol>(), problem, factory);
            Run(new Num_VarWWOAlg<NumSol>(), problem, factory);
            Run(new Num_SimWWOAlg<NumSol>(), problem, factory);
            Run(new Num_DWWOAlg<NumSol>(), problem, factory);
        }

        [Fact]
        public void IntegerProgrammingAlgorithmsRun()
        {
            // The objective is 0 only when every one of the 4 integers equals 3.
            var problem = new IntProgProblem<IntSol>(4, 0, 10) { Func = x => x.Sum(v => (v - 3) * (v - 3)) };
            var factory = new IntVectorSolutionFactory<IntProgProblem<IntSol>, IntSol>(problem);
            Run(new IP_DEAlg<IntProgProblem<IntSol>, IntSol>(), problem, factory);
            Run(new IP_PSOAlg<IntProgProblem<IntSol>, IntSol>(), problem, factory);
            Run(new IP_WWOAlg<IntProgProblem<IntSol>, IntSol>(), problem, factory);
        }

        [Fact]
        public void IntegerDivisionAlgorithmsKeepTheTotal()
        {
            var problem = new EvenSplit();
            var factory = new IntDivisionSolutionFactory<EvenSplit, IntSol>(problem);
            Run(new IntDiv_BBOAlg<EvenSplit, IntSol>(), problem, factory);
            Run(new IntDiv_CLPSOAlg<EvenSplit, IntSol>(), problem, factory);
            Run(new IntDiv_DEAlg<EvenSplit, IntSol>(), problem, factory);
            Run(new IntDiv_GA<EvenSplit, IntSol>(), problem, factory);
            Run(new IntDiv_NWWOAlg<EvenSplit, IntSol>(), problem, factory);
            Run(new IntDiv_NumWWOAlg<EvenSplit, IntSol>(), problem, factory);
            Run(new IntDiv_PSOAlg<EvenSplit, IntSol>(), problem, factory);
            Run(new IntDiv_WWOAlg<EvenSplit, IntSol>(), problem, factory);
            // The one EvenSplit instance has been evaluated by all eight algorithms, so this
            // single check covers them all.
            Assert.True(problem.AllFeasible);
        }

        [Fact]
        public void PermutationAlgorithmsKeepPermutations()
        {
            var problem = new Unsort();
            var factory = new PermSolutionFactory<Unsort, PermSol>(problem);
            Run(new Perm_BBOAlg<Unsort, PermSol>(), problem, factory);
            Run(new Perm_GA<Unsort, PermSol>(), problem, factory);
            Run(new Perm_LocalBBOAlg<Unsort, PermSol>(), problem, factory);
            Run(new Perm_WWOAlg<Unsort, PermSol>(), problem, factory);
            Run(new Perm_NWWOAlg<Unsort, PermSol>(), problem, factory);
            // This permutation algorithm takes the problem in its constructor and carries a
            // numeric PSO as its inner algorithm.
            Run(new NMPermAlg<Unsort, PermSol, Num_PSOAlg<NumSol>>(problem), problem, factory);
            // This covers all six algorithms, since they share one Unsort instance.
            Assert.True(problem.AllFeasible);
        }

        [Fact]
        public void ZeroOneAlgorithmsRun()
        {
            var problem = new OneMax();
            var factory = new BoolVectorSolutionFactory<OneMax, BoolSol>(problem);
            Run(new ZO_DEAlg<OneMax, BoolSol>(), problem, factory);
            Run(new ZO_PSOAlg<OneMax, BoolSol>(), problem, factory);
            Run(new ZO_WWOAlg<OneMax, BoolSol>(), problem, factory);
            Run(new ZO_NWWOAlg<OneMax, BoolSol>(), problem, factory);
        }

        [Theory]
        [InlineData(3)]
        [InlineData(4)]
        public void SummaryIsMedianMeanAndSampleStdOfTheRunBests(int runs)
        {
            var problem = new NumOptProblem<NumSol>(x => x.Sum(v => (v - 0.5) * (v - 0.5)), 4);
            var data = AlgTestData<NumOptProblem<NumSol>, NumSol, Vector, double>.Get(new Num_DEAlg<NumSol>(), problem,
                new VectorSolutionFactory<NumOptProblem<NumSol>, NumSol>(problem), runs, 3, 0);
            // Interval 0 leaves a single sample column, so column 0 holds each run's best and
            // column 1 its time. Header row 0 therefore holds just the upper value 3.
            var bests = Enumerable.Range(1, runs).Select(r => (double)data.Data[r, 0]).ToArray();
            var sorted = bests.OrderBy(b => b).ToArray();
            // With 3 runs the median is sorted[1]. With 4 runs it is the mean of sorted[1] and
            // sorted[2].
            double median = runs % 2 == 1 ? sorted[runs / 2] : (sorted[runs / 2 - 1] + sorted[runs / 2]) / 2;
            double mean = bests.Average();
            Assert.Equal(3, data.Data[0, 0]);
            Assert.All(Enumerable.Range(1, runs), r => Assert.IsType<long>(data.Data[r, 1]));
            Assert.Equal(median, data.Median, 12);
            Assert.Equal(mean, data.MeanBest, 12);
            // This is the sample standard deviation, which divides by runs − 1: with 3 runs the
            // sum of squared deviations is divided by 2.
            Assert.Equal(Math.Sqrt(bests.Sum(b => (b - mean) * (b - mean)) / (runs - 1)), data.Std, 12);
        }

        [Fact]
        public void ProgressByEvaluationsSamplesEachIntervalThenTheCount()
        {
            var problem = new NumOptProblem<NumSol>(x => x.Sum(v => (v - 0.5) * (v - 0.5)), 4);
            var data = AlgTestData<NumOptProblem<NumSol>, NumSol, Vector, double>.Get(new Num_DEAlg<NumSol>(), problem,
                new VectorSolutionFactory<NumOptProblem<NumSol>, NumSol>(problem), 2, 600, 50, true);
            // When sampling by evaluations with upper 600 and interval 50, header row 0 holds 0,
            // 50, …, 600 (13 columns) followed by null. Column 13 of each run holds a count, which
            // must lie between 1 and 600.
            Assert.Equal(Enumerable.Range(0, 13).Select(c => (object)(c * 50)).Append(null), Enumerable.Range(0, 14).Select(c => data.Data[0, c]));
            for (int run = 1; run <= 2; run++)
            {
                Assert.All(Enumerable.Range(0, 13), c => Assert.IsType<double>(data.Data[run, c]));
                Assert.InRange((long)data.Data[run, 13], 1, 600);
            }
        }
    

        [Fact]
        public void EqualVectorsHashAlike()
        {
            // Each set collapses to one member only if equal contents give equal hashes and
            // compare as equal. The BoolVector pair is built by casting bool arrays.
            Assert.Single(new HashSet<Vector> { new Vector(new[] { 1.5, 2 }), new Vector(new[] { 1.5, 2 }) });
            Assert.Single(new HashSet<IntVector> { new IntVector(new[] { 1, 2 }), new IntVector(new[] { 1, 2 }) });
            Assert.Single(new HashSet<BoolVector> { (BoolVector)new[] { true, false }, (BoolVector)new[] { true, false } });
            Assert.Single(new HashSet<PermVector> { new PermVector(new[] { 1, 0 }), new PermVector(new[] { 1, 0 }) });
        }

        [Fact]
        public void IndBestAndIndWorstFollowTheirMembers()
        {
            var problem = new NumOptProblem<NumSol>(x => x.Sum(v => v * v), 2);
            // The objective is the sum of squares, so the origin is the optimum. With only 3
            // members, the best lands in the last slot in some of the draws.
            var alg = new Num_DEAlg<NumSol> { Problem = problem, Factory = new VectorSolutionFactory<NumOptProblem<NumSol>, NumSol>(problem) };
            alg.SetParameters();
            alg.Size = 3;
            bool reduced = false;
            // Where the best lands is random, so the loop redraws the population until that case
            // occurs. The final assertion fails if it never occurs in 200 draws.
            for (int t = 0; t < 200; t++)
            {
                alg.InitPop();
                Assert.Same(alg.Best, alg.Pop[alg.IndBest]);
                Assert.Same(alg.Worst, alg.Pop[alg.IndWorst]);
                if (alg.IndBest != 2)
                    continue;
                // The best sits in the last slot, which ReduceSize empties.
                alg.SizeMin = 2;
                // With SizeMin 2, ReduceSize removes the last slot, which is where the best sits,
                // so IndBest must move to wherever the best now sits in Pop.
                alg.ReduceSize();
                Assert.Same(alg.Best, alg.Pop[alg.IndBest]);
                alg.SizeMin = 0;
                reduced = true;
            }
            Assert.True(reduced);
        }

        /// <summary>
        /// First generations of five members, where every child that does not beat the best is
        /// mutated: each new population holds five members, and one of them holds mutants.
        /// </summary>
        internal static void AssertEvolveKeepsMutants<P, S, R, E>(GA<P, S, R, E> alg, List<S> mutants)
            where P : IProblem<S, R> where S : VecSolution<R, E>, new() where R : IVector<E>, ICloneable<R>
        {
            alg.SetParameters();
            // A mutation rate of 1 makes every eligible child a mutant, so a generation without
            // any recorded mutant in Pop points at mutants being lost.
            alg.MutationRate = 1;
            alg.Size = 5;
            bool kept = false;
            for (int t = 0; t < 3 && !kept; t++)
            {
                alg.InitPop();
                alg.Calculate();
                alg.Evolve();
                Assert.Equal(5, alg.Pop.Length);
                // Up to three fresh starts are tried, since a generation may leave no child that
                // qualifies for mutation.
                kept = alg.Pop.Any(mutants.Contains);
            }
            Assert.True(kept);
        }

        [Fact]
        public void GAKeepsItsMutantsWithAnOddPopulation()
        {
            var problem = new Unsort();
            var alg = new PermGAMutants { Problem = problem, Factory = new PermSolutionFactory<Unsort, PermSol>(problem) };
            // Five members cannot be paired off evenly, which is the case this test exercises.
            AssertEvolveKeepsMutants(alg, alg.Mutants);
        }

        [Fact]
        public void CLPSOInertiaDecaysFromWMaxToWMin()
        {
            var alg = new Num_CLPSOAlg<NumSol>();
            alg.SetParameters();
            Assert.Equal((0.9, 0.4), (alg.WMax, alg.WMin));
        }

        [Fact]
        public void IntegerWWOBreakingMovesBelowOneUnitOfRange()
        {
            // Range 2 with beta 0.25 gives a breaking width of 0.5; every move is kept, since all
            // vectors score alike.
            var problem = new IntProgProblem<IntSol>(1, 0, 2) { Func = x => 0 };
            var alg = new IP_WWOAlg<IntProgProblem<IntSol>, IntSol> { Problem = problem, Factory = new IntVectorSolutionFactory<IntProgProblem<IntSol>, IntSol>(problem) };
            alg.SetParameters();
            alg.InitPop();
            var sol = alg.Pop[0];
            var seen = new HashSet<int>();
            for (int t = 0; t < 100; t++)
            {
                // Every move is kept because all vectors score alike, so the value recorded after
                // each call is the one the move produced.
                alg.MoveB(sol, 0, 0);
                seen.Add(sol.Content[0]);
            }
            // Across 100 moves the single variable takes exactly two distinct values.
            Assert.Equal(2, seen.Count);
        }

        [Fact]
        public void IntegerDivisionWWOUndoesAWorseBreakingMove()
        {
            var problem = new EvenSplit();
            var factory = new IntDivisionSolutionFactory<EvenSplit, IntSol>(problem);
            foreach (WWOAlg<EvenSplit, IntSol, IntVector, int> alg in new WWOAlg<EvenSplit, IntSol, IntVector, int>[] {
                new IntDiv_WWOAlg<EvenSplit, IntSol>(), new IntDiv_NumWWOAlg<EvenSplit, IntSol>() })
            {
                alg.Problem = problem;
                alg.Factory = factory;
                alg.SetParameters();
                alg.InitPop();
                // Calculate runs before any move, so Fit holds a real score before it is compared.
                alg.Calculate();
                var sol = alg.Pop[0];
                for (int t = 0; t < 100; t++)
                {
                    double fit = sol.Fit;
                    // The dimension cycles through t % Dimension, so each of the 5 parts is broken
                    // in turn.
                    alg.MoveB(sol, 0, t % problem.Dimension);
                    Assert.True(sol.Fit <= fit, alg.Name);
                    // The stored Fit must equal a fresh evaluation, so an undone move also has to
                    // restore the fitness it had before.
                    Assert.Equal(problem.Evaluate(sol.Content), sol.Fit);
                }
            }
        }

        [Fact]
        public void WWOKeepsTheBrokenBestInThePopulation()
        {
            // There are 30 positions, and Iters is set to 20 to match the 20 generations run
            // below.
            var problem = new Unsort(30);
            var alg = new Perm_WWOAlg<Unsort, PermSol> { Problem = problem, Factory = new PermSolutionFactory<Unsort, PermSol>(problem) };
            alg.SetParameters();
            alg.Iters = 20;
            alg.InitPop();
            for (int t = 0; t < 20; t++)
            {
                alg.Calculate();
                alg.Evolve();
                // The best must still be a member of the population after each generation, even
                // when breaking has replaced it.
                Assert.Contains(alg.Best, alg.Pop);
            }
            var rows = new RowZero();
            var nwwo = new NWWOBreaks { Problem = rows, Factory = new MBoolVectorSolutionFactory<RowZero, BoolSol>(rows) };
            nwwo.SetParameters();
            nwwo.Iters = 20;
            nwwo.InitPop();
            for (int t = 0; t < 20; t++)
            {
                nwwo.Broken = null;
                nwwo.Calculate();
                nwwo.Evolve();
                Assert.Contains(nwwo.Best, nwwo.Pop);
                if (nwwo.Broken != null)
                    Assert.Same(nwwo.Broken, nwwo.Best);
            }
        }

        [Fact]
        public void RestrictedZeroOneStartsWithTenToTwentyOnes()
        {
            var problem = new OneMax(30);
            var alg = new ZO_BBOLAlg<OneMax, BoolSol> { Problem = problem, Factory = new BoolVectorSolutionFactory<OneMax, BoolSol>(problem) };
            alg.SetParameters();
            alg.InitPop();
            // Every member of the initial population of this restricted variant must have between
            // 10 and 20 of its 30 bits set.
            Assert.All(alg.Pop, s => Assert.InRange(s.Content.Count(b => b), 10, 20));
        }

        [Fact]
        public void SeedGivesTheSameStart()
        {
            var problem = new Unsort();
            // Both instances are given seed 7, so their populations and random streams have to
            // match.
            var first = new NMPermAlg<Unsort, PermSol, Num_PSOAlg<NumSol>>(problem, 7);
            var second = new NMPermAlg<Unsort, PermSol, Num_PSOAlg<NumSol>>(problem, 7);
            foreach (var alg in new[] { first, second })
            {
                alg.SetParameters();
                alg.InitPop();
            }
            Assert.Equal(first.NumAlg.Pop.Select(s => s.Content), second.NumAlg.Pop.Select(s => s.Content));
            // After initialization, the next draw from each random source must also be equal.
            Assert.Equal(first.NumAlg.Rand.Next(), second.NumAlg.Rand.Next());
        }
    }
}
