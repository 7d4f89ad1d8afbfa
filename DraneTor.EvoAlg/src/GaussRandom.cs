/*
 * Makes NextDouble return standard normal draws by the polar rejection method: each accepted pair
 * yields two values, the second is kept in x for the next call, and phase says which of the two
 * steps comes next.
 */
namespace DraneTor.EvoAlg {
	using System;

	public class GaussRandom : Random {
		private double x;
		private int phase = 0;
    public GaussRandom(): base() { }
    public GaussRandom(int seed): base(seed) { }

		public override double NextDouble() {
      if (phase == 0) {
        double x1, x2, w, y1;
        // Resamples until the point lies strictly inside the unit circle and off the origin, where
        // Log(w)/w would not be finite.
        do {
          x1 = 2.0 * base.NextDouble() - 1.0; // from -1 to 1
          x2 = 2.0 * base.NextDouble() - 1.0;
          w = x1 * x1 + x2 * x2;
        } while (w >= 1 || w == 0.0);
        y1 = Math.Sqrt(-2 * Math.Log(w) / w);
        phase = 1;
        x = x1 * y1;
        return x2 * y1;
      } else {
        phase = 0;
        return x;
      }
    }
	}
}
