/*
 * Models a pickup-and-delivery routing problem made of points that hold orders, and orders that
 * link a pickup point to a delivery point with a ready time, a deadline and a profit.
 * OrderPathProblem scores a path of points against a time matrix, which is indexed by point ID.
 * OrderPathSolution holds such a path and edits it with swap moves. Some of those moves also move
 * orders between points, and they can lengthen or shorten the path array. Points and orders are
 * shared by reference between paths and solutions, so edits to a point's order list show up
 * wherever that point is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DraneTor.EvoAlg;
using DraneTor.EvoAlg.ZOProg;

namespace OrderPathTest {
    /// <summary>
    /// 订单点
    /// </summary>
    public class Point {
        /// <summary>
        /// 编号
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 该点上的订单列表
        /// </summary>
        public List<Order> Orders { get; set; }

        /// <summary>
        /// Orders is left null here, and both Clone and the evaluation loop dereference it.
        /// </summary>
        public Point(int id) {
            ID = id;
        }

        public Point(int id, List<Order> orders) {
            this.ID = id;
            this.Orders = orders;
        }

        /// <summary>
        /// 克隆对象
        /// </summary>
        /// <returns></returns>
        public Point Clone() {
            // The copy gets its own list that holds the same Order objects, so adding or removing
            // orders on the copy leaves the source point's list unchanged.
            List<Order> orders = new List<Order>();
            foreach (Order order in Orders) {
                orders.Add(order);
            }
            return new Point(ID, orders);
        }
    };

    /// <summary>
    /// 订单类
    /// </summary>
    public class Order {
        /// <summary>
        /// 取货点
        /// </summary>
        public Point PickPoint { get; set; }

        /// <summary>
        /// 送货点
        /// </summary>
        public Point SendPoint { get; set; }

        /// <summary>
        /// 最晚送达时间
        /// </summary>
        public int Deadline { get; set; }

        /// <summary>
        /// 该订单的收益
        /// </summary>
        public double Profit { get; set; }

        /// <summary>
        /// 必须在该时间之后才可取送
        /// </summary>
        public double ReadyTime { get; set; }

        public Order(Point pickpoint, Point sendpoint, int deadline, double profit, double readytime) {
            this.PickPoint = pickpoint;
            this.SendPoint = sendpoint;
            this.Deadline = deadline;
            this.Profit = profit;
            this.ReadyTime = readytime;
        }
    }

    /// <summary>
    /// 订单路径问题
    /// </summary>
    public class OrderPathProblem
    {
        /// <summary>
        /// 时间距离矩阵
        /// </summary>
        double[,] Matrix;

        /// <summary>
        /// 时间距离矩阵
        /// </summary>
        public double[,] CostMatrix {
            // The stored array itself is returned, not a copy.
            get { return Matrix; }
        }

        /// <summary>
        /// 取货点集合
        /// </summary>
        public List<Point> PickPoints { get; set; }

        /// <summary>
        /// 送货点集合
        /// </summary>
        public List<Point> SendPoints { get; set; }

        /// <summary>
        /// 点集合
        /// </summary>
        public Point[] Points { get; set; }

        /// <summary>
        /// 订单集合
        /// </summary>
        public Order[] Orders { get; set; }

        /// <summary>
        /// 问题规模
        /// </summary>
        int dimension;

        /// <summary>
        /// 问题规模
        /// </summary>
        public int Dimension {
            get { return dimension; }
        }

        /// <summary>
        /// PickPoints and SendPoints are not set here; Evaluate and Clone(Point[]) call
        /// PickPoints.Contains, so it must be assigned before them.
        /// </summary>
        public OrderPathProblem(double[,] matrix, Point[] points, Order[] orders) {
            this.Points = points;
            this.Orders = orders;
            this.dimension = points.Length;

            this.Matrix = matrix;
        }

        /// <summary>
        /// Walks the path from its first point, adding travel time and handling every later point
        /// as either a pickup or a delivery. It returns {profit per unit time, total profit, total
        /// time}. A path with a single point has time 0, which gives 0/0 in the first element.
        /// </summary>
        public double[] Evaluate(Point[] path) {
            int serveOrderNum = 0;
            double time = 0;
            double cumprofit = 0.0;
            List<Order> servingOrders = new List<Order>();

            //评测订单路径
            for (int i = 0; i < path.Length - 1; i++) {
                // path[0] only serves as the starting point; it contributes travel time but is
                // never treated as a pickup or delivery.
                time += Matrix[path[i].ID, path[i + 1].ID];
                Point point = path[i + 1];
                // Any point not in PickPoints, by reference, is handled as a delivery point.
                if (PickPoints.Contains(point))        //取货点
                {
                    serveOrderNum += point.Orders.Count;
                    foreach (Order order in point.Orders)   //取订单，时间判断
                    {
                        // The vehicle waits for each picked order's ready time. For example,
                        // arriving at 12 with a ready time of 15 sets time to 15.
                        time = Math.Max(time, order.ReadyTime);
                        servingOrders.Add(order);
                    }
                }
                else                          //送货点
                {
                    // The loop runs backwards so that RemoveAt does not shift entries still to be
                    // checked. Every carried order whose delivery point ID matches is completed
                    // here.
                    for (int j = servingOrders.Count - 1; j >= 0; j--) {
                        if (servingOrders[j].SendPoint.ID == point.ID)     //完成订单
                        {
                            // Profit is paid in tiers of lateness. With a deadline of 30 and a
                            // profit of 10, arriving at 30 earns 10, at 35 earns 7, at 45 earns 5
                            // and at 55 earns 3.
                            if (time <= servingOrders[j].Deadline)
                                cumprofit += servingOrders[j].Profit;
                            else if (time <= servingOrders[j].Deadline + 10)   //延迟10分钟
                                cumprofit += 0.7 * servingOrders[j].Profit;
                            else if (time <= servingOrders[j].Deadline + 20)
                                cumprofit += 0.5 * servingOrders[j].Profit;
                            else
                                cumprofit += 0.3 * servingOrders[j].Profit;
                            servingOrders.RemoveAt(j);
                        }
                    }
                }
            }

            // serveOrderNum counts picked-up orders, whether or not they were delivered; meeting
            // both limits adds that count to the profit.
            if (time <= 60 && serveOrderNum >= 16)  //完成要求的订单个数
            {
                cumprofit += serveOrderNum;
            }
            return new double[] { cumprofit / time, cumprofit, time };
        }

        //生成点的副本，订单对象指向原对象
        public Point[] Clone(Point[] path) {
            // Pickup points are reused as they are, while every other point gets a copy with its
            // own order list. Order-list changes on the copy's delivery points then leave the
            // source path's points untouched.
            List<Point> points = new List<Point>();
            foreach (Point point in path) {
                if (this.PickPoints.Contains(point))     //取货点
                {
                    points.Add(point);
                }
                else                        //送货点
                {
                    points.Add(point.Clone());
                }
            }
            return points.ToArray();
        }
    }

    /// <summary>
    /// 订单路径问题解
    /// </summary>
    public class OrderPathSolution {
        private bool[] x;
        Point[] path;

        public bool[] X {
            get { return x; }
            set { x = value; }
        }

        /// <summary>
        /// 解
        /// </summary>
        public Point[] Path {
            get { return path; }
            set { path = value; }
        }

        double fit;
        double win;
        double cost;

        /// <summary>
        /// 解适应度
        /// </summary>
        public double Fit {
            get { return fit; }
            internal set { fit = value; }
        }

        /// <summary>
        /// 解的收益
        /// </summary>
        public double Win {
            get { return win; }
            internal set { win = value; }
        }

        /// <summary>
        /// 解的消耗时间
        /// </summary>
        public double Cost {
            get { return cost; }
            internal set { cost = value; }
        }

        /// <summary>
        /// 用点序列构造解
        /// </summary>
        /// <param name="points">点序列</param>
        public OrderPathSolution(IEnumerable<Point> points) {
            // ToArray gives the solution its own array, so swaps do not reorder the caller's
            // sequence; the Point objects are still shared.
            path = points.ToArray();
        }

        //交换两个位置
        public void Swap(int i1, int i2) {
            // Only the two positions are exchanged; indexes are not checked and no orders move.
            Point temp = this.path[i1];
            this.path[i1] = this.path[i2];
            this.path[i2] = temp;
        }

        //交换两个送货点
        public bool SwapInterSendPoints(int i1, int i2) {
            Point temp = this.path[i1];
            this.path[i1] = this.path[i2];
            this.path[i2] = temp;
            return true;
        }

        //交换送货点  i在k的前面  ，i<k
        public bool SwapIntraSendPoints(int i1, int i2, int k) {
            // The refusal depends only on the point at i2 and the point at k. If any order at i2
            // is picked up at the point at k, nothing changes and false is returned; otherwise i1
            // and i2 are swapped.
            Point p1 = path[i2];
            foreach (Order o1 in p1.Orders)       //送货点k不能在送货点i和k之间
            {
                if (o1.PickPoint.ID == path[k].ID)
                {
                    return false;
                }
            }

            Point temp = this.path[i1];
            this.path[i1] = this.path[i2];
            this.path[i2] = temp;
            return true;
        }

        //交换取货点  k1在k2的前面  ，k1<k2
        public bool SwapPickPoints(int k1, int k2) {
            Point temp = path[k1];
            path[k1] = path[k2];
            path[k2] = temp;
            return true;
        }

        //交换送货点  i在k的前面  ，i<k
        public bool SwapSendPickPoints(int i, int k) {
            // The swap comes first, so below path[i] is the point that was at k and path[k] is the
            // point that was at i.
            Point temp1 = path[i];
            path[i] = path[k];
            path[k] = temp1;

            //判断是否需要移动订单
            bool ordersMoved = false;
            // Orders at the new path[i] that are delivered to the new path[k]'s ID are added to
            // that point's list. This changes a list that any other path sharing the point also
            // sees.
            foreach (Order order2 in path[i].Orders) {
                if (order2.SendPoint.ID == path[k].ID) {
                    path[k].Orders.Add(order2);
                    ordersMoved = true;
                }
            }

            if (ordersMoved) {
                //交换后，原始位置k的订单全后置，循环删除原始位置k
                List<int> indexs = new List<int>();
                // Later points that share path[k]'s ID lose every order now listed at path[k]; any
                // point left with no orders is marked for removal.
                for (int l = k + 1; l < path.Length; l++) {
                    if (path[l].ID == path[k].ID) {
                        // Except compares orders by reference, since Order does not override
                        // equality, and it also drops duplicates.
                        path[l].Orders = path[l].Orders.Except(path[k].Orders).ToList();

                        if (path[l].Orders.Count == 0) {
                            indexs.Add(l);
                        }
                    }
                }
                if (indexs.Count != 0) {
                    //数组删除元素
                    List<Point> points = path.ToList();
                    for (int h = 0; h < indexs.Count; h++) {
                        // The indexes were collected in ascending order, so each earlier removal
                        // shifts the rest down by one. For example, {5, 8} removes 5 and then 7.
                        points.RemoveAt(indexs[h] - h);
                    }
                    // The path can get shorter here, so indexes held by the caller may no longer
                    // point to the same points.
                    path = points.ToArray();
                }
            }

            return true;
        }

        //交换送货点k到取货点i，之后  i<k
        public bool SwapPickSendPoints(int k, int i) {
            //判断从k到i是否会造成订单分离
            Point point = path[i];
            // count is how many orders at point i are picked up at the point at k: zero means a
            // plain swap, some means a split, and all means the move is refused.
            int count = 0;
            for (int j = 0; j < point.Orders.Count; j++) {
                if (point.Orders[j].PickPoint.ID == path[k].ID) {
                    count++;
                }
            }
            if (count == 0)          //没有分离，i和k真接交换
            {
                Point temp = path[i];
                path[i] = path[k];
                path[k] = temp;
                return true;
            } else if (count < point.Orders.Count)
                //订单部分分离,i和k真接交换,注意path[i].Order=path[k].Order的情况
                //i-1、i点的空订单清除
                //k点添加空订单，然后清除对应原始订单
            {
                List<Point> points = path.ToList<Point>();
                // The clone keeps only the orders of point i that are not also listed at point k,
                // and it is inserted at index k. This pushes the old path[k] to k + 1 and makes
                // the path one element longer.
                Point spoint = path[i].Clone();                  //i点的空订单
                spoint.Orders = spoint.Orders.Except(path[k].Orders).ToList();     //i点的空订单
                points.Insert(k, spoint);

                this.path = points.ToArray();

                // path now refers to the lengthened array, and the orders given to the inserted
                // copy are removed from the point at i + 1.
                path[i + 1].Orders = path[i + 1].Orders.Except(spoint.Orders).ToList();     //去掉k前的空订单

                return true;
            } else {
                // Every order at point i is picked up at k, so the path is left as it was.
                return false;
            }
        }

        /// <summary>
        /// 克隆解
        /// </summary>
        /// <returns></returns>
        public OrderPathSolution Clone() {
            // The new solution gets its own array but shares the Point objects; order-list edits
            // made through either solution show in both.
            return new OrderPathSolution(path) {
                Fit = this.fit, Win = this.win, Cost = this.cost
            };
        }

        /// <summary>
        /// 克隆解
        /// </summary>
        /// <returns></returns>
        public OrderPathSolution Clone(Point[] path) {
            // The given path is used in place of this solution's path, while the fitness, profit
            // and time values are copied unchanged and not recomputed.
            return new OrderPathSolution(path) {
                Fit = this.fit, Win = this.win, Cost = this.cost
            };
        }
    }
}
