using System;

namespace Agilent.Api.DspMath
{
	/// <summary>
	/// The Complex struct represents a single complex number, along with useful operators and functions.
	/// 
	/// A complex number is typically written as 'a + bi', where 'a' is typically considered the 'real' part and 'b' (which is in fact a real number)
	/// is the imaginary part.  'i' is the imaginary constant (i = sqrt(-1).
	/// 
	/// Another way of writing complex numbers is in exponent form, 'a * e^(ib)' where 'a' is the magnitude of the number and 'b' is the phase, in radians,
	/// of the number, again, and 'i' is the imaginary constant.
	/// </summary>
	[Serializable]
	public struct Complex : IComparable, ICloneable
	{
		/// <summary>Re is a public field of type double.</summary>
		public double Re;
		/// <summary>Im is a public field of type double.</summary>
		public double Im;	


		/// <summary>
		/// The constructor takes its real and imaginary components as parameters.
		/// </summary>
		/// <param name="re">The real component of this complex number</param>
		/// <param name="im">The imaginary component of this complex number</param>
		public Complex(double re, double im)
		{
			Re = re;
			Im = im;
		}
	
		/// <summary>
		/// The copy constructor.
		/// </summary>
		/// <param name="c">The complex number to copy</param>
		public Complex(Complex c)
		{
			Re = c.Re;
			Im = c.Im;
		}

		/// <summary>
		/// Converts a number from exponent form to Cartesian form.
		/// </summary>
		/// <param name="mag">The magnitude of the complex number</param>
		/// <param name="phase">The phase, in radians</param>
		/// <returns>The Cartesian (a + bi) representation of the number.</returns>
		public static Complex FromPolarComplex(double mag, double phase)
		{
            // Builds the value as mag * (cos phase + i sin phase); a negative mag flips it through
            // the origin.
            return new Complex(Math.Cos(phase) * mag, Math.Sin(phase) * mag);
		}
		object ICloneable.Clone()	
		{
			return new Complex(this);	// uses copy constructor
		}
		/// <summary>
		/// Create a deep copy of this number.
		/// </summary>
		/// <returns>The copy.</returns>
		public Complex Clone()
		{
			return new Complex(this);	// uses copy constructor
		}
		/// <summary>
		/// Calculates a hashcode for this number.
		/// </summary>
		/// <returns>See the HashTable documentation.</returns>
		public override int GetHashCode()
		{
			// XOR of the part hashes, so (a,b) and (b,a) share a hash.
			return Re.GetHashCode() ^ Im.GetHashCode();
		}
		/// <summary>
		/// Returns the magnitude of the complex number.
		/// 
		/// In Cartesian form, this is word is equivalent to the expression 'sqrt(re^2 + im^2)'.
		/// </summary>
		public double Magnitude
		{
			// Squares the parts directly, so very large parts overflow to Infinity before the
			// square root is taken.
			get { return Math.Sqrt(Re*Re + Im*Im); }
		}
		/// <summary>
		/// Returns the magnitude squared of the complex number.
		/// 
		/// In Cartesian form, this is word is equivalent to the expression 're^2 + im^2'.
		/// </summary>
		public double MagnitudeSquared
		{
			get { return Re*Re + Im*Im; }
		}
		/// <summary>
		/// Returns the phase, in radians, of the complex number.
		/// </summary>
		public double Phase
		{
			// Result lies in [-pi, pi]; zero gives 0.
			get { return Math.Atan2(Im, Re); }
		}
		/// <summary>
		/// Returns the conjugate of the number.
		/// 
		/// In Cartesian form, the conjugate is typically defined as (a - bi).
		/// </summary>
		public Complex Conjugate
		{
			get { return new Complex(Re, -Im); }
		}
		/// <summary>
		/// Normalizes the complex number to have a magnitude of 1.0.
		/// </summary>
		public void Normalize()
		{
			// Zero magnitude throws instead of producing NaN parts.
			double mag = Math.Sqrt(Re*Re + Im*Im);
			if (mag == 0.0)
				throw new DivideByZeroException("Attempt to normalize complex number equal to zero.");
			Re = Re/mag;
			Im = Im/mag;
		}

