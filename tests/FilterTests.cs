/*
 * Checks Filter's block convolution against a direct sum: linear and circular output, paired real
 * and imaginary responses, in-place filtering and a stream of floats. Convolve gives the full
 * x.Length + h.Length - 1 reference samples, and the random series come from DFTTests. Constructor
 * tests pin the limits on response length and on where time zero may lie.
 */
using System;
using System.IO;
using Agilent.Api.DspMath;
using Xunit;

namespace DspMath.Tests
{
	public class FilterTests
	{
		/// <summary>
		/// Direct linear convolution, the reference each filtered result must match to within 1e-9.
		/// </summary>
		static Complex[] Convolve(Complex[] x, Complex[] h)
		{
			Complex[] y = new Complex[x.Length + h.Length - 1];
			for (int n = 0; n < x.Length; ++n)
				for (int k = 0; k < h.Length; ++k)
					y[n + k] += x[n] * h[k];
			return y;
		}

		/// <summary>
		/// Random series with the imaginary part cleared, for responses and inputs that must be
		/// real.
		/// </summary>
		static Complex[] RealTaps(int count, int seed)
		{
			Complex[] h = DFTTests.RandomSeries(count, seed);
			for (int i = 0; i < count; ++i)
				h[i].Im = 0;
			return h;
		}

		static void AssertClose(Complex[] expected, Complex[] actual, int count)
		{
			for (int i = 0; i < count; ++i)
				Assert.True((actual[i] - expected[i]).Magnitude < 1e-9, "sample " + i + ": " + actual[i] + " for " + expected[i]);
		}

		[Fact]
		public void FilterArray_EqualsTheLinearConvolution()
		{
			// 100 samples fit in the leftover block alone; 1000 take full blocks and a leftover.
			foreach (int length in new int[] { 100, 1000 })
			{
				Complex[] x = DFTTests.RandomSeries(length, 1);
				Complex[] h = DFTTests.RandomSeries(17, 2);
				Complex[] y = new Filter(h, 0, length).FilterArray(x, false);
				// Linear output adds the 16 trailing samples of a 17-tap response, so 100 input
				// samples give 116.
				Assert.Equal(length + 16, y.Length);
				AssertClose(Convolve(x, h), y, y.Length);
			}
		}

		[Fact]
		public void FilterArray_CircularWrapsTheTailAndRotatesByTimeZero()
		{
			Complex[] x = DFTTests.RandomSeries(200, 3);
			Complex[] h = DFTTests.RandomSeries(9, 4);
			Complex[] expected = new Complex[x.Length];
			for (int n = 0; n < x.Length; ++n)
				for (int k = 0; k < h.Length; ++k)
					expected[n] += h[k] * x[((n + 4 - k) % x.Length + x.Length) % x.Length];
			Complex[] y = new Filter(h, 4, x.Length).FilterArray(x, true);
			// Circular output keeps the input length.
			Assert.Equal(x.Length, y.Length);
			AssertClose(expected, y, x.Length);
		}

		[Fact]
		public void Constructors_RefuseLongResponsesAndTimeZeroOutside()
		{
			// 513 taps are refused, and a time zero must index a tap of its own response, so 5 or
			// -1 fails for 5 taps.
			Assert.Throws<ArgumentException>(() => new Filter(new Complex[513], 0, 100));
			Assert.Throws<ArgumentException>(() => new Filter(new Complex[5], 5, 100));
			Assert.Throws<ArgumentException>(() => new Filter(new Complex[5], -1, 100));
			Assert.Throws<ArgumentException>(() => new Filter(new Complex[5], 5, new Complex[5], 0, 100));
			Assert.Throws<ArgumentException>(() => new Filter(new Complex[5], 0, new Complex[5], -1, 100));
			// Aligning the zeros, 300 taps from 0 and 300 taps from 299 span 599 taps, longer than
			// the 513 already refused.
			Assert.Throws<ArgumentException>(() => new Filter(new Complex[300], 0, new Complex[300], 299, 100));
		}

