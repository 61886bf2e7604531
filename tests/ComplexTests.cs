/*
 * Checks the double-based Complex and the fixed-point ComplexInteger value types: arithmetic with
 * mixed scalar operands, polar form, roots, powers, equality, text form, ordering and
 * normalization. Each value is compared with == or with a magnitude tolerance through the helpers
 * below, never through Assert.Equal. In the ComplexInteger facts 32768 stands for 1.0, and the
 * worked values below show which operations keep that scale and which act on raw integers.
 */
using System;
using Agilent.Api.DspMath;
using Xunit;

namespace DspMath.Tests
{
	public class ComplexTests
	{
		// Assert.Equal would compare through IComparable, that is by magnitude alone.
		internal static void AssertExactly(Complex expected, Complex actual)
		{
			Assert.True(expected == actual, actual + " for " + expected);
		}

		static void AssertExactly(ComplexInteger expected, ComplexInteger actual)
		{
			Assert.True(expected == actual, actual + " for " + expected);
		}

		/// <summary>
		/// Passes when the difference lies strictly inside the tolerance, for results built from
		/// polar form or logarithms that need not match bit for bit.
		/// </summary>
		static void AssertClose(Complex expected, Complex actual, double tolerance)
		{
			Assert.True((actual - expected).Magnitude < tolerance, actual + " for " + expected);
		}

		[Fact]
		public void Complex_Arithmetic()
		{
			Complex a = new Complex(3, 4);
			Complex b = new Complex(new Complex(1, -2));
			AssertExactly(new Complex(4, 2), a + b);
			AssertExactly(new Complex(2, 6), a - b);
			AssertExactly(new Complex(11, -2), a * b);
			// (3 + 4i)(1 + 2i) / 5 = (-5 + 10i) / 5 = -1 + 2i, exact in binary, so == can check
			// it.
			AssertExactly(new Complex(-1, 2), a / b);
			AssertExactly(new Complex(5, 4), a + 2.0);
			AssertExactly(new Complex(-1, -4), 2.0 - a);
			AssertExactly(new Complex(6, 8), 2.0 * a);
			AssertExactly(new Complex(1.5, 2), a / 2.0);
			// Dividing by a real zero throws instead of yielding infinities or NaN.
			Assert.Throws<DivideByZeroException>(() => a / 0.0);
			Assert.Equal(5.0, a.Magnitude);
			Assert.Equal(25.0, a.MagnitudeSquared);
			Assert.Equal(Math.Atan2(4, 3), a.Phase);
			AssertExactly(new Complex(3, -4), a.Conjugate);
			AssertClose(new Complex(0, 2), Complex.FromPolarComplex(2, Math.PI / 2), 1e-15);
			AssertExactly(new Complex(0, 2), new Complex(-4, 0).Sqrt);
			// Of the two roots -1 + 2i and 1 - 2i, the one with the positive real part is
			// expected.
			AssertExactly(new Complex(1, -2), new Complex(-3, -4).Sqrt);
			AssertClose(new Complex(-7, 24), a.Pow(2.0), 1e-12);
			Assert.True(a == new Complex(3, 4) && a != b && a.Equals(new Complex(3, 4)) && !a.Equals(3.0));
			Assert.Equal("(3 + 4i)", a.ToString());
			Assert.Equal("(1 - 2i)", b.ToString());
			AssertExactly(new Complex(0, 0), Complex.Zero);
			AssertExactly(new Complex(-1, 0), Complex.I * Complex.I);

			Complex unit = a;
			unit.Normalize();
			AssertExactly(new Complex(0.6, 0.8), unit);
			Assert.Throws<DivideByZeroException>(() => Complex.Zero.Normalize());
		}

		[Fact]
		public void Complex_PowOfComplexTurnsByTheLogOfTheMagnitude()
		{
			// 2^i = e^(i ln 2), a unit vector turned by ln 2 radians.
			AssertClose(new Complex(Math.Cos(Math.Log(2)), Math.Sin(Math.Log(2))), new Complex(2, 0).Pow(new Complex(0, 1)), 1e-12);
			AssertClose(new Complex(-7, 24), new Complex(3, 4).Pow(new Complex(2, 0)), 1e-12);
		}

