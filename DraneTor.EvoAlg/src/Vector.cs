/*
 * Wraps a double array as a fixed-length vector with element-wise arithmetic, statistics, slicing,
 * sorting and random creation. The constructors taking an array or sequence, and Clone, copy their
 * input, while the private constructor, the double[] conversions, the slices and the factories set
 * or expose the array directly. The arithmetic operators copy the left operand and write into the
 * copy; equality compares elements exactly and hashing follows the elements.
 */
namespace DraneTor.EvoAlg {
	using System;
	using System.Linq;
    using System.Collections;
    using System.Collections.Generic;
    using System.Text;

    /// <summary>
    /// Vector class.
    /// </summary>
    public class Vector : IVector<double>, ICloneable<Vector> {
        /// <summary>
        /// Backing storage; its length is the vector's length.
        /// </summary>
        internal double[] values;
        /// <summary>
        /// One generator for every CreateRandom call, so calls close together differ.
        /// </summary>
        static readonly Random random = new Random();

        #region Indexer and Properties
        /// <summary>
        /// Get the length of this vector
        /// </summary>
        public int Length {
            get { return this.values.Length; }
        }

        /// <summary>
        /// Indexer
        /// </summary>
        /// <param name="index">The index of the element</param>
        /// <returns>The element at the specified index of this vector.</returns>
        public double this[int index] {
            get { return values[index]; }
            set { values[index] = value; }
        }
        #endregion
        #region Constructors
        private Vector() { }
        public Vector(int length) {
            values = new double[length];
        }
        public Vector(double[] values) {
            this.values = values.ToArray(); // Copy the array
        }
        public Vector(IEnumerable<double> values) {
            this.values = values.ToArray(); // Copy the array
        }
        #endregion
        #region Object Methods
        /// <summary>
        /// Each element is written with two decimals, so [1.234, 5] prints as [1.23,5.00]; an empty
        /// vector gives [].
        /// </summary>
        public override string ToString() {
            StringBuilder s = new StringBuilder("[");
            for (int i = 0; i < values.Length; i++) {
                s.Append(string.Format("{0:F2}", values[i]));
                s.Append(',');
            }
            if (s.Length > 1) s[s.Length - 1] = ']';
            else s.Append(']');
            return s.ToString();
        }

        public override bool Equals(object obj) {
            var v = obj as Vector;
            // Casting to object compares references, since the overloaded == reads both arrays and
            // would throw on null.
            return (object)v != null && (this == v);
        }
        public override int GetHashCode() {
            return StructuralComparisons.StructuralEqualityComparer.GetHashCode(values);
        }
        #endregion
        #region ICollection<T> Methods
        public IEnumerator<double> GetEnumerator() {
            for (int i = 0; i < values.Length; i++)
                yield return values[i];
        }
        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }
        #endregion
        #region Useful Methods
        /// <param name="v">The value to search.</param>
        /// <returns>the lowest index of occurrence of value v. return -1 if not found.</returns>
        public int IndexOf(double v) {
            // Exact comparison: a value that differs only in its last bits is not found, and NaN
            // never matches, so IndexOf(double.NaN) is -1.
            for (int i = 0; i < values.Length; i++)
                if (values[i] == v)
                    return i;
            return -1;
        }
        /// <returns>The maximum element.</returns>
        public double Max() {
            // LINQ Max and Min throw InvalidOperationException on an empty vector.
            return values.Max();
        }
        /// <returns>The minimum element.</returns>
        public double Min() {
            return values.Min();
        }
        /// <returns>The index of minimum element.</returns>
        public int IndexofMin() {
            // Ties keep the first index; an empty vector returns 0, which is not a valid index.
            int k = 0;
            for (int i = 1; i < values.Length; i++)
                if (values[i] < values[k])
                    k = i;
            return k;
        }
        /// <returns>The index of maximum element.</returns>
        public int IndexofMax() {
            int k = 0;
            for (int i = 1; i < values.Length; i++)
                if (values[i] > values[k])
                    k = i;
            return k;
        }
        /// <returns>The sum of all elements.</returns>
        public double Sum() {
            double s = 0;
            for (int i = 0; i < values.Length; i++) {
                s += values[i];
            }
            return s;
        }
        /// <returns>The product of all elements.</returns>
        public double Prod() {
            // Starts at 1, so an empty vector's product is 1.
            double p = 1;
            for (int i = 0; i < values.Length; i++) {
                p *= values[i];
            }
            return p;
        }

        public double Norm() {
            double s = 0;
            for (int i = 0; i < values.Length; i++) {
                s += values[i] * values[i];
            }
            return Math.Sqrt(s);
        }

        /// <summary>
        /// Convert the vector content to string
        /// </summary>
        /// <returns>The vector format is like 1.234,0.961,0.333,</returns>
        public string ToArrayString() {
            StringBuilder s = new StringBuilder(); // pure values with , as separator
            for (int i = 0; i < values.Length; i++) {
                // Three decimals per element, so 0.9614 is written 0.961.
                s.Append(string.Format("{0:F3}", values[i]));
                s.Append(',');
            }
            return s.ToString();
        }