		[Fact]
		public void PairedResponses_FilterTheRealAndImaginaryPartsApart()
		{
			Complex[] ones = new Complex[8];
			for (int i = 0; i < ones.Length; ++i)
				ones[i] = new Complex(1, 2);
			// The real part 1 goes through the tap 1 and the imaginary part 2 through the tap 2,
			// so each sample becomes 1 + 4i.
			Complex[] y = new Filter(new Complex[] { (Complex)1 }, 0, new Complex[] { (Complex)2 }, 0, 8).FilterArray(ones, false);
			Assert.All(y, sample => Assert.True((sample - new Complex(1, 4)).Magnitude < 1e-12, sample.ToString()));

			// The real taps' zero lies at 1 and the imaginary taps' at 2, so the real ones are
			// delayed by one against the common time zero.
			Complex[] x = DFTTests.RandomSeries(300, 5);
			for (int i = 0; i < x.Length; ++i)
				x[i] += new Complex(0.5, 1.5);
			Complex[] hre = RealTaps(5, 6);
			Complex[] him = RealTaps(3, 7);
			Complex[] re = new Complex[x.Length];
			Complex[] im = new Complex[x.Length];
			for (int i = 0; i < x.Length; ++i)
			{
				re[i] = (Complex)x[i].Re;
				im[i] = new Complex(0, x[i].Im);
			}
			Complex[] yre = Convolve(re, hre);
			Complex[] yim = Convolve(im, him);
			Complex[] expected = new Complex[x.Length + 5];
			for (int n = 0; n < yre.Length; ++n)
				expected[n + 1] += yre[n];
			for (int n = 0; n < yim.Length; ++n)
				expected[n] += yim[n];
			Filter filter = new Filter(hre, 1, him, 2, x.Length);
			// Aligned at their zeros, the later zero 2 plus the longest tail after a zero, 3 from
			// the real taps, plus one gives 6.
			Assert.Equal(6, filter.Length);
			Complex[] y2 = filter.FilterArray(x, false);
			Assert.Equal(expected.Length, y2.Length);
			AssertClose(expected, y2, y2.Length);
			// In place, only the first 300 of the 305 linear samples fit and are compared.
			filter.FilterArrayInPlace(ref x, false);
			AssertClose(expected, x, x.Length);
		}

		[Fact]
		public void FilterArrayInPlace_MatchesFilterArrayOverTheInputLength()
		{
			foreach (int length in new int[] { 100, 1000, 960 })
			{
				Complex[] h = DFTTests.RandomSeries(17, 9);
				Filter filter = new Filter(h, 0, length);
				foreach (bool circular in new bool[] { false, true })
				{
					Complex[] x = DFTTests.RandomSeries(length, 8);
					Complex[] expected = filter.FilterArray(x, circular);
					filter.FilterArrayInPlace(ref x, circular);
					Assert.Equal(length, x.Length);
					AssertClose(expected, x, length);
				}
			}
		}

		[Fact]
		public void FilterStream_EqualsTheLinearConvolutionOfFloats()
		{
			Complex[] h = RealTaps(17, 10);
			Complex[] x = RealTaps(1000, 11);
			float[] samples = new float[x.Length];
			for (int i = 0; i < x.Length; ++i)
				samples[i] = (float)x[i].Re;
			byte[] bytes = new byte[samples.Length * sizeof(float)];
			Buffer.BlockCopy(samples, 0, bytes, 0, bytes.Length);
			MemoryStream output = new MemoryStream();
			Filter filter = new Filter(h, 0, x.Length);
			// The stream holds raw 4-byte floats in machine byte order, as Buffer.BlockCopy laid
			// them out.
			filter.FilterStream(new MemoryStream(bytes), output, (uint)samples.Length, false);

			float[] y = new float[samples.Length];
			// The output holds as many samples as the input; the 16-sample tail of the linear
			// result is not written.
			Assert.Equal(bytes.Length, output.Length);
			Buffer.BlockCopy(output.ToArray(), 0, y, 0, bytes.Length);
			Complex[] expected = Convolve(x, h);
			for (int i = 0; i < y.Length; ++i)
				Assert.Equal(expected[i].Re, y[i], 4);
			// Circular filtering of a stream is refused, and asking for more samples than the
			// stream holds ends in EndOfStreamException.
			Assert.Throws<ArgumentException>(() => filter.FilterStream(new MemoryStream(bytes), new MemoryStream(), (uint)samples.Length, true));
			Assert.Throws<EndOfStreamException>(() => filter.FilterStream(new MemoryStream(bytes), new MemoryStream(), (uint)samples.Length + 1, false));
		}
	}
}
