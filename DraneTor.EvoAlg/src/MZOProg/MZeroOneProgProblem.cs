/*
 * Holds a zero-one problem whose objective is the delegate Func over a BoolVector. Row, Col,
 * Dimension and Optimum are read-only views of protected fields that a subclass fills in.
 * Evaluate(S) stores Func's value in sol.Fit and returns it, and every vector counts as feasible
 * here.
 */
using System;

namespace DraneTor.EvoAlg.MZOProg
{
    public class MZeroOneProgProblem<S> : IProblem<S, BoolVector>
        where S : ISolution<BoolVector>
    {
        public string Name { get; set; }
        public Func<BoolVector, double> Func { get; set; }
        protected int row;
        protected int col;
        protected double? optimum;
        protected int dimension;

        #region properties
        public int Row { get { return row; } }
        public int Col { get { return col; } }
        public double? Optimum { get { return optimum; } }
        public int Dimension { get { return dimension; } }
        #endregion

        public override string ToString()
        {
            return Name;
        }
        public virtual double Evaluate(BoolVector x)
        {
            // Func must be assigned first, because invoking a null delegate throws
            // NullReferenceException.
            return Func(x);
        }

        public virtual double Evaluate(S sol)
        {
            sol.Fit = Func(sol.Content);
            return sol.Fit;
        }

        public virtual bool IsFeasible(BoolVector x)
        {
            return true;
        }
    }
}
