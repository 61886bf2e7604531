/*
 * Checks the complex Matrix type, the xyFunction evaluator and the least-squares FIR designs of
 * LMSFIR. Make fills a matrix from flat real and imaginary pairs. Designs are checked through
 * their taps: an ideal delay must come out as a single unit tap at the centre plus the delay, and
 * a low-pass table must give real, mirrored taps whose response, evaluated directly by Response,
 * passes 50 Hz and stops 200 Hz.
 */
using System;
using Agilent.Api.DspMath;
using Xunit;

namespace DspMath.Tests
{
	public class MatrixTests
	{
		/// <summary>
		/// Values are real and imaginary pairs in row-major order, so a 2×2 matrix takes eight
		/// numbers.
		/// </summary>
		static Matrix Make(int rows, int cols, params double[] values)
		{
			Matrix m = new Matrix(rows, cols);
			for (int i = 0; i < rows; ++i)
				for (int j = 0; j < cols; ++j)
					m[i, j] = new Complex(values[2 * (i * cols + j)], values[2 * (i * cols + j) + 1]);
			return m;
		}

		static void AssertIdentity(Matrix m)
		{
			for (int i = 0; i < m.Rows; ++i)
				for (int j = 0; j < m.Cols; ++j)
					Assert.True((m[i, j] - new Complex(i == j ? 1 : 0, 0)).Magnitude < 1e-12, m.ToString());
		}

		[Fact]
		public void Matrix_Algebra()
		{
			// a is [[1 + i, 2], [0, 3 - i]] and b the column [1, i]; a·b gives (1 + i) + 2i = 1 +
			// 3i and (3 - i)i = 1 + 3i.
			Matrix a = Make(2, 2, 1, 1, 2, 0, 0, 0, 3, -1);
			Matrix b = Make(2, 1, 1, 0, 0, 1);
			Matrix product = a * b;
			ComplexTests.AssertExactly(new Complex(1, 3), product[0, 0]);
			ComplexTests.AssertExactly(new Complex(1, 3), product[1, 0]);
			ComplexTests.AssertExactly(new Complex(2, 0), a.Transpose()[1, 0]);
			// The Hermitian transpose also conjugates, so 1 + i becomes 1 - i, while the real 2
			// moves unchanged.
			ComplexTests.AssertExactly(new Complex(1, -1), a.HermitianTranspose()[0, 0]);
			ComplexTests.AssertExactly(new Complex(2, 0), a.HermitianTranspose()[1, 0]);
			AssertIdentity(a * a.Inverse());
			// Each element is printed on its own line with eight decimals and a closing semicolon,
			// the whole inside brackets.
			Assert.Equal("[\n    1.00000000 +     0.00000000i;\n    0.00000000 +     1.00000000i;\n];\n", b.ToString());
		}

		[Fact]
		public void Matrix_InverseRefusesSingularAndNonSquare()
		{
			// Rows [1, 2] and [2, 4] are dependent, so Inverse returns null rather than throwing;
			// a non-square inverse and a mismatched product throw MatrixDimensionException.
			Assert.Null(Make(2, 2, 1, 0, 2, 0, 2, 0, 4, 0).Inverse());
			Assert.Throws<MatrixDimensionException>(() => new Matrix(2, 3).Inverse());
			Assert.Throws<MatrixDimensionException>(() => new Matrix(2, 3) * new Matrix(2, 3));
		}

		[Fact]
		public void PseudoInverse_IsALeftInverseOfATallMatrix()
		{
			Matrix a = Make(3, 2, 1, 0, 0, 1, 2, 0, 1, 0, 0, -1, 3, 1);
			// For this 3×2 matrix with independent columns, the pseudo-inverse times the matrix is
			// the 2×2 identity.
			AssertIdentity(a.PseudoInverse() * a);
		}

		[Fact]
		public void LeastSquaresFit_RecoversAPolynomial()
		{
			double[] x = { -2, -1, 0, 1, 2, 3 };
			double[] y = new double[x.Length];
			for (int i = 0; i < x.Length; ++i)
				y[i] = 1 - 2 * x[i] + 0.5 * x[i] * x[i];
			// Six exact points on 1 - 2x + 0.5x² give the coefficients lowest power first; at x =
			// 4 the polynomial is 1 - 8 + 8 = 1.
			double[] coeffs = Matrix.LeastSquaresFit(x, y, 2);
			Assert.Equal(new double[] { 1, -2, 0.5 }, coeffs, (p, q) => Math.Abs(p - q) < 1e-9);
			Assert.Equal(1.0, xyFunction.EvaluatePolynomial(coeffs, 4), 9);
		}