		/// <summary>
		/// Converts a real number to a complex number.  The returned complex has the Im part defaulted to 0.0.
		/// </summary>
		/// <param name="x">The real number to be converted.</param>
		/// <returns>Complex</returns>
		public static explicit operator Complex(double x)
		{
            return new Complex(x, 0.0);
		}
		
		#region Comparison operators
		/// <summary>
		/// This method compares the magnitude of this complex number with another.
		/// The other number can be another complex number, a double or a float.
		/// This method is primarily used for sorting.
		/// 
		/// It may throw an ArgumentException if the argument is not one of the
		/// parameter types mentioned above.
		/// </summary>
		/// <param name="o">The argument to compare to.  Must be one of: Complex, double or float.</param>
		/// <returns>A value indicating the relative magnitudes of the two objects being compared: 
		///	Less than zero = this number < o
		/// Zero = this number == o
		/// Greater than zero = this number > o
		///</returns>
		public int CompareTo(object o)
		{
			if (o == null)
				return 1;
			else if (o is Complex)
				return Magnitude.CompareTo(((Complex)o).Magnitude);
			else if (o is double)
				return Magnitude.CompareTo((double)o);
			else if (o is float)
				return Magnitude.CompareTo((float)o);
			else 
				throw new ArgumentException();
		}
		/// <summary>
		/// Equality operator
		/// </summary>
		/// <param name="a">this, the complex number to perform the comparison</param>
		/// <param name="b">the complex number to compare with</param>
		/// <returns>A boolean value representing the equality of the two complex numbers</returns>
		public static bool operator==(Complex a, Complex b)
		{
			// Exact floating-point comparison with no tolerance; a NaN part makes a value unequal
			// to itself.
			return (a.Re == b.Re) && (a.Im == b.Im);
		}
		/// <summary>
		/// Non-equality operator.
		/// </summary>
		/// <param name="a">this</param>
		/// <param name="b">the complex number to compare with</param>
		/// <returns>A boolean value representing the non-equality of the two complex numbers</returns>
		public static bool operator!=(Complex a, Complex b)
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
			if (o is Complex)
			{
				Complex c = (Complex) o;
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
		public static Complex operator+(Complex c)
		{
			return c;
		}
		/// <summary>
		/// Addition operator
		/// </summary>
		public static Complex operator+(Complex c, double x)
		{
			return new Complex(c.Re+x, c.Im);
		}
		/// <summary>
		/// Addition operator
		/// </summary>
		public static Complex operator+(double x, Complex c) 
		{
			return new Complex(c.Re+x, c.Im);
		}
		/// <summary>
		/// Addition operator
		/// </summary>
		public static Complex operator+(Complex a, Complex b)
		{
			return new Complex(a.Re+b.Re, a.Im+b.Im);
		}

		/// <summary>
		/// Unary negation operator: inverts the sign of the real and imaginary parts of the number
		/// </summary>
		public static Complex operator-(Complex c)
		{
			return new Complex(-c.Re, -c.Im);
		}
		/// <summary>
		/// Subtraction operator
		/// </summary>
		public static Complex operator-(Complex c, double x)
		{
			return new Complex(c.Re-x, c.Im);
		}
		/// <summary>
		/// Subtraction operator
		/// </summary>
		public static Complex operator-(double x, Complex c)
		{
			return new Complex(x-c.Re, -c.Im);
		}
		/// <summary>
		/// Subtraction operator (binary)
		/// </summary>
		public static Complex operator-(Complex a, Complex b)
		{
			return new Complex(a.Re-b.Re, a.Im-b.Im);
		}

		/// <summary>
		/// Multiplication operator
		/// </summary>
		public static Complex operator*(Complex c, double x)
		{
			return new Complex(x*c.Re, x*c.Im);
		}

		/// <summary>
		/// Multiplication operator
		/// </summary>
		public static Complex operator*(double x, Complex c)
		{
            return new Complex(x * c.Re, x * c.Im);
		}
		/// <summary>
		/// Multiplication operator
		/// </summary>
		public static Complex operator*(Complex a, Complex b)
		{
			return new Complex(a.Re*b.Re-a.Im*b.Im, a.Re*b.Im + a.Im*b.Re);
		}
		/// <summary>
		/// Division operator
		/// </summary>
		public static Complex operator/(Complex c, double x)
		{
			if (x == 0)
				throw new DivideByZeroException();
			return new Complex(c.Re / x, c.Im / x);
		}
		/// <summary>
		/// Division operator
		/// </summary>
		public static Complex operator/(Complex a, Complex b)
		{
            // Division by zero is not checked, so dividing by zero yields Infinity or NaN parts
            // instead of throwing.
            double d = 1.0 / (b.Re * b.Re + b.Im * b.Im);

            Complex c;
			c.Re = (a.Re*b.Re+a.Im*b.Im)*d;
            c.Im = (a.Im * b.Re - a.Re * b.Im) * d;
            return c;
		}

		/// <summary>
		/// Returns the square root of this number
		/// </summary>
		public Complex Sqrt
		{
			get
			{
				Complex s;
                double mag = Math.Sqrt(Re*Re + Im*Im);
				// Principal root: the real part is never negative and the imaginary part takes the
				// sign of Im. For example -4 gives 0 + 2i.
				s.Re = Math.Sqrt(0.5 * (mag + Re));
				if (Im >= 0)
					s.Im = Math.Sqrt(0.5 * (mag - Re));
				else
					s.Im = -Math.Sqrt(0.5 * (mag - Re));
				return s;
			}
		}


		/// <summary>
        /// Raises this complex number to the specified power.
		/// </summary>
		public Complex Pow(double exponent)
		{
			Complex result;
            // Uses |c|^exponent, written as (|c|^2)^(exponent/2) to skip one square root.
            double mag = Math.Pow(Re*Re + Im*Im, exponent*0.5);
            double r = Math.Atan2(Im, Re) * exponent;
            result.Re = mag * Math.Cos(r);
            result.Im = mag * Math.Sin(r);
			return result;		
		}
		/// <summary>
        /// Raises this complex number to the specified power.
		/// Attention.  This attempts to be more precise by not restricting the exponent to a real number, but is still inexact
		/// to some ugly precision limitation.
		/// </summary>
		public Complex Pow(Complex exponent)
		{
			double magSq = Re*Re + Im*Im;	// |c|^2
			double arg = Math.Atan2(Im, Re);	// arg(c)
			// For complex w, c^w has magnitude |c|^Re(w) * e^(-Im(w)*arg c) and phase Re(w)*arg c
			// + Im(w)*ln|c|.
			double magOut = Math.Pow(magSq, 0.5*exponent.Re) * Math.Exp(-exponent.Im * arg);
			double phase = exponent.Re*arg + exponent.Im*0.5*Math.Log(magSq);
            return new Complex(magOut * Math.Cos(phase), magOut * Math.Sin(phase));
		}

		#endregion

		#region formatting functions
		/// <summary>
		/// Provides a string representation of this complex number, if it's not obvious.
		/// </summary>
		/// <returns>String representation, of the form (a + bi) or (a - bi)</returns>
		public override string ToString()
		{
			// Negative imaginary parts print with a minus sign; for example (3, -2) becomes "(3 -
			// 2i)".
			if (Im >= 0)
				return String.Format("({0} + {1}i)", Re, Im);
			else
				return String.Format("({0} - {1}i)", Re, -Im);
		}
		#endregion

		/// <summary>
        /// Gets the value of zero: "0.0 + 0.0i".
		/// </summary>
		static public Complex Zero
		{
            get { return new Complex(0.0, 0.0); }
		}
		/// <summary>
        /// Gets the value of imaginary one: "0.0 + 1.0i".
		/// </summary>
		static public Complex I
		{
            get { return new Complex(0.0, 1.0); }
		}
	}


}		// namespace Agilent.Api.DspMath
