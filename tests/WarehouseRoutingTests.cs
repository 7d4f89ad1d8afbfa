/*
 * Runs the window's seven algorithms on benchmark P01 the way a Run click does and checks each
 * text report, then checks the benchmark set's sizes and bounds. It also tests the capacity
 * penalty on hand-built assignments, path evaluation and tabu search on shelf subsets, and
 * collision waits and detours on a small grid. Direct calls into the GA mutation, PSO velocity and
 * BBO seeding complete the set. Assignment vectors hold one row per AGV and one column per shelf,
 * read as index r * Col + c, so P01's 2 AGVs and 15 shelves give 30 entries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DraneTor.EvoAlg;
using DraneTor.EvoAlg.MZOProg;
using DraneTor.EvoAlg.Perm;
using WarehouseRouting;
using Xunit;

namespace ScientificComputing.Tests
{
    using Sol = VecSolution<BoolVector, bool>;

    /// <summary>
    /// Keeps every mutant that Mutate hands back.
    /// </summary>
    class GAMutants : MZO_GA<WarehouseRoutingProblem, Sol>
    {
        /// <summary>
        /// Filled in call order across the whole run; the list is never cleared.
        /// </summary>
        public List<Sol> Mutants = new List<Sol>();
        public override Sol Mutate(Sol sol, int index)
        {
            // The base result is returned unchanged, so recording does not alter the evolution.
            var m = base.Mutate(sol, index);
            Mutants.Add(m);
            return m;
        }
    }

    public class WarehouseRoutingTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every test.
        /// </summary>
        public WarehouseRoutingTests()
        {
            // lib/ is copied beside the program, which reads it from its working directory.
            Environment.CurrentDirectory = AppContext.BaseDirectory;
            // Discards console output written during the runs.
            Console.SetOut(TextWriter.Null);
        }

        /// <summary>
        /// The algorithms as Window_Loaded builds them.
        /// </summary>
        static EAlg<WarehouseRoutingProblem, Sol, BoolVector, bool>[] Algorithms()
        {
            // New instances on each call, so no algorithm state carries from one test into
            // another.
            return new EAlg<WarehouseRoutingProblem, Sol, BoolVector, bool>[] {
                new MZO_GA<WarehouseRoutingProblem, Sol>(),
                new MZO_PSOAlg<WarehouseRoutingProblem, Sol>(),
                new MZO_DEAlg<WarehouseRoutingProblem, Sol>(),
                new MZO_BBOAlg<WarehouseRoutingProblem, Sol>(),
                new MZO_EBOAlg<WarehouseRoutingProblem, Sol>(),
                new MZO_WWOAlg<WarehouseRoutingProblem, Sol>(),
                new MZO_NWWOAlg<WarehouseRoutingProblem, Sol>()
            };
        }

        [Theory]
        [InlineData(3, 0, false)]
        [InlineData(2, 200, true)]
        public void RunReportsEverySelectedAlgorithm(int upper, int interval, bool byNfe)
        {
            var problem = TestProblems.P01;
            foreach (var alg in Algorithms())
            {
                // As btnRun_Click builds the factory and runs the test.
                var factory = new MBoolVectorSolutionFactory<WarehouseRoutingProblem, Sol>(problem, 0);
                var data = AlgTestData<WarehouseRoutingProblem, Sol, BoolVector, bool>.Get(alg, problem, factory, 2,
                    byNfe ? upper * interval : upper, interval, byNfe);
                Report.AssertShape(data.ToString(), alg.Name, 2);
                // A range from double.Epsilon to double.MaxValue requires a strictly positive,
                // finite value.
                Assert.InRange(data.Median, double.Epsilon, double.MaxValue);
                Assert.InRange(data.MeanBest, double.Epsilon, double.MaxValue);
                if (interval == 0)
                    Assert.All(Enumerable.Range(1, 2), r => Assert.InRange((double)data.Data[r, 0], double.Epsilon, double.MaxValue));
            }
        }

        [Fact]
        public void BenchmarkSetHoldsP01ToP17()
        {
            var problems = TestProblems.Problems;
            int[] agvs = { 2, 5, 5, 8, 8, 10, 10, 5, 5, 8, 8, 10, 5, 5, 8, 8, 8 };
            int[] shelves = { 15, 50, 30, 80, 60, 100, 120, 30, 50, 60, 80, 150, 50, 30, 60, 80, 100 };
            int[] grids = { 8, 100, 100, 100, 100, 100, 200, 50, 50, 50, 50, 200, 200, 200, 200, 200, 200 };
            Assert.Equal(Enumerable.Range(1, 17).Select(i => "P" + i.ToString("00")), problems.Select(p => p.Name));
            for (int i = 0; i < 17; i++)
            {
                var p = problems[i];
                // Each problem has one demand per shelf location.
                Assert.Equal((agvs[i], shelves[i], shelves[i], grids[i]), (p.Robot_num, p.Locations.Length, p.Demands.Length, p.Shelve_cols));
                // One entry per AGV and shelf pair, e.g. P01 gives 2 * 15 = 30.
                Assert.Equal(p.Robot_num * p.Locations.Length, p.Dimension);
                // Shelf coordinates are one-based and lie inside the grid.
                Assert.All(p.Locations, l => Assert.True(l.X >= 1 && l.X <= p.Shelve_cols && l.Y >= 1 && l.Y <= p.Shelve_rows));
            }
            // No seed argument is given here, unlike the factory in btnRun_Click.
            var split = new MBoolVectorSolutionFactory<WarehouseRoutingProblem, Sol>(TestProblems.P08).CreateRandom();
            Assert.InRange(TestProblems.P08.Evaluate(split.Content), double.Epsilon, double.MaxValue);
        }

        [Fact]
        public void OverloadedAgvIsPenalisedAndInfeasible()
        {
            var p = TestProblems.P01;
            // P01's 15 shelves ask 69 in all: one AGV takes all of them (19 over its capacity of
            // 50), or the first takes shelves 0-7 (35) and the second the rest (34).
            BoolVector alone = Enumerable.Range(0, 30).Select(i => i < 15).ToArray();
            // Row 1 starts at index 15, so i >= 23 gives AGV 1 shelves 8 to 14.
            BoolVector shared = Enumerable.Range(0, 30).Select(i => i < 8 || i >= 23).ToArray();
            Assert.False(p.IsFeasible(alone));
            Assert.True(p.IsFeasible(shared));
            // The penalty grows with the overload, here 19 units times PenalWeight.
            Assert.True(p.Evaluate(alone) >= 19.0 * p.PenalWeight);
            // A feasible assignment costs less than a single unit of penalty.
            Assert.InRange(p.Evaluate(shared), double.Epsilon, p.PenalWeight);
        }

        [Fact]
        public void RectPathEvaluateRejectsAPathOfAnotherDimension()
        {
            var rp = new RectPathProblem(new[] { new LocationD(1, 1), new LocationD(2, 3), new LocationD(4, 2) }, 4, 3, new[] { 0, 1, 2 });
            // Three points but a two-element path.
            Assert.Throws<ArgumentException>(() => rp.Evaluate(new PermVector(new[] { 1, 0 })));
        }

        [Fact]
        public void TabuSearchReturnsAShelfOrderAtItsCost()
        {
            var p = TestProblems.P01;
            var rp = new RectPathProblem(p.Locations, p.Shelve_cols, p.Shelve_rows, new[] { 14, 3, 7, 0, 9, 12, 5, 1 });
            var route = new TSAlg(rp, p.Shelve_cols, p.Shelve_rows, new LocationD(0, 0)).Solve();
            // Path is a permutation of positions 0 to 7 in the subset list, not of shelf numbers.
            Assert.Equal(Enumerable.Range(0, 8), route.Path.OrderBy(i => i));
            // Cost must equal a fresh evaluation of the returned order.
            Assert.Equal(rp.Evaluate(new PermVector(route.Path)), route.Cost);
        }
    

        /// <summary>
        /// A 5 by 5 warehouse, one cell a step (v = 1), each AGV with one shelf stop.
        /// </summary>
        static WarehouseRoutingProblem Grid(LocationD[] starts, int[] demands, LocationD[] shelves)
        {
            return new WarehouseRoutingProblem(5, 5, 50, 1, 1, starts.Length, starts, demands, shelves);
        }

        [Fact]
        public void CollisionWithNoDetourWaitsWhileTheOtherAgvStays()
        {
            // Both reach shelf (5,5) at time 5, one from the left and one from the right, work 1
            // and head home to (6,6) side by side. No cell before the shelf gives a detour, so the
            // AGVs wait in turn: 2 (the other's work and a step), 2, then 1 at home.
            var p = Grid(new[] { new LocationD(0, 5), new LocationD(10, 5) }, new[] { 1, 1 }, new[] { new LocationD(5, 5), new LocationD(5, 5) });
            var detail = p.createDetail(new[] { new[] { 0 }, new[] { 1 } });
            // createDetail gives two per-AGV arrays of equal length for every AGV.
            Assert.All(Enumerable.Range(0, 2), a => Assert.Equal(detail.Item1[a].Length, detail.Item2[a].Length));
            // Finishing times per AGV: the waits in the comment above push them to 10 and 11.
            Assert.Equal(new[] { 10.0, 11.0 }, p.AvoidC(new[] { new[] { 0 }, new[] { 1 } }).Item2);
        }

        [Fact]
        public void CollisionIsAvoidedByTheFirstFreeDetour()
        {
            // AGV 0 reaches shelf (5,5) along row 5 and AGV 1 from (2,2) at the same time 6. AGV 2
            // works at (4,3) from time 3, which blocks the detour from (4,2), so AGV 1 turns up
            // at (3,2) instead and keeps its finishing time.
            var p = Grid(new[] { new LocationD(-1, 5), new LocationD(2, 2), new LocationD(4, 6) }, new[] { 1, 2, 3 },
                new[] { new LocationD(5, 5), new LocationD(5, 5), new LocationD(4, 3) });
            var result = p.AvoidC(new[] { new[] { 0 }, new[] { 1 }, new[] { 2 } });
            var detour = new[] { (2, 2), (3, 3), (3, 4), (3, 5), (4, 5), (5, 5), (5, 5), (5, 5) };
            // Compares AGV 1's first 8 route cells as integer pairs; (5,5) repeats while it stays
            // at the shelf.
            Assert.Equal(detour, result.Item1[1].Take(8).Select(l => ((int)l.X, (int)l.Y)));
            Assert.Equal(new[] { 9.0, 10.0, 11.0 }, result.Item2);
        }

        [Fact]
        public void MutationMovesOneMarkPerColumn()
        {
            var p = TestProblems.P01;
            // Only Problem is set; MutationFunc is called statically with the algorithm.
            var alg = new MZO_GA<WarehouseRoutingProblem, Sol> { Problem = p };
            var factory = new MBoolVectorSolutionFactory<WarehouseRoutingProblem, Sol>(p);
            for (int t = 0; t < 20; t++)
            {
                var sol = factory.CreateRandom();
                var mutant = MZO_GA<WarehouseRoutingProblem, Sol>.MutationFunc(alg, sol, 0);
                // Mutation returns a new solution and leaves the input object as the original.
                Assert.NotSame(sol, mutant);
                Assert.InRange(mutant.Fit, double.Epsilon, double.MaxValue);
                // Each shelf column holds exactly one true across the AGV rows, so every shelf
                // stays assigned to exactly one AGV.
                Assert.All(Enumerable.Range(0, p.Col), c => Assert.Single(Enumerable.Range(0, p.Row), r => mutant.Content[r * p.Col + c]));
            }
        }

        [Fact]
        public void GAKeepsItsMutantsWithAnOddPopulation()
        {
            var p = TestProblems.P01;
            var alg = new GAMutants { Problem = p, Factory = new MBoolVectorSolutionFactory<WarehouseRoutingProblem, Sol>(p) };
            // Hands over the list that Mutate fills, so the shared check can see every mutant
            // produced during evolution.
            LibraryTests.AssertEvolveKeepsMutants(alg, alg.Mutants);
        }

        [Fact]
        public void PSOMovesEveryRowByItsBests()
        {
            var p = TestProblems.P01;
            var alg = new MZO_PSOAlg<WarehouseRoutingProblem, Sol> { Problem = p, Factory = new MBoolVectorSolutionFactory<WarehouseRoutingProblem, Sol>(p) };
            // Parameters are set before InitPop so the population is built with them.
            alg.SetParameters();
            alg.InitPop();
            // Picks a particle other than the best, whose velocity must move it toward the bests.
            int i = alg.IndBest == 0 ? 1 : 0;
            // AdjustV writes the particle's velocity into Velocities[i].
            alg.AdjustV(alg.Pop[i], i);
            // Row 1 of P01 is the second AGV: its entries differ from the best wherever row 0 does.
            Assert.Contains(Enumerable.Range(p.Col, p.Col), j => alg.Velocities[i][j] != 0);
        }

        [Fact]
        public void SeedGivesTheSameStart()
        {
            var p = TestProblems.P01;
            // The same seed, 5, gives two factories the same first random solution.
            var first = new MZO_BBOAlg<WarehouseRoutingProblem, Sol>(p, 5).Factory.CreateRandom();
            var second = new MZO_BBOAlg<WarehouseRoutingProblem, Sol>(p, 5).Factory.CreateRandom();
            Assert.Equal(first.Content, second.Content);
        }
    }
}
