using System;

namespace Agilent.Api.DspMath
{
	/// <summary>
    /// The ComplexInteger struct represents a single complex number, with integer elements, along with useful operators and functions.
    /// NOTE!: the original implementation constrained the values within 0 and 2^14, so this implementation uses much of the same functionality
    /// but does not operate on that constraint.
	/// 
	/// A complex number is typically written as 'a + bi', where 'a' is typically considered the 'real' part and 'b' (which is in fact a real number)
	/// is the imaginary part.  'i' is the imaginary constant (i = sqrt(-1).
    /// 
    /// 1.0 is represented as 2^15 (32768)
	/// 
	/// Another way of writing complex numbers is in exponent form, 'a * e^(ib)' where 'a' is the magnitude of the number and 'b' is the phase, in radians,
	/// of the number, again, and 'i' is the imaginary constant.
	/// </summary>
	[Serializable]
    public struct ComplexInteger : IComparable, ICloneable
	{
		/// <summary>Re is a public field of type int.</summary>
        public int Re;
		/// <summary>Im is a public field of type int.</summary>
        public int Im;


		/// <summary>
		/// The constructor takes its real and imaginary components as parameters.
		/// </summary>
		/// <param name="re">The real component of this complex number</param>
		/// <param name="im">The imaginary component of this complex number</param>
        public ComplexInteger(int re, int im)
		{
			Re = re;
			Im = im;
		}
	
		/// <summary>
		/// The copy constructor.
		/// </summary>
		/// <param name="c">The complex number to copy</param>
        public ComplexInteger(ComplexInteger c)
		{
			Re = c.Re;
			Im = c.Im;
		}

		/// <summary>
		/// Converts a number from exponent form to Cartesian form.
		/// </summary>
		/// <param name="mag">The magnitude of the complex number</param>
		/// <param name="phase">The phase, in radians, with 32768 as 1.0</param>
		/// <returns>The Cartesian (a + bi) representation of the number.</returns>
        public static ComplexInteger FromPolarComplex(int mag, int phase)
		{
            return new ComplexInteger((int)Math.Round(Math.Cos(phase / 32768.0) * mag), (int)Math.Round(Math.Sin(phase / 32768.0) * mag));
		}
		object ICloneable.Clone()	
		{
            return new ComplexInteger(this);	// uses copy constructor
		}
		/// <summary>
		/// Create a deep copy of this number.
		/// </summary>
		/// <returns>The copy.</returns>
        public ComplexInteger Clone()
		{
            return new ComplexInteger(this);	// uses copy constructor
		}
		/// <summary>
		/// Calculates a hashcode for this number.
		/// </summary>
		/// <returns>See the HashTable documentation.</returns>
		public override int GetHashCode()
		{
			// Equal parts hash to 0, and swapped parts give the same hash.
			return Re ^ Im;
		}
		/// <summary>
		/// Returns the magnitude of the complex number.
		/// 
		/// In Cartesian form, this is word is equivalent to the expression 'sqrt(re^2 + im^2)'.
		/// </summary>
        public int Magnitude
		{
            // Squares are taken in double so that large parts do not overflow int.
            get { return (int)Math.Round(Math.Sqrt((double)Re * Re + (double)Im * Im)); }
		}
		/// <summary>
		/// Returns the magnitude squared of the complex number.
		/// 
		/// In Cartesian form, this is word is equivalent to the expression 're^2 + im^2'.
		/// </summary>
        public int MagnitudeSquared
		{
			// Squares in long and scales back by 2^15, so 1.0 gives 32768, as c * c.Conjugate does.
			get { return (int)(((long)Re*Re + (long)Im*Im) >> 15); }
		}
		/// <summary>
		/// Returns the phase, in radians with 32768 as 1.0, of the complex number.
		/// </summary>
        public int Phase
		{
            get { return (int)Math.Round(Math.Atan2(Im, Re) * 32768); }
		}
		/// <summary>
		/// Returns the conjugate of the number.
		/// 
		/// In Cartesian form, the conjugate is typically defined as (a - bi).
		/// </summary>
        public ComplexInteger Conjugate
		{
            get { return new ComplexInteger(Re, -Im); }
		}
		/// <summary>
		/// Divides both parts of the complex number by its magnitude, rounding the results to the
		/// 32768 scale; for example (3,4) becomes (19661,26214).
		/// </summary>
		public void Normalize()
		{
            double mag = Math.Sqrt((double)Re * Re + (double)Im * Im);

            if (mag == 0.0)
                throw new DivideByZeroException("Attempt to normalize complex number equal to zero.");

            Re = (int)Math.Round(Re * 32768.0 / mag);
            Im = (int)Math.Round(Im * 32768.0 / mag);
		}

		/// <summary>
		/// Converts an integer complex number into a Complex where the value was divided by 2^15.
		/// </summary>
		/// <param name="x">The complex number to be converted.</param>
		/// <returns>Complex</returns>
        public static explicit operator Complex(ComplexInteger x)
        {
            // 32768 maps to 1.0, so (16384, -32768) becomes (0.5, -1.0).
            return new Complex(x.Re / 32768.0, x.Im / 32768.0);
        }