		[Fact]
		public void xyFunction_EvaluatesPolynomialsAndTables()
		{
			xyFunction polynomial = new xyFunction(new double[] { 1, 2, 3 }, -1.0, 5.0);
			// 1 + 2x + 3x² at x = 2 gives 17.
			Assert.Equal(17.0, polynomial.fofx(2));
			Assert.Equal(17.0, new xyFunction(new float[] { 1, 2, 3 }, -1f, 5f).fofx(2));

			xyFunction table = new xyFunction(new double[] { 0, 1, 2 }, new double[] { 10, 20, 30 });
			// Tables return a stored y rather than interpolating: 1.4 and 1.5 both give the value
			// at x = 1, and x outside the table gives the value at the nearer end.
			Assert.Equal(20.0, table.fofx(1.4));
			Assert.Equal(20.0, table.fofx(1.5));
			Assert.Equal(30.0, table.fofx(9));
			Assert.Equal(10.0, new xyFunction(new float[] { 0, 1 }, new float[] { 10, 20 }).fofx(-3));
			Assert.Throws<ArgumentException>(() => new xyFunction(new double[] { 0, 1 }, new double[] { 10 }));
			Assert.Throws<ArgumentException>(() => new xyFunction((double[])null, 0.0, 1.0));

			// 1 + 2i + 3i² = -2 + 2i.
			ComplexTests.AssertExactly(new Complex(-2, 2), xyFunction.EvaluatePolynomial(new Complex[] { (Complex)1, (Complex)2, (Complex)3 }, new Complex(0, 1)));
		}

		[Fact]
		public void Design_FitsAComplexResponse()
		{
			double[] F = new double[21];
			Complex[] H = new Complex[21];
			for (int i = 0; i < F.Length; ++i)
			{
				F[i] = (i - 10) * 40.0;
				// The target is a pure 2-sample delay, e^(-j2πf·2/fs), sampled every 40 Hz from
				// -400 to 400 Hz.
				H[i] = Complex.FromPolarComplex(1, -2 * Math.PI * F[i] * 2 / 1000);
			}
			Complex[] taps = LMSFIR.Design(1000, 11, H, F);
			Assert.Equal(11, taps.Length);
			for (int k = 0; k < taps.Length; ++k)
				Assert.True((taps[k] - new Complex(k == 7 ? 1 : 0, 0)).Magnitude < 1e-9, "tap " + k);
			Assert.Throws<ArgumentException>(() => LMSFIR.Design(1000, 11, H, new double[20]));
			// 22 taps against 21 frequency points are refused.
			Assert.Throws<ArgumentException>(() => LMSFIR.Design(1000, 22, H, F));
		}

		static double[] Table(int count, Func<double, double> value)
		{
			double[] table = new double[count];
			for (int i = 0; i < count; ++i)
				table[i] = value(i * 500.0 / (count - 1));
			return table;
		}

		static void AssertTaps(Complex[] taps, int one)
		{
			for (int k = 0; k < taps.Length; ++k)
				Assert.True((taps[k] - new Complex(k == one ? 1 : 0, 0)).Magnitude < 1e-6, "tap " + k + ": " + taps[k]);
		}

		[Fact]
		public void Design_FromTablesGivesAnImpulseAtTheDelay()
		{
			double[] ones = Table(101, f => 1);
			Complex[] taps = LMSFIR.Design(1000, (short)21, ones, Table(101, f => 0));
			Assert.Equal(21, taps.Length);
			// A flat magnitude and zero phase give a unit tap at the centre, 21 / 2 = 10.
			AssertTaps(taps, 10);
			// A linear phase of 3 samples with 20 taps moves the unit tap to 20 / 2 + 3 = 13.
			AssertTaps(LMSFIR.Design(1000, (short)20, ones, Table(101, f => -2 * Math.PI * f * 3 / 1000)), 13);
			// With 450 Hz passed and a table that is 1 only up to 450 Hz, the same centre impulse
			// as the flat table is expected.
			AssertTaps(LMSFIR.Design(1000, 450.0, (short)21, Table(101, f => f <= 450 ? 1 : 0), Table(101, f => 0)), 10);
			// A five-point table is refused for 21 taps.
			Assert.Throws<ArgumentException>(() => LMSFIR.Design(1000, (short)21, Table(5, f => 1), Table(5, f => 0)));
		}

		[Fact]
		public void Design_FromTablesMakesARealSymmetricLowPass()
		{
			double[] mag = Table(101, f => f <= 100 ? 1 : f >= 150 ? 0 : (150 - f) / 50);
			Complex[] taps = LMSFIR.Design(1000, (short)31, mag, Table(101, f => 0));
			Assert.Equal(31, taps.Length);
			for (int k = 0; k < taps.Length; ++k)
			{
				Assert.True(Math.Abs(taps[k].Im) < 1e-6);
				// Zero phase gives real taps mirrored about tap 15.
				Assert.Equal(taps[k].Re, taps[30 - k].Re, 9);
			}
			// The 50 Hz passband must stay within 5% of 1, and the 200 Hz stopband must fall below
			// 0.05.
			Assert.InRange(Response(taps, 50 / 1000.0), 0.95, 1.05);
			Assert.True(Response(taps, 200 / 1000.0) < 0.05);
		}

		/// <summary>
		/// Sums each tap times e^(-j2πfk) to give the magnitude of the response at f cycles per
		/// sample.
		/// </summary>
		static double Response(Complex[] taps, double cyclesPerSample)
		{
			Complex sum = Complex.Zero;
			for (int k = 0; k < taps.Length; ++k)
				sum += taps[k] * Complex.FromPolarComplex(1, -2 * Math.PI * cyclesPerSample * k);
			return sum.Magnitude;
		}
	}
}
