/*
 * A fixed-length bit vector stored as a bool array. It offers element access, equality,
 * elementwise OR, AND and XOR, and sums over numeric vectors picked out by the set bits. It also
 * converts to and from bool and int arrays and has factories for constant and random vectors. The
 * public constructors and Clone copy the array. The implicit conversion from bool[] wraps the
 * caller's array, and the explicit conversion to bool[] hands out the held one, so writes through
 * either show up in the vector.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections;
using System.Collections.Generic;

namespace DraneTor.EvoAlg
{
    public class BoolVector : IVector<bool>, IEnumerable<bool>, ICloneable<BoolVector>
    {
        /// <summary>
        /// Internal, so other types in the assembly can reach the array directly, as SumSel here
        /// does with the values of Vector and IntVector.
        /// </summary>
        internal bool[] values;

        public int Length
        {
            get
            { return values.Length; }
        }

        public bool this[int index]
        {
            get
            { return values[index]; }
            set
            { values[index] = value; }
        }

        /// <summary>
        /// Leaves values null; each caller in this class assigns it right after.
        /// </summary>
        BoolVector()
        { }

        public BoolVector(int length)
        {
            values = new bool[length];
        }

        public BoolVector(bool[] values)
        {
            // ToArray copies, so later changes to the argument do not reach the vector.
            this.values = values.ToArray();
        }

        public BoolVector(IEnumerable<bool> values)
        {
            this.values = values.ToArray();
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < values.Length; i++)
                sb.Append(values[i] ? '1' : '0');
            return sb.ToString();
        }

        public override bool Equals(object obj)
        {
            BoolVector o = obj as BoolVector;
            // Casting to object makes this a reference null test rather than a call to the
            // overloaded ==, which reads v1.values.
            return (object)o == null ? false : this == o;
        }

        public override int GetHashCode()
        {
            // Hashes the contents, so vectors that == treats as equal also get equal hashes.
            return StructuralComparisons.StructuralEqualityComparer.GetHashCode(values);
        }

        public IEnumerator<bool> GetEnumerator()
        {
            for (int i = 0; i < values.Length; i++)
                yield return values[i];
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public BoolVector Clone()
        {
            return new BoolVector(this.values);
        }

        /// <summary>
        /// Copies len elements starting at index. Example: "10110".SubVector(2, 1) gives "01".
        /// </summary>
        public BoolVector SubVector(int len, int index = 0)
        {
            bool[] arr = new bool[len];
            for (int i = 0; i < len; i++)
                arr[i] = this.values[index + i];
            return new BoolVector() { values = arr };
        }

        public bool AllOne()
        {
            for (int i = 0; i < values.Length; i++)
                if (values[i] == false) return false;
            return true;
        }

        public bool AllZero()
        {
            for (int i = 0; i < values.Length; i++)
                if (values[i] == true) return false;
            return true;
        }

        public static bool operator ==(BoolVector v1, BoolVector v2)
        {
            if (v1.values.Length != v2.values.Length) return false;
            for (int i = 0; i < v1.values.Length; i++)
                if (v1.values[i] != v2.values[i]) return false;
            return true;
        }

        public static bool operator !=(BoolVector v1, BoolVector v2)
        {
            return !(v1 == v2);
        }

        /// <summary>
        /// v1 may be shorter than v2: the result has v1's length and the extra elements of v2 are
        /// ignored. Example: "101" | "0110" gives "111".
        /// </summary>
        public static BoolVector operator |(BoolVector v1, BoolVector v2)
        {
            if (v1.values.Length > v2.values.Length)
                throw new ArgumentException("Vector lengthes do not match");
            BoolVector result = new BoolVector(v1.values);
            for (int i = 0; i < v1.values.Length; i++)
                result.values[i] |= v2.values[i]; 
            return result;
        }

        /// <summary>
        /// Same length rule as |: the result takes v1's length.
        /// </summary>
        public static BoolVector operator &(BoolVector v1, BoolVector v2)
        {
            if (v1.values.Length > v2.values.Length)
                throw new ArgumentException("Vector lengthes do not match");
            BoolVector result = new BoolVector(v1.values);
            for (int i = 0; i < v1.values.Length; i++)
                result.values[i] &= v2.values[i];
            return result;
        }

        public static BoolVector operator ^(BoolVector v1, BoolVector v2)
        {
            if (v1.values.Length > v2.values.Length)
                throw new ArgumentException("Vector lengthes do not match");
            BoolVector result = new BoolVector(v1.values);
            for (int i = 0; i < v1.values.Length; i++)
                result.values[i] ^= v2.values[i];
            return result;
        }

        /// <summary>
        /// Adds the v2 entries at positions where v1 is true. Example: "101" with (2, 5, 7) gives
        /// 9.
        /// </summary>
        public static double SumSel(BoolVector v1, Vector v2)
        {
            if (v1.values.Length > v2.values.Length)
                throw new ArgumentException("Vector lengthes do not match");
            double sum = 0;
            for (int i = 0; i < v1.values.Length; i++)
                if (v1.values[i] == true)
                    sum += v2.values[i];
            return sum;
        }

        public static int SumSel(BoolVector v1, IntVector v2)
        {
            if (v1.values.Length > v2.values.Length)
                throw new ArgumentException("Vector lengthes do not match");
            int sum = 0;
            for (int i = 0; i < v1.values.Length; i++)
                if (v1.values[i] == true)
                    sum += v2.values[i];
            return sum;
        }

        /// <summary>
        /// Wraps the given array itself, without copying.
        /// </summary>
        public static implicit  operator BoolVector(bool[] array)
        {
            return new BoolVector() { values = array };
        }

        /// <summary>
        /// Returns the held array, not a copy.
        /// </summary>
        public static explicit operator bool[] (BoolVector v)
        {
            return v.values;
        }

        /// <summary>
        /// Only positive entries become true; zero and negative entries stay false.
        /// </summary>
        public static explicit operator BoolVector(int[] array)
        {
            bool[] arr = new bool[array.Length];
            for (int i = 0; i < array.Length; i++)
                if (array[i] > 0) arr[i] = true;
            return new BoolVector(arr);
        }

        public static explicit operator int[] (BoolVector v)
        {
            int[] arr = new int[v.values.Length];
            for (int i = 0; i < arr.Length; i++)
                if (v.values[i] == true)
                    arr[i] = 1;
            return arr;
        }

        /// <summary>
        /// allone = false leaves every bit false.
        /// </summary>
        public static BoolVector Create(int len, bool allone = false)
        {
            BoolVector v = new BoolVector();
            v.values = new bool[len];
            if (allone)
            {
                for (int i = 0; i < len; i++)
                    v.values[i] = true;
            }
            return v;
        }

        public static BoolVector CreateRandom(Random rand, int len)
        {
            BoolVector v = new BoolVector();
            v.values = new bool[len];
            for (int i = 0; i < len; i++)
                if (rand.Next() % 2 == 0) v.values[i] = true;
            return v;
        }

        /// <summary>
        /// Builds a row-major row × col matrix with exactly one true per column, placed in a
        /// randomly drawn row. A single row comes out all true. Example: row = 3, col = 2, with
        /// column 0 drawing row 2, sets values[4].
        /// </summary>
        public static BoolVector CreateRandom(Random rand, int row, int col)
        {
            BoolVector v = new BoolVector();
            v.values = new bool[row * col];
            if(row == 1)
            {
                for (int i = 0; i < col; i++)
                    v.values[i] = true;
            }
            else
            {
                for (int i = 0; i < col; i++)
                {
                    int ind = rand.Next(0, row);
                    for (int j = 0; j < row; j++)
                    {
                        if (j == ind) v.values[j * col + i] = true;
                        else v.values[j * col + i] = false;
                    }
                }

            }

            return v;
        }
    }
}