        /// <summary>
        /// Converts real to ComplexInteger leaving the value untouched and simply setting the type
        /// </summary>
        /// <param name="x">the int to be converted to ComplexInteger</param>
        /// <returns>the ComplexInteger</returns>
        public static explicit operator ComplexInteger(int x)
        {
            // The int is used as the raw value without scaling, so 1 means 1/32768, not 1.0.
            return new ComplexInteger(x, 0);
        }
		
		#region Comparison operators
		/// <summary>
		/// This method compares the magnitude of this complex number with another.
		/// The other number can be another complex number, an int or a float.
		/// This method is primarily used for sorting.
		/// 
		/// It may throw an ArgumentException if the argument is not one of the
		/// parameter types mentioned above.
		/// </summary>
		/// <param name="o">The argument to compare to.  Must be one of: ComplexInteger, int or float.</param>
		/// <returns>A value indicating the relative magnitudes of the two objects being compared: 
		///	Less than zero = this number < o
		/// Zero = this number == o
		/// Greater than zero = this number > o
		///</returns>
		public int CompareTo(object o)
		{
            if (o == null)
                return 1;
            else if (o is ComplexInteger)
                return Magnitude.CompareTo(((ComplexInteger)o).Magnitude);
			else if (o is int)
				return Magnitude.CompareTo((int)o);
            else if (o is float)
                return ((float)Magnitude).CompareTo((float)o);
            else
                throw new ArgumentException();
		}
		/// <summary>
		/// Equality operator
		/// </summary>
		/// <param name="a">this, the complex number to perform the comparison</param>
		/// <param name="b">the complex number to compare with</param>
        /// <returns>A boolean value representing the equality of the two complex numbers</returns>
        public static bool operator ==(ComplexInteger a, ComplexInteger b)
		{
			return (a.Re == b.Re) && (a.Im == b.Im);
		}
		/// <summary>
		/// Non-equality operator.
		/// </summary>
		/// <param name="a">this</param>
		/// <param name="b">the complex number to compare with</param>
		/// <returns>A boolean value representing the non-equality of the two complex numbers</returns>
        public static bool operator !=(ComplexInteger a, ComplexInteger b)
		{
			return (a.Re != b.Re) || (a.Im != b.Im);
		}
		/// <summary>
		/// Equality operator.
		/// </summary>
		/// <param name="o">the object to compare with</param>
		/// <returns>True if the object is a complex number and this current object represents the same complex number.</returns>
		public override bool Equals(object o)
		{
			if (o is ComplexInteger)
			{
                ComplexInteger c = (ComplexInteger)o;
				return (this==c);
			}
			else
				return false;

		}
		#endregion

		#region Arithmetic operators

		/// <summary>
		/// Identity operator:
		/// Public static operator "+" with parameters "Complex" and return "Complex" - returns +c
		/// +c
		/// </summary>
        public static ComplexInteger operator +(ComplexInteger c)
		{
			return c;
		}
		/// <summary>
		/// Addition operator
		/// </summary>
        public static ComplexInteger operator +(ComplexInteger c, int x)
		{
            return new ComplexInteger(c.Re + x, c.Im);
		}
		/// <summary>
		/// Addition operator
		/// </summary>
        public static ComplexInteger operator +(int x, ComplexInteger c) 
		{
            return new ComplexInteger(c.Re + x, c.Im);
		}
		/// <summary>
		/// Addition operator
		/// </summary>
        public static ComplexInteger operator +(ComplexInteger a, ComplexInteger b)
		{
            return new ComplexInteger(a.Re + b.Re, a.Im + b.Im);
		}

		/// <summary>
		/// Unary negation operator: inverts the sign of the real and imaginary parts of the number
		/// </summary>
        public static ComplexInteger operator -(ComplexInteger c)
		{
            return new ComplexInteger(-c.Re, -c.Im);
		}
		/// <summary>
		/// Subtraction operator
		/// </summary>
        public static ComplexInteger operator -(ComplexInteger c, int x)
		{
            return new ComplexInteger(c.Re - x, c.Im);
		}
		/// <summary>
		/// Subtraction operator
		/// </summary>
        public static ComplexInteger operator -(int x, ComplexInteger c)
		{
            return new ComplexInteger(x - c.Re, -c.Im);
		}
		/// <summary>
		/// Subtraction operator (binary)
		/// </summary>
        public static ComplexInteger operator -(ComplexInteger a, ComplexInteger b)
		{
            return new ComplexInteger(a.Re - b.Re, a.Im - b.Im);
		}

		/// <summary>
		/// Multiplication operator
		/// </summary>
        public static ComplexInteger operator *(ComplexInteger c, int x)
		{
            // Both factors use 2^15 as one, so the long product is shifted back by 15.
            return new ComplexInteger((int)(((long)x * c.Re) >> 15), (int)(((long)x * c.Im) >> 15));
		}

