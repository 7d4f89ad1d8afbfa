using System;

namespace DraneTor.EvoAlg
{
    // @titile ISolution
    /// <summary>
    /// Defines a solution of optimization problem
    /// </summary>
    /// <typeparam name="R">The type of the representation.</typeparam>
    public interface ISolution<R> : IComparable<ISolution<R>>
    {
        /// <summary>
        /// Fitness as computed by the problem's Evaluate.
        /// </summary>
        double Fit { get; set; }
        /// <summary>
        /// Representation the fitness was computed from; changing it without re-evaluating leaves
        /// Fit stale.
        /// </summary>
        R Content { get; set; }
    }

}
