/*
 * Checks DFT against a direct O(N²) sum for many lengths, checks that InverseDFT returns the
 * input, and probes the factorization and DFT_Shift helpers. Random complex series come from a
 * fixed seed, so every run sees the same data.
 */
using System;
using Agilent.Api.DspMath;
using Xunit;

namespace DspMath.Tests
{
	public class DFTTests
	{
		internal static Complex[] RandomSeries(int count, int seed)
		{
			Random random = new Random(seed);
			Complex[] x = new Complex[count];
			for (int i = 0; i < count; ++i)
				x[i] = new Complex(random.NextDouble() - 0.5, random.NextDouble() - 0.5);
			return x;
		}

		static Complex[] DirectSum(Complex[] x)
		{
			int n = x.Length;
			Complex[] X = new Complex[n];
			for (int k = 0; k < n; ++k)
				for (int t = 0; t < n; ++t)
					X[k] += x[t] * Complex.FromPolarComplex(1.0, -2.0 * Math.PI * ((long)k * t % n) / n);
			return X;
		}

		[Fact]
		public void ForwardDFT_EqualsDirectSumForEveryRadixAndPrime()
		{
			DFT dft = new DFT();
			// Every length from 1 to 64 covers each small radix and prime; 97, 210, 1000 and 1024
			// add a large prime and mixed radices.
			int[] lengths = new int[64 + 4];
			for (int n = 1; n <= 64; ++n)
				lengths[n - 1] = n;
			new int[] { 97, 210, 1000, 1024 }.CopyTo(lengths, 64);
			foreach (int n in lengths)
			{
				Complex[] x = RandomSeries(n, n);
				Complex[] expected = DirectSum(x);
				Complex[] X = new Complex[n];
				dft.ForwardDFT(x, ref X, n);
				double largest = 0;
				foreach (Complex c in expected)
					largest = Math.Max(largest, c.Magnitude);
				for (int k = 0; k < n; ++k)
					Assert.True((X[k] - expected[k]).Magnitude <= 1e-9 * largest, "N = " + n + ", bin " + k);
			}
		}

		[Fact]
		public void InverseDFT_GivesTheInputBack()
		{
			foreach (int n in new int[] { 1, 60, 97, 1024 })
			{
				DFT dft = new DFT(n);
				Complex[] x = RandomSeries(n, 7);
				Complex[] X = new Complex[n];
				Complex[] back = new Complex[n];
				dft.ForwardDFT(x, ref X, n);
				dft.InverseDFT(X, ref back, n);
				for (int i = 0; i < n; ++i)
					Assert.True((back[i] - x[i]).Magnitude < 1e-12, "N = " + n);
			}
		}

		[Fact]
		public void Factorize_TakesLargeRadicesThenPrimesInReverseOrder()
		{
			DFT dft = new DFT();
			int count;
			int[] factors;
			dft.Factorize(160, out count, out factors);
			// Factors start at index 1 and count says how many: 160 splits as 4, 4, 10 and 231 as
			// 11, 7, 3.
			Assert.Equal(new int[] { 4, 4, 10 }, factors[1..(count + 1)]);
			dft.Factorize(77 * 3, out count, out factors);
			Assert.Equal(new int[] { 11, 7, 3 }, factors[1..(count + 1)]);
			dft.Factorize(1, out count, out factors);
			Assert.Equal(new int[] { 1 }, factors[1..(count + 1)]);
			// Two stages of radix 4 are expected to cost 0.0112, checked to 12 decimal places.
			Assert.Equal(0.0112, dft.CostMetric(2, new int[] { 0, 4, 4 }), 12);
		}

		[Fact]
		public void DFT_Shift_MovesZeroFrequencyToTheMiddle()
		{
			Complex[] even = DFT.DFT_Shift(new Complex[] { (Complex)0, (Complex)1, (Complex)2, (Complex)3 });
			// Even N swaps the halves; odd N moves the last (N - 1) / 2 = 2 elements in front, so
			// bin 0 lands at index 2.
			Assert.Equal(new double[] { 2, 3, 0, 1 }, Array.ConvertAll(even, c => c.Re));
			Complex[] odd = DFT.DFT_Shift(new Complex[] { (Complex)0, (Complex)1, (Complex)2, (Complex)3, (Complex)4 });
			Assert.Equal(new double[] { 3, 4, 0, 1, 2 }, Array.ConvertAll(odd, c => c.Re));
		}
	}
}