		[Fact]
		public void CompareTo_OrdersByMagnitude()
		{
			Complex a = new Complex(3, 4);
			// A null operand ranks below any value, a double or float is compared with the
			// magnitude (5 here), and a string is refused.
			Assert.Equal(1, a.CompareTo(null));
			Assert.Equal(0, a.CompareTo(new Complex(5, 0)));
			Assert.True(a.CompareTo(6.0) < 0);
			Assert.True(a.CompareTo(4.5f) > 0);
			Assert.Throws<ArgumentException>(() => a.CompareTo("5"));
		}

		[Fact]
		public void ComplexInteger_Arithmetic()
		{
			// 32768 is 1.0: a is 1.5 + 2i and b is 0.5 - 1i.
			ComplexInteger a = new ComplexInteger(49152, 65536);
			ComplexInteger b = new ComplexInteger(new ComplexInteger(16384, -32768));
			AssertExactly(new ComplexInteger(65536, 32768), a + b);
			AssertExactly(new ComplexInteger(32768, 98304), a - b);
			// (1.5 + 2i)(0.5 - i) = 2.75 - 0.5i, which at the 32768 scale is 90112 and -16384.
			AssertExactly(new ComplexInteger(90112, -16384), a * b);
			// An integer factor is read at the same scale: 16384 is 0.5, so the result is 0.75 +
			// 1i.
			AssertExactly(new ComplexInteger(24576, 32768), a * 16384);
			AssertExactly(new ComplexInteger(24576, 32768), 16384 * a);
			AssertExactly(new ComplexInteger(-32768, 65536), a / b);
			// Adding an integer adds it raw to the real part, with no scaling.
			AssertExactly(new ComplexInteger(49154, 65536), a + 2);
			AssertExactly(new ComplexInteger(-49150, -65536), 2 - a);
			// Dividing by an integer is raw integer division truncating toward zero: 7 / 2 gives 3
			// and -7 / 2 gives -3.
			AssertExactly(new ComplexInteger(3, -3), new ComplexInteger(7, -7) / 2);
			Assert.Throws<DivideByZeroException>(() => a / 0);
			Assert.Throws<DivideByZeroException>(() => a / ComplexInteger.Zero);
			// |1.5 + 2i| = 2.5 gives 81920, and its square 6.25 gives 204800, both at the same
			// scale.
			Assert.Equal(81920, a.Magnitude);
			Assert.Equal(204800, a.MagnitudeSquared);
			// Phases use the scale too: π/2 × 32768 rounds to 51472.
			Assert.Equal(51472, ComplexInteger.I.Phase);
			AssertExactly(new ComplexInteger(0, 32768), ComplexInteger.FromPolarComplex(32768, 51472));
			AssertExactly(new ComplexInteger(49152, -65536), a.Conjugate);
			AssertExactly(new ComplexInteger(0, 65536), new ComplexInteger(-131072, 0).Sqrt);
			AssertExactly(new ComplexInteger(-57344, 196608), a.Pow(2));
			AssertExactly(new ComplexInteger(-32768, 0), ComplexInteger.I * ComplexInteger.I);
			Assert.True(a == new ComplexInteger(49152, 65536) && a != b && !a.Equals(a.Conjugate));
			Assert.Equal("(16384 - 32768i)", b.ToString());
			AssertExactly(new ComplexInteger(0, 32768), ComplexInteger.I);
			AssertExactly(new Complex(0.5, -1.0), (Complex)b);
			// The number is taken as a raw magnitude, so 81920 equals |a| and 81920.5f is larger.
			Assert.Equal(0, a.CompareTo(81920));
			Assert.True(a.CompareTo(81920.5f) < 0);

			ComplexInteger unit = new ComplexInteger(3, 4);
			unit.Normalize();
			// 0.6 and 0.8 scaled by 32768 are 19660.8 and 26214.4, rounded to the nearest integer.
			AssertExactly(new ComplexInteger(19661, 26214), unit);
			Assert.Throws<DivideByZeroException>(() => ComplexInteger.Zero.Normalize());
		}

		[Fact]
		public void ComplexInteger_PowOfComplexTurnsByTheLogOfTheMagnitude()
		{
			// 2^i is cos(ln 2) + i sin(ln 2), with 32768 as 1.0.
			AssertExactly(new ComplexInteger(25206, 20937), new ComplexInteger(65536, 0).Pow(ComplexInteger.I));
			// Raising to 2 + 0i, written 65536, gives the same result as Pow(2) above.
			AssertExactly(new ComplexInteger(-57344, 196608), new ComplexInteger(49152, 65536).Pow(new ComplexInteger(65536, 0)));
		}
	}
}
