using System;

namespace DraneTor.EvoAlg
{
    /// <summary>
    /// Cauchy distribution with location parameter alpha and scale parameter beta
    /// </summary>
    public class CauchyRandom : Random
    {
        private double alpha = 0;
        private double beta = 1;

        public override double NextDouble()
        {
            // base.NextDouble() lies in [0, 1), so the angle lies in [−π/2, π/2). Its tangent is a
            // standard Cauchy sample; alpha shifts it and beta scales it.
            return alpha + beta * Math.Tan(Math.PI * (base.NextDouble() - 0.5));
        }
    }
}
