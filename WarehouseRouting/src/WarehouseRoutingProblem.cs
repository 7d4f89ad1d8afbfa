/*
 * Scores an assignment of warehouse locations to AGVs for an evolutionary 0/1 optimiser, reading
 * the bit vector as robot_num rows of locations.Length bits, one row per AGV. Evaluate sends each
 * non-empty row to CalculateT, which orders the chosen locations with TSAlg, then hands all routes
 * to AvoidC. AvoidC expands the routes into timed grid cells with createDetail and finds
 * same-cell, same-time meetings with findCollision. It resolves each meeting by rewriting one
 * AGV's cells into a detour or by delaying one AGV's later times, using searchRange to pick the
 * stop near the meeting. The score is the largest per-AGV sum of overload penalty and finishing
 * time, while IsFeasible applies the capacity limit as a hard rule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DraneTor.EvoAlg;
using DraneTor.EvoAlg.MZOProg;

namespace WarehouseRouting
{
    /// <summary>
    /// Bit agv * locations.Length + location means that AGV visits that location, so with 3
    /// locations bit 4 means AGV 1 visits location 1.
    /// </summary>
    class WarehouseRoutingProblem : MZeroOneProgProblem<VecSolution<BoolVector, bool>>
    {
        protected int shelve_cols, shelve_rows;//货架列数、行数
        protected int capacity;//载重量
        protected int v;//速度
        protected int robot_num;//AGV数量
        protected int alpha;//额外系数
        /// <summary>
        /// Indexed by location index; createDetail reads demands[node] for the service time at each
        /// stop.
        /// </summary>
        protected int[] demands;//节点需求
        private LocationD[] locations;//节点
        /// <summary>
        /// One start cell per AGV, indexed by AGV number; createDetail starts each route here and
        /// CalculateT passes it to the route search.
        /// </summary>
        private LocationD[] pbs;//agv初始位置

        public int Shelve_cols { get => shelve_cols; }
        public int Shelve_rows { get => shelve_rows; }
        public int Capacity { get => capacity; }
        public int V { get => v; }
        public int Robot_num { get => robot_num; }
        public int Alpha { get => alpha; }
        public int[] Demands { get => demands; }
        public LocationD[] Locations { get => locations; }
        public LocationD[] Pbs { get => pbs; }

        /// <summary>
        /// pbs needs at least robot_num start cells and demands one value per location, since both
        /// are indexed that way below.
        /// </summary>
        public WarehouseRoutingProblem(int shelve_cols, int shelve_rows, int capacity, int v, int alpha, int robot_num, LocationD[] pbs, int[] demands, LocationD[] locations) : base()
        {
            // Cost per unit of demand over capacity, so a capacity of 10 and a load of 13 add 3 *
            // 99999 = 299997 to that AGV's score.
            PenalWeight = 99999;
            this.Name = "WarehouseRoutingProblem";
            // The vector is a robot_num by locations.Length matrix stored row by row; row and col
            // give the base class that shape.
            this.dimension = robot_num * locations.Length;
            this.row = robot_num;
            this.col = locations.Length;

            this.shelve_cols = shelve_cols;
            this.shelve_rows = shelve_rows;
            this.capacity = capacity;
            this.v = v;
            this.alpha = alpha;
            this.robot_num = robot_num;
            this.pbs = pbs;

            this.locations = locations;
            this.demands = demands;

            // Func is bound to Evaluate, so it yields the same score.
            this.Func = new Func<BoolVector, double>(Evaluate);
        }

        public int PenalWeight;//惩罚的权重
        public override string ToString()
        {
            return this.Name;
        }
        /// <summary>
        /// AGV分拣货物的时间成本
        /// </summary>
        /// <param name="x">该AGV分拣的货架</param>
        /// <returns>成本</returns>
        public double CalculateP(BoolVector x) => BoolVector.SumSel(x, demands) * this.alpha;
        /// <summary>
        /// AGV行走的时间成本
        /// </summary>
        /// <param name="x">该AGV的一个划分方案</param>
        /// <param name="agvIndex">AGV编号</param>
        /// <returns>成本，行走路劲</returns>
        public Tuple<double, int[]> CalculateT(BoolVector x, int agvIndex)
        {
            // Collects the set bits' location indices in ascending order; the route search works
            // on positions within this list.
            List<int> nodeIndex = new List<int>();
            for (int i = 0; i < x.Length; i++)
                if (x[i])
                    nodeIndex.Add(i);
            int[] NodeIndex = nodeIndex.ToArray();

            // The subproblem gets the full location table plus the selected indices as its stops.
            RectPathProblem rp = new RectPathProblem(this.locations, this.shelve_cols, this.shelve_rows, nodeIndex.ToArray());
            LocationD startLocation = this.pbs[agvIndex];
            TSAlg TsRP = new TSAlg(rp, this.shelve_cols, this.shelve_rows, startLocation, iters: 100);
            // The search's travel cost is divided by speed v to turn it into time.
            double cost = TsRP.Solve().Cost / this.v;
            int[] path = TsRP.Solve().Path;
            List<int> newPath = new List<int>();
            // The solver's path holds positions in the selected list, so each is mapped back to a
            // location index: with selected {2,5,7} and path [1,0,2] the result is [5,2,7].
            for (int i = 0; i < path.Length; i++)
                newPath.Add(NodeIndex[path[i]]);
            int[] p = newPath.ToArray();
            Tuple<double, int[]> t = new Tuple<double, int[]>(cost, p);
            return t;
        }

        /// <summary>
        /// 目标函数（单目标）
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public override double Evaluate(BoolVector x)
        {
            // Entries for AGVs with no selected location stay null, and createDetail and
            // findCollision skip null routes.
            int[][] path = new int[this.robot_num][];
            double[] pweights = new double[this.robot_num];
            for (int i = 0; i < this.robot_num; i++)
            {
                //取出该AGV的解
                BoolVector agvSol = x.SubVector(this.locations.Length, i * this.locations.Length);
                // An empty row gets no route and no penalty; AvoidC then reports 0 for it.
                if (!agvSol.AllZero())
                {
                    Tuple<double, int[]> t = CalculateT(agvSol, i);
                    path[i] = t.Item2;
                    //Np就是节点需求（即货物数量），Nf为超出载重量的货物数量
                    int Np = BoolVector.SumSel(agvSol, this.demands);
                    // Example: capacity 10 and selected demand 13 give Nf = 3 and, with the
                    // default weight, a penalty of 299997.
                    int Nf = Np - Capacity;
                    //超载惩罚
                    pweights[i] = Nf <= 0 ? 0 : PenalWeight * Nf;
                }
                else
                {
                    pweights[i] = 0;
                }
            }
            // Only the path from CalculateT is kept; the time part of the score comes from
            // AvoidC's schedule, which covers travel, service, return and any delays.
            var schedule = AvoidC(path);//调度方案
            double[] WaitTime = schedule.Item2;//每辆AGV的等待时间
            for (int i = 0; i < this.robot_num; i++)
            {
                // WaitTime[i] is AGV i's last timestamp, its finishing time after the return leg,
                // or 0 when it has no route.
                pweights[i] += WaitTime[i];
            }
            // The score is the maximum over AGVs, so only the slowest or most overloaded AGV sets
            // it.
            double maxCost = pweights.Max();
            return maxCost;
        }
        /// <summary>
        /// 避免所有AGV发生冲突
        /// </summary>
        /// <param name="allPath">路线节点数组</param>
        /// <returns>Item1是变更后的路线，Item2是每辆AGV的等待时间</returns>
        public Tuple<LocationD[][], double[]> AvoidC(int[][] allPath)
        {
            LocationD[][] dPath = new LocationD[robot_num][];
            double[][] dTime = new double[robot_num][];
            int[][] endTime = new int[robot_num][];//AGV每一段路径的结束时间
            double[] waitTime = new double[robot_num];//每辆AGV的等待时间
            // dPath and dTime hold one cell and timestamp per step; endTime holds, per AGV, the
            // entry index where each stop's service ends.
            var Detail = createDetail(allPath);
            dPath = Detail.Item1;
            dTime = Detail.Item2;
            endTime = Detail.Item3;

            List<LocationD> collision = new List<LocationD>();//在collision位置发生冲突
            List<List<int>> agvInCollision = new List<List<int>>();//在collision位置发生冲突的AGV
            List<List<int>> sequenceInCollision = new List<List<int>>();//该AGV在其路径中发生冲突的序列位置

            // Meetings are found once from the initial schedule; the list is not recomputed as
            // detours and delays change the routes.
            var Collision = findCollision(dPath, dTime);
            collision = Collision.Item1;
            agvInCollision = Collision.Item2;
            sequenceInCollision = Collision.Item3;

            // Each record gives the first two AGVs seen at that cell and time with their entry
            // indices; only those two are handled here.
            for (int i = 0; i < collision.Count(); i++)
            {
                // A record is skipped when the first AGV's recorded entry no longer matches the
                // recorded cell.
                if (dPath[agvInCollision[i][0]][sequenceInCollision[i][0]].X != collision[i].X ||
                dPath[agvInCollision[i][0]][sequenceInCollision[i][0]].Y != collision[i].Y)
                {
                    continue;
                }
                int agv1 = agvInCollision[i][0], agv2 = agvInCollision[i][1],
                    collisionSequence1 = sequenceInCollision[i][0], collisionSequence2 = sequenceInCollision[i][1];
                // For each AGV, searchRange picks a stop index from its endTime table using the
                // meeting entry; the coordinates below are that stop's shelf cell.
                int searchAgv1 = searchRange(0, allPath[agv1].Length-1, endTime[agv1].ToArray(), collisionSequence1);
                int searchAgv2 = searchRange(0, allPath[agv2].Length-1, endTime[agv2].ToArray(), collisionSequence2);
                double agv1CollisionPointX = dPath[agv1][endTime[agv1][searchAgv1]].X,
                       agv1CollisionPointY = dPath[agv1][endTime[agv1][searchAgv1]].Y,
                       agv2CollisionPointX = dPath[agv2][endTime[agv2][searchAgv2]].X,
                       agv2CollisionPointY = dPath[agv2][endTime[agv2][searchAgv2]].Y;//冲突点的坐标
                int backAgv;//需要掉头的AGV
                // Giving way: stops in the same column mean the one with the larger Y backs off,
                // the same row means a random pick, and otherwise the one with the smaller X backs
                // off.
                if (agv1CollisionPointX == agv2CollisionPointX)
                    backAgv = agv1CollisionPointY > agv2CollisionPointY ? agv1 : agv2;
                else if (agv1CollisionPointY == agv2CollisionPointY)
                    backAgv = agvInCollision[i][new Random(Guid.NewGuid().GetHashCode()).Next(0, 2)];
                else
                    backAgv = agv1CollisionPointX < agv2CollisionPointX ? agv1 : agv2;

                int holdAgv = backAgv == agv1 ? agv2 : agv1;//停泊的AGV
                int collisionPointIndex = backAgv == agv1 ? searchAgv1 : searchAgv2;//需要掉头的AGV在冲突位置的序列
                int previousPointIndex = backAgv == agv1 ? searchAgv1 - 1 : searchAgv2 - 1;

                // collisionNode is the back AGV's entry index at its chosen stop; backNode is the
                // previous stop's entry index, or 0, and bounds how far the search may step back.
                int collisionNode = endTime[backAgv][collisionPointIndex];//发生冲突的节点
                int backNode = previousPointIndex < 0 ? 0 : endTime[backAgv][previousPointIndex];

                int collisionSequence = sequenceInCollision[i][backAgv == agv1 ? 0 : 1];
                // The search starts at the meeting entry and tries earlier entries one at a time.
                int backNodeSequence = collisionSequence;

                List<LocationD> detourPath = new List<LocationD>();
                List<double> detourTime = new List<double>();
                // This loop steps backwards from the collision point, looking for an earlier cell
                // from which a detour can reach the collision node. The detour moves +Y first,
                // then +X, at 1/v time per cell.
                while (backNodeSequence > backNode)
                {
                    bool avoid = true;
                    backNodeSequence--;
                    detourPath.Clear();
                    detourTime.Clear();
                    // Candidates already in the stop's column are skipped.
                    if (dPath[backAgv][backNodeSequence].X == dPath[backAgv][collisionNode].X)
                    {
                        continue;
                    }
                    double auxiliaryX = dPath[backAgv][backNodeSequence].X,
                           auxiliaryY = dPath[backAgv][backNodeSequence].Y;
                    double auxiliaryTime = dTime[backAgv][backNodeSequence];
                    // The detour steps only in +Y then +X, so a candidate above or right of the
                    // stop gives fewer or no cells. Example: from (2,1) at time 4 to (4,3) with v
                    // = 2 gives (2,2),(2,3),(3,3),(4,3) at 4.5, 5, 5.5, 6.
                    while (auxiliaryY < dPath[backAgv][collisionNode].Y)
                    {
                        auxiliaryY += 1;
                        auxiliaryTime += 1.0 / v;
                        detourPath.Add(new LocationD(auxiliaryX, auxiliaryY));
                        detourTime.Add(auxiliaryTime);
                    }
                    while (auxiliaryX < dPath[backAgv][collisionNode].X)
                    {
                        auxiliaryX += 1;
                        auxiliaryTime += 1.0 / v;
                        detourPath.Add(new LocationD(auxiliaryX, auxiliaryY));
                        detourTime.Add(auxiliaryTime);
                    }
                    // Each detour cell is checked against every AGV except the two in this meeting
                    // for the same cell at exactly the same time; the inner scan stops once that
                    // AGV's times pass the detour time, relying on times not decreasing along a
                    // route.
                    for (int j = 0; j < detourPath.Count(); j++)
                    {
                        for (int robot = 0; robot < robot_num; robot++)
                        {
                            if(robot!=backAgv && robot!=holdAgv && dPath[robot] != null && avoid){
                                for (int node = 0; node < dPath[robot].Length; node++)
                                {
                                    if (dTime[robot][node] > detourTime[j])
                                        break;
                                    if (dPath[robot][node].X == detourPath[j].X && dPath[robot][node].Y == detourPath[j].Y && dTime[robot][node]==detourTime[j])
                                        avoid=false;
                                }
                            }
                        }
                        if(!avoid) break;
                    }
                    // A candidate that yields no detour cell is not a detour.
                    if (avoid && detourPath.Count > 0)
                    {
                        // The detour overwrites entries from the candidate index onward in place;
                        // the route keeps its length, and entries past the detour keep their cells
                        // and times.
                        for (int j = 0; j < detourPath.Count(); j++) 
                        {
                            dPath[backAgv][backNodeSequence + j].X = detourPath[j].X;
                            dPath[backAgv][backNodeSequence + j].Y = detourPath[j].Y;
                            dTime[backAgv][backNodeSequence + j] = detourTime[j];
                        }
                        break;
                    }
                }
                // Reached when no candidate between backNode and the meeting gave a usable detour.
                if (backNodeSequence <= backNode) 
                {
                    int wait, other;
                    // The AGV with the earlier finishing time waits; on equal finishing times agv2
                    // waits.
                    if (dTime[agv1].Last() < dTime[agv2].Last()) { wait = agv1; other = agv2; }
                    else { wait = agv2; other = agv1; }
                    int o = sequenceInCollision[i][other == agv1 ? 0 : 1];//另一辆AGV在冲突点的序列
                    // Every time from the waiting AGV's meeting entry to its end gets the same
                    // delay, as the test does not depend on j. Example: v = 2 and the other AGV's
                    // times 3.0 and 5.0 at o and o + 1 shift each time by 2.0 + 0.5 = 2.5.
                    for (int j = sequenceInCollision[i][wait == agv1 ? 0 : 1]; j < dPath[wait].Length; j++)
                    { //推迟等待的AGV的后续时间
                        // One step when the other AGV has moved off the point; else as long as it
                        // still stays there, plus one step.
                        if (collision[i].X != dPath[other][o].X && collision[i].Y != dPath[other][o].Y)
                            dTime[wait][j] += 1.0 / v;
                        else
                            dTime[wait][j] += (o + 1 < dTime[other].Length ? dTime[other][o + 1] - dTime[other][o] : 0) + 1.0 / v;
                    }
                }
            }
            // The value returned per AGV is its final timestamp, the whole finishing time
            // including delays, not only the waiting part; idle AGVs get 0.
            for (int i = 0; i < robot_num; i++)
            {
                if (dTime[i] != null)
                    waitTime[i] = dTime[i].Last();
                else
                    waitTime[i] = 0;
            }
            Tuple<LocationD[][], double[]> t = new Tuple<LocationD[][], double[]>(dPath, waitTime);
            return t;
        }
        /// <summary>
        /// 将节点转换为坐标以及转换为以移动单位计的时间,存储交接点的索引。
        /// </summary>
        /// <param name="allPath">路线节点数组</param>
        /// <returns>每辆AGV的路线，时间，交接点索引</returns>
        public Tuple<LocationD[][], double[][], int[][]> createDetail(int[][] allPath)
        {
            LocationD[][] dPath = new LocationD[robot_num][];
            double[][] dTime = new double[robot_num][];
            int[][] endTime = new int[robot_num][];
            for (int i = 0; i < robot_num; i++)
                if (allPath[i] != null)
                {
                    List<LocationD> pathList = new List<LocationD>();//从起点到终点的坐标
                    List<double> timeList = new List<double>();//从起点到每个节点的时间。
                    List<int> endTimeList = new List<int>();//每条路线中的交接点

                    // Each route starts at the AGV's start cell at time 0.
                    pathList.Add(new LocationD(pbs[i].X,pbs[i].Y));
                    timeList.Add(0);
                    for (int j = 0; j < allPath[i].Length; j++)
                    {
                        int gap = 0;//相邻节点之间的格子数
                        int node = allPath[i][j];//节点序号
                        int xDirection, yDirection;//从前一个节点到该节点运行的趋势（x轴正负方向）
                        // Direction is fixed before moving; when the coordinates already match,
                        // the loop below adds nothing and the -1 default goes unused.
                        if (locations[node].X > pathList.Last().X)
                            xDirection = 1;
                        else
                            xDirection = -1;
                        if (locations[node].Y > pathList.Last().Y)
                            yDirection = 1;
                        else
                            yDirection = -1;
                        // Moves go along X first, then Y, one cell per step at 1/v each. Example:
                        // from (1,1) to (3,2) with v = 2 adds (2,1),(3,1),(3,2) at 0.5, 1, 1.5.
                        while (pathList.Last().X != locations[node].X)
                        {
                            pathList.Add(new LocationD(pathList.Last().X + xDirection, pathList.Last().Y));
                            timeList.Add(timeList.Last() + 1.0 / v);
                            gap++;
                        }
                        while (pathList.Last().Y != locations[node].Y)
                        {
                            pathList.Add(new LocationD(pathList.Last().X, pathList.Last().Y + yDirection));
                            timeList.Add(timeList.Last() + 1.0 / v);
                            gap++;
                        }
                        //从节点到该节点完成任务的时间
                        // The AGV stays at the shelf while it works, so the entry repeats its cell.
                        pathList.Add(pathList.Last());
                        // Service time is demand times alpha, and this entry counts toward the
                        // stop's gap.
                        timeList.Add(timeList.Last() + demands[node] * this.alpha);
                        gap++;
                        // endTimeList holds the index of each stop's last entry, where its work
                        // ends. Moves of 3 and 4 cells give [4,9].
                        if (j != 0)
                            endTimeList.Add(endTimeList.Last() + gap);
                        else
                            endTimeList.Add(gap);
                    }

                    //从节点回到合适的起点的时间
                    while (pathList.Last().X != this.shelve_cols + 1)
                    {
                        // After the last stop the AGV steps +X to column shelve_cols + 1, then +Y
                        // to row shelve_rows + 1; these return entries are not listed in endTime.
                        pathList.Add(new LocationD(pathList.Last().X + 1, pathList.Last().Y));
                        timeList.Add(timeList.Last() + 1.0 / v);
                    }

                    while (pathList.Last().Y != this.shelve_rows + 1)
                    {
                        pathList.Add(new LocationD(pathList.Last().X, pathList.Last().Y + 1));
                        timeList.Add(timeList.Last() + 1.0 / v);
                    }
                    // AGVs with a null path keep null in all three arrays.
                    dPath[i] = pathList.ToArray();
                    dTime[i] = timeList.ToArray();
                    endTime[i] = endTimeList.ToArray();
                }
            Tuple<LocationD[][], double[][], int[][]> t = new Tuple<LocationD[][], double[][], int[][]>(dPath, dTime, endTime);
            return t;
        }

        /// <summary>
        /// 寻找冲突
        /// </summary>
        /// <param name="dPath">路线坐标</param>
        /// <param name="dTime">每个坐标经过的时间</param>
        /// <returns></returns>
        public Tuple<List<LocationD>, List<List<int>>, List<List<int>>> findCollision(LocationD[][] dPath, double[][] dTime)
        {
            List<LocationD> collision = new List<LocationD>();//在collision位置发生冲突
            List<List<int>> agvInCollision = new List<List<int>>();//在collision位置发生冲突的AGV
            List<List<int>> sequenceInCollision = new List<List<int>>();//该AGV在其路径中发生冲突的序列位置
            List<double> arrivalTime = new List<double>();
            for (int i = 0; i < robot_num; i++)
            {
                if (dPath[i] != null)
                {
                    // Every entry of every AGV is compared with every entry of every other AGV, so
                    // cost grows with the square of total route length; a meeting needs equal X,
                    // equal Y and exactly equal time.
                    for (int j = 0; j < dPath[i].Length; j++)
                    {
                        // aic and sic are built per entry j of AGV i and list that AGV first, then
                        // each other AGV that meets it, with the matching entry indices.
                        List<int> aic = new List<int>();
                        List<int> sic = new List<int>();
                        for (int i1 = 0; i1 < robot_num; i1++)
                        {
                            if (dPath[i1] != null)
                            {
                                if (i1 != i)
                                {
                                    for (int j1 = 0; j1 < dPath[i1].Length; j1++)
                                    {
                                        //若两个坐标、且时间相等即发生冲突
                                        if (dPath[i][j].X == dPath[i1][j1].X && dPath[i][j].Y == dPath[i1][j1].Y
                                            && dTime[i][j] == dTime[i1][j1])
                                        {
                                            // Contains keeps each AGV once per record, with the
                                            // index of its first match.
                                            if (!aic.Contains(i))
                                            {
                                                aic.Add(i);
                                                sic.Add(j);
                                            }
                                            if (!aic.Contains(i1))
                                            {
                                                aic.Add(i1);
                                                sic.Add(j1);
                                            }
                                            //去重
                                            if (!collision.Contains(dPath[i][j]))
                                            {
                                                // Records are deduplicated with collision.Contains
                                                // on the cell, with time playing no part; the stored
                                                // aic and sic are the same list objects, so AGVs
                                                // matched later for this entry are appended to them.
                                                collision.Add(dPath[i][j]);
                                                agvInCollision.Add(aic);
                                                sequenceInCollision.Add(sic);
                                                arrivalTime.Add(dTime[i][j]);
                                            }
                                        }
                                        else continue;
                                    }
                                }
                                else continue;
                            }
                        }
                    }
                }
            }
            Tuple<List<LocationD>, List<List<int>>, List<List<int>>> t
                = new Tuple<List<LocationD>, List<List<int>>, List<List<int>>>(collision, agvInCollision, sequenceInCollision);
            return t;
        }
        /// <summary>
        /// 二分查找
        /// </summary>
        /// <param name="low">数组低位</param>
        /// <param name="high">数组高位</param>
        /// <param name="path">数组</param>
        /// <param name="key">需要查找的值</param>
        /// <returns></returns>
        public int searchRange(int low, int high, int[] path, int key)
        {
            // Narrows the range while path[mid] > key moves high and otherwise low, then returns
            // high. With path [4,9,15]: key 6 gives 1, keys 9 and 10 give 2, key 2 gives 1. If
            // high <= low + 1 at the start, high returns unchanged.
            int mid = low + ((high - low) >> 1);
            while (high > low + 1)
            {
                if (path[mid] > key)
                    high = mid;
                else
                    low = mid;
                mid = low + ((high - low) >> 1);
            }
            return high;
        }
        /// <summary>
        /// 约束条件
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public override bool IsFeasible(BoolVector x)
        {
            // Returns false as soon as any AGV's selected demand exceeds capacity, the same
            // per-row test Evaluate turns into a penalty; rows within capacity, empty ones
            // included, pass.
            for (int i = 0; i < robot_num; i++)
            {
                //为AGV编码
                int agvIndex = i * this.locations.Length;
                //取出该AGV的解
                BoolVector sol = x.SubVector(this.locations.Length, agvIndex);
                int demandSum = BoolVector.SumSel(sol, this.demands);
                if (demandSum > capacity)
                    return false;
            }
            return true;
        }
    }
}
