/*
 * Wraps an int array as a fixed-length vector with element-wise arithmetic, statistics and
 * conversions to and from Vector and int[]. The constructors taking an array or sequence, and
 * Clone, copy their input, while the private constructor, the int[] conversions, SubVector and the
 * factories set or expose the array directly, so those instances share storage with the caller.
 * The arithmetic operators copy the left operand and write into the copy, leaving both inputs
 * unchanged; equality and hashing both look at the elements, so equal vectors hash alike.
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
    public class IntVector : IVector<int>, ICloneable<IntVector> {
        /// <summary>
        /// Backing storage; its length is the vector's length.
        /// </summary>
        internal int[] values;

        #region Indexer and Properties
        /// <summary>
        /// Get the length of this vector
        /// </summary>
        public int Length {
            get { return values.Length; }
        }

        /// <summary>
        /// Indexer
        /// </summary>
        /// <param name="index">The index of the element</param>
        /// <returns>The element at the specified index of this vector.</returns>
        public int this[int index] {
            get { return values[index]; }
            set { values[index] = value; }
        }
        #endregion
        #region Constructors
        private IntVector() { }
        public IntVector(int length) {
            values = new int[length];
        }
        public IntVector(int[] values) {
            this.values = values.ToArray(); // Copy the array
        }
        public IntVector(IEnumerable<int> values) {
            this.values = values.ToArray(); // Copy the array
        }
        #endregion
        #region Object Methods
        /// <summary>
        /// Produces a bracketed list such as [1,9,3]: the last comma is overwritten by the closing
        /// bracket, and an empty vector gives [].
        /// </summary>
        public override string ToString() {
            StringBuilder s = new StringBuilder("[");
            for (int i = 0; i < values.Length; i++) {
                s.Append(values[i]);
                s.Append(',');
            }
            if (s.Length > 1) s[s.Length - 1] = ']';
            else s.Append(']');
            return s.ToString();
        }
        /// <summary>
        /// For inputing the vector to programs.
        /// </summary>
        /// <returns>The vector format is like 1,9,3,</returns>
        public string ToArrayString() {
            // An empty vector gives an empty string.
            StringBuilder s = new StringBuilder(); // pure values with , as separator
            for (int i = 0; i < values.Length; i++) {
                s.Append(values[i]);
                s.Append(',');
            }
            return s.ToString();
        }

        public override bool Equals(object obj) {
            var v = obj as IntVector;
            // Casting to object compares references, since the overloaded == reads both arrays and
            // would throw on null.
            return (object)v != null && (this == v);
        }
        public override int GetHashCode() {
            // Hashes element by element so that vectors equal under == share a hash code.
            return StructuralComparisons.StructuralEqualityComparer.GetHashCode(values);
        }
        #endregion
        #region ICollection<T> Methods
        public IEnumerator<int> GetEnumerator() {
            for (int i = 0; i < values.Length; i++)
                yield return values[i];
        }
        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }
        #endregion
        #region ICloneable<IntVector> Methods
        public IntVector Clone() {
            // The constructor copies the array, so the clone can change without touching this
            // vector.
            return new IntVector(values);
        }
        #endregion
        #region Useful Methods
        /// <param name="v">The value to search.</param>
        /// <returns>the lowest index of occurrence of value v. return -1 if not found.</returns>
        public int IndexOf(int v) {
            for (int i = 0; i < values.Length; i++)
                if (values[i] == v)
                    return i;
            return -1;
        }
        /// <returns>The maximum element.</returns>
        public int Max() {
            // LINQ Max and Min throw InvalidOperationException on an empty vector.
            return values.Max();
        }
        /// <returns>The minimum element.</returns>
        public int Min() {
            return values.Min();
        }
        /// <returns>The index of minimum element.</returns>
        public int IndexofMin() {
            // Strict comparison keeps the first of tied minima: [4,1,1] gives 1. An empty vector
            // returns 0, which is not a valid index.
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
        public int Sum() {
            // In the default unchecked context int addition wraps on overflow; an empty vector
            // sums to 0.
            int s = 0;
            for (int i = 0; i < values.Length; i++) {
                s += values[i];
            }
            return s;
        }
        /// <returns>The product of all elements.</returns>
        public int Prod() {
            // Starts at 1, so an empty vector's product is 1; overflow wraps as in Sum.
            int p = 1;
            for (int i = 0; i < values.Length; i++) {
                p *= values[i];
            }
            return p;
        }

        public double Norm() {
            double s = 0;
            for (int i = 0; i < values.Length; i++) {
                // Each element is widened to double before squaring, so 50000 squared gives 2.5e9
                // instead of overflowing int.
                s += (double)values[i] * values[i];
            }
            return Math.Sqrt(s);
        }

        /// <summary>
        /// Copies len elements starting at index: for [5,6,7,8], SubVector(2, 1) gives [6,7].
        /// Reading past the end throws IndexOutOfRangeException. Length comes first here, the
        /// reverse of Vector.SubVector.
        /// </summary>
        public IntVector SubVector(int len, int index = 0) {
            int[] ss = new int[len];
            for (int i = 0; i < len; i++) {
                ss[i] = values[index + i];
            }
            return new IntVector(){values = ss};
        }
        #endregion

        #region Operators
        /// <summary>
        /// Both operands must be non-null, since each one's array is read; vectors of different
        /// length are never equal.
        /// </summary>
        public static bool operator ==(IntVector v1, IntVector v2) {
            if (v1.values.Length != v2.values.Length)
                return false;
            for (int i = 0; i < v1.values.Length; i++)
                if (v1.values[i] != v2.values[i])
                    return false;
            return true;
        }
        public static bool operator !=(IntVector v1, IntVector v2) {
            return !(v1 == v2);
        }

        public static IntVector operator +(IntVector v1, IntVector v2) {
            // Only checks that v2 is at least as long as v1; the result has v1's length and v2's
            // extra elements are ignored, so [1,2] + [10,20,30] gives [11,22]. The same rule holds
            // for - and element-wise *.
            if (v1.values.Length > v2.values.Length)
                throw new ArgumentException("Vector lengthes do not match");
            var ss = new IntVector(v1.values);
            for (int i = 0; i < v1.values.Length; i++)
                ss.values[i] += v2.values[i];
            return ss;
        }
        public static IntVector operator -(IntVector v1, IntVector v2) {
            if (v1.values.Length > v2.values.Length)
                throw new ArgumentException("Vector lengthes do not match");
            var ss = new IntVector(v1.values);
            for (int i = 0; i < v1.values.Length; i++)
                ss.values[i] -= v2.values[i];
            return ss;
        }
        public static IntVector operator *(IntVector v1, int a) {
            var ss = new IntVector(v1.values);
            for (int i = 0; i < v1.values.Length; i++)
                ss.values[i] *= a;
            return ss;
        }
        public static IntVector operator *(int a, IntVector v1) {
            return v1 * a;
        }
        public static IntVector operator *(IntVector v1, double a) {
            var ss = new IntVector(v1.values);
            for (int i = 0; i < v1.values.Length; i++)
                ss.values[i] = (int)Math.Round(ss.values[i] * a);
            return ss;
        }
        public static IntVector operator *(double a, IntVector v1) {
            return v1 * a;
        }
        public static IntVector operator *(IntVector v1, IntVector v2) {
            if (v1.values.Length > v2.values.Length)
                throw new ArgumentException("Vector lengthes do not match");
            var ss = new IntVector(v1.values);
            for (int i = 0; i < v1.values.Length; i++)
                ss.values[i] *= v2.values[i];
            return ss;
        }
        public static double Dot(IntVector v1, IntVector v2) {
            // Unlike the operators, Dot demands equal lengths; products are summed in double so
            // they cannot overflow int.
            if (v1.values.Length != v2.values.Length)
                throw new ArgumentException("Inequal lengthes");
            double s = 0;
            for (int i = 0; i < v1.values.Length; i++)
                s += ((double)v1.values[i] * v2.values[i]);
            return s;
        }

        /// <summary>
        /// Wraps the array without copying, so later writes to the array show in the vector and the
        /// other way round.
        /// </summary>
        public static implicit operator IntVector(int[] array) {
            return new IntVector(){values = array};
        }
        public static explicit operator IntVector(Vector vec) {
            int[] v = new int[vec.Length];
            for (int i = 0; i < vec.Length; i++)
                v[i] = (int)vec[i];
            return new IntVector(){values = v};
        }
        public static explicit operator int[] (IntVector v) {
            // Returns the backing array itself, so changes through it alter this vector.
            return v.values;
        }
        public static explicit operator Vector(IntVector vec) {
            double[] v = new double[vec.Length];
            for (int i = 0; i < vec.Length; i++)
                v[i] = vec[i];
            return new Vector(v);
        }
        #endregion

        #region Static Factories
        public static IntVector Create(int len, int value = 0) {
            var v = new IntVector();
            v.values = new int[len];
            // New arrays start zeroed, so the fill loop runs only for a non-zero value.
            if (value != 0) {
                for (int i = 0; i < len; i++)
                    v.values[i] = value;
            }
            return v;
        }
        public static IntVector CreateSeq(int from, int to) {
            var v = new IntVector();
            // Covers from up to but not including to: CreateSeq(2, 5) gives [2,3,4], and to equal
            // to from gives an empty vector.
            v.values = new int[to - from];
            for (int i = 0; i < v.values.Length; i++)
                v.values[i] = from + i;
            return v;
        }

        /// <summary>
        /// Create a vector with elements are random variables.
        /// </summary>
        /// <param name="rand">Random number generator</param>
        /// <param name="len">Length of the vector</param>
        /// <param name="lower">Lower bound of the random number, sampled from [lower, upper).</param>
        /// <param name="upper">Upper bound of the random number, sampled from [lower, upper).</param>
        /// <returns></returns>
        public static IntVector CreateRandom(Random rand, int len, int lower = 0, int upper = 100) {
            var v = new IntVector();
            v.values = new int[len];
            for (int i = 0; i < len; i++) {
                // Random.Next never returns upper itself; lower equal to upper always yields
                // lower, and lower above upper throws ArgumentOutOfRangeException.
                v.values[i] = rand.Next(lower, upper);
            }
            return v;
        }
        #endregion
    }
}
