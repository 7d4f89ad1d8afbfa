/*
 * Three exception types, each only passing its message to Exception, named for failed vector
 * initialisation and dimensions too big or too small.
 */
using System;

namespace DraneTor
{
    public class VectorInitFailException : Exception
    {
        public VectorInitFailException(string message) : base(message) { }
    }

    public class TooBigDimensionException : Exception
    {
        public TooBigDimensionException(string message) : base(message) { }
    }

    public class TooSmallDimensionException : Exception
    {
        public TooSmallDimensionException(string message) : base(message) { }
    }


}