        public void Sort() {
            // Sorts the backing array in place, ascending.
            Array.Sort(values);
        }
        #endregion
        #region ICloneable<Vector> Methods
        public Vector Clone() {
            // The constructor copies the array, so the clone is independent.
            return new Vector(values);
        }
        #endregion
        #region Sub Vector
        /// <summary>
        /// Copies the first len elements; len beyond Length throws IndexOutOfRangeException.
        /// </summary>
        public Vector SubVector(int len) {
            double[] ss = new double[len];
            for (int i = 0; i < len; i++) {
                ss[i] = values[i];
            }
            return new Vector(){values = ss};
        }
        /// <summary>
        /// Start index comes first here, then the length: [1,2,3,4].SubVector(1, 2) gives [2,3].
        /// </summary>
        public Vector SubVector(int index, int len) {
            double[] ss = new double[len];
            for (int i = 0; i < len; i++) {
                ss[i] = values[index + i];
            }
            return new Vector(){values = ss};
        }
        public Vector SubVectorFrom(int index) {
            // Takes every element from index to the end; index equal to Length gives an empty
            // vector.
            int len = values.Length - index;
            return SubVector(index, len);
        }
        #endregion

        #region Operators
        /// <summary>
        /// Both operands must be non-null; elements are compared with !=, so a vector holding NaN
        /// is never == to anything, itself included.
        /// </summary>
        public static bool operator ==(Vector v1, Vector v2) {
            if (v1.values.Length != v2.values.Length)
                return false;
            for (int i = 0; i < v1.values.Length; i++)
                if (v1.values[i] != v2.values[i])
                    return false;
            return true;
        }
        public static bool operator !=(Vector v1, Vector v2) {
            return !(v1 == v2);
        }

        public static Vector operator +(Vector v1, Vector v2) {
            // Only checks that v2 is at least as long as v1; the result has v1's length and v2's
            // extra elements are ignored, so [1,2] - [1,1,1] gives [0,1]. The same holds for
            // element-wise *.
            if (v1.values.Length > v2.values.Length)
                throw new ArgumentException("Vector lengthes do not match");
            var ss = new Vector(v1.values);
            for (int i = 0; i < v1.values.Length; i++)
                ss.values[i] += v2.values[i];
            return ss;
        }
        public static Vector operator -(Vector v1, Vector v2) {
            if (v1.values.Length > v2.values.Length)
                throw new ArgumentException("Vector lengthes do not match");
            var ss = new Vector(v1.values);
            for (int i = 0; i < v1.values.Length; i++)
                ss.values[i] -= v2.values[i];
            return ss;
        }
        public static Vector operator *(Vector v1, double a) {
            var ss = new Vector(v1.values);
            for (int i = 0; i < v1.values.Length; i++)
                ss.values[i] *= a;
            return ss;
        }
        public static Vector operator *(double a, Vector v1) {
            return v1 * a;
        }
        public static Vector operator *(Vector v1, Vector v2) {
            if (v1.values.Length > v2.values.Length)
                throw new ArgumentException("Vector lengthes do not match");
            var ss = new Vector(v1.values);
            for (int i = 0; i < v1.values.Length; i++)
                ss.values[i] *= v2.values[i];
            return ss;
        }
        public static double Dot(Vector v1, Vector v2) {
            // Dot, unlike the operators, demands equal lengths.
            if (v1.values.Length != v2.values.Length)
                throw new ArgumentException("Inequal lengthes");
            double s = 0;
            for (int i = 0; i < v1.values.Length; i++)
                s += (v1.values[i] * v2.values[i]);
            return s;
        }

        /// <summary>
        /// Wraps the array without copying, so writes through either the array or the vector show
        /// in both.
        /// </summary>
        public static implicit operator Vector(double[] array) {
            Vector v = new Vector();
            v.values = array;
            return v;
        }
        public static explicit operator double[] (Vector v) {
            // Returns the backing array itself.
            return v.values;
        }
        #endregion

        #region Static Factories
        public static Vector Create(int len, double d = 0.0) {
            var v = new Vector();
            v.values = new double[len];
            // New arrays start zeroed, so filling is skipped for 0.0.
            if (d != 0.0) {
                for (int i = 0; i < len; i++)
                    v.values[i] = d;
            }
            return v;
        }

        /// <summary>
        /// Create a vector with elements are random variables.
        /// </summary>
        /// <param name="len">Length of the vector</param>
        /// <param name="lower">Lower bound of the random number, sampled from [lower, upper).</param>
        /// <param name="upper">Upper bound of the random number, sampled from [lower, upper).</param>
        /// <returns></returns>
        public static Vector CreateRandom(int len, double lower = 0.0, double upper = 1.0) {
            // Draws from the shared generator, so results cannot be reproduced from a seed.
            Random r = random;
            var v = new Vector();
            v.values = new double[len];
            for (int i = 0; i < len; i++) {
                // NextDouble lies in [0,1), so each element lies in [lower, upper); with lower 2
                // and upper 4, a draw of 0.25 gives 2.5.
                v.values[i] = lower + (r.NextDouble() * (upper - lower));
            }
            return v;
        }
        #endregion
    }
}
