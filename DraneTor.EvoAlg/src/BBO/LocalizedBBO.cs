/*
 * BBO over a neighbourhood graph. Each constructor installs a random-topology builder, and InitPop
 * fills a size-by-size link matrix with it before creating the population. Calculate, after
 * computing the global rates, adds per-member sums of neighbours' emigration rates through
 * ComputeSumNeighborProbs. LocalBlendBBOAlg adds the same Blend and Repair hooks as BlendBBOAlg.
 */
using System;

namespace DraneTor.EvoAlg.BBO
{
    public abstract class LocalBBOAlg<P, S, R, e> : BBOAlg<P, S, R, e>
        where P : IProblem<S, R>
        where S : VecSolution<R, e>, new()
        where R : IVector<e>, ICloneable<R>
    {

        public LocalBBOAlg() : base()
        {
            Name = "LocalBBO";
            FunSetToplogy = EAlg<P,S,R,e>.SetRandomTopology(Rand, 3);
        }

        public LocalBBOAlg(P problem, int seed = 0) : base(problem, seed)
        {
            Name = "LocalBBO";
            FunSetToplogy = EAlg<P, S, R, e>.SetRandomTopology(Rand, 3);
        }

        public override void InitPop()
        {
            linkMatrix = new bool[size, size];
            // If the builder was cleared after construction, this throws before any population is
            // created.
            if (FunSetToplogy == null)
                throw new ArgumentNullException("SetToplogy function have not been set");
            // The builder receives the fresh all-false matrix and its return value becomes the
            // link matrix.
            linkMatrix = FunSetToplogy(linkMatrix);
            base.InitPop();
        }

        public override void Calculate()
        {
            base.Calculate();
            // The selector returns each member's emigration rate, so this call must follow
            // base.Calculate, which refreshes emrs.
            ComputeSumNeighborProbs((s,i) => emrs[i]);
        }
    }

    public abstract class LocalBlendBBOAlg<P, S, R, e> : LocalBBOAlg<P, S, R, e>
        where P : IProblem<S, R>
        where S : VecSolution<R, e>, new()
        where R : IVector<e>, ICloneable<R>
    {
        public LocalBlendBBOAlg() : base()
        {
            Name = "LocalBlendBBO"; 
        }

        public LocalBlendBBOAlg(P problem, int seed = 0) : base(problem, seed)
        {
            Name = "LocalBlendBBO";
        }

        #region Abstract Methods

        public abstract e Blend(S sol1, S sol2, int d);

        public virtual void Repair(S sol, int index, int d, e olde) { }
        #endregion
    }
}