		/// <summary>
		/// Multiplication operator
		/// </summary>
        public static ComplexInteger operator *(int x, ComplexInteger c)
		{
            return new ComplexInteger((int)(((long)x * c.Re) >> 15), (int)(((long)x * c.Im) >> 15));
		}
		/// <summary>
		/// Multiplication operator
		/// </summary>
        public static ComplexInteger operator *(ComplexInteger a, ComplexInteger b)
		{
            // Same long product and shift as the scalar product; the shift on a negative value
            // rounds toward negative infinity.
            return new ComplexInteger((int)((((long)a.Re * b.Re) - ((long)a.Im * b.Im)) >> 15), (int)((((long)a.Re * b.Im) + ((long)a.Im * b.Re)) >> 15));
		}
		/// <summary>
		/// Division operator
		/// </summary>
        public static ComplexInteger operator /(ComplexInteger c, int x)
		{
			if (x == 0)
				throw new DivideByZeroException();
            // Integer division truncates toward zero, so (7, -7) / 2 gives (3, -3).
            return new ComplexInteger(c.Re / x, c.Im / x);
		}
		/// <summary>
		/// Division operator
		/// </summary>
        public static ComplexInteger operator /(ComplexInteger a, ComplexInteger b)
		{
			if (b.Re == 0 && b.Im == 0)
				throw new DivideByZeroException();
            // The quotient is scaled back up by 2^15, so 1.0 / 1.0 gives 32768.
            double d = 32768.0 / ((double)b.Re * b.Re + (double)b.Im * b.Im);

            ComplexInteger c;
            c.Re = (int)Math.Round(((double)a.Re * b.Re + (double)a.Im * b.Im) * d);
            c.Im = (int)Math.Round(((double)a.Im * b.Re - (double)a.Re * b.Im) * d);
            return c;
		}

		/// <summary>
		/// Returns the square root of this number
		/// </summary>
        public ComplexInteger Sqrt
		{
			get
			{
                ComplexInteger s;
                double mag = Math.Sqrt((double)Re * Re + (double)Im * Im);
                // The root of x/32768 is scaled by 32768, so each root is taken of 32768 times
                // the raw value.
                s.Re = (int)Math.Round(Math.Sqrt(16384.0 * (mag + Re)));
                if (Im >= 0)
                    s.Im = (int)Math.Round(Math.Sqrt(16384.0 * (mag - Re)));
                else
                    s.Im = (int)Math.Round(-Math.Sqrt(16384.0 * (mag - Re)));
				return s;
			}
		}


		/// <summary>
        /// Raises this complex number to the specified power.
		/// </summary>
        public ComplexInteger Pow(int exponent)
		{
            ComplexInteger result;
            double mag = 32768.0 * Math.Pow(((double)Re * Re + (double)Im * Im) / (32768.0 * 32768.0), exponent * 0.5);
            double r = Math.Atan2(Im, Re) * exponent;
            result.Re = (int)Math.Round(mag * Math.Cos(r));
            result.Im = (int)Math.Round(mag * Math.Sin(r));
			return result;		
		}
		/// <summary>
        /// Raises this complex number to the specified power.
		/// Attention.  This attempts to be more precise by not restricting the exponent to a real number, but is still inexact
		/// to some ugly precision limitation.
		/// </summary>
        public ComplexInteger Pow(ComplexInteger exponent)
		{
			// Base and exponent are read with 32768 as 1.0, and the result is scaled back by 32768.
			double magSq = ((double)Re*Re + (double)Im*Im) / (32768.0 * 32768.0);	// |c|^2
			double arg = Math.Atan2(Im, Re);	// arg(c)
			double wRe = exponent.Re / 32768.0, wIm = exponent.Im / 32768.0;	// w
			double magOut = 32768.0 * Math.Pow(magSq, 0.5*wRe) * Math.Exp(-wIm * arg);
			double phase = wRe*arg + wIm*0.5*Math.Log(magSq);
            return new ComplexInteger((int)Math.Round(magOut * Math.Cos(phase)), (int)Math.Round(magOut * Math.Sin(phase)));
		}

		#endregion

		#region formatting functions
		/// <summary>
		/// Provides a string representation of this complex number, if it's not obvious.
		/// </summary>
		/// <returns>String representation, of the form (a + bi) or (a - bi)</returns>
		public override string ToString()
		{
			if (Im >= 0)
				return String.Format("({0} + {1}i)", Re, Im);
			else
				return String.Format("({0} - {1}i)", Re, -Im);
		}
		#endregion

		/// <summary>
        /// Gets the value of zero: "0 + 0i".
		/// </summary>
        static public ComplexInteger Zero
		{
            get { return new ComplexInteger(0, 0); }
		}
		/// <summary>
        /// Gets the value of imaginary one: "0 + 32768i".
		/// </summary>
        static public ComplexInteger I
		{
            get { return new ComplexInteger(0, 32768); }
		}
	}


}		// namespace Agilent.Api.DspMath
