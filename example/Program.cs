using System;
using Agilent.Api.DspMath;

namespace DspMath.Example
{
	/// <summary>
	/// Designs a low-pass FIR from a magnitude/phase table, filters two tones with it and prints
	/// each tone's DFT bin before and after.
	/// </summary>
	class Program
	{
		static void Main()
		{
			const double fs = 1000;
			const int count = 1000;
			// Table from 0 Hz to fs/2 in 5 Hz steps: 1 up to 100 Hz, falling to 0 at 150 Hz.
			double[] aMag = new double[101];
			double[] aPhase = new double[101];
			for (int i = 0; i < aMag.Length; ++i)
			{
				double f = i * 5.0;
				aMag[i] = f <= 100 ? 1 : f >= 150 ? 0 : (150 - f) / 50;
			}
			Complex[] taps = LMSFIR.Design(fs, (short)31, aMag, aPhase);

			double[] tones = { 50, 250 };
			Complex[] x = new Complex[count];
			for (int n = 0; n < count; ++n)
				foreach (double f in tones)
					x[n] += (Complex)Math.Cos(2 * Math.PI * f * n / fs);
			Complex[] y = new Filter(taps, taps.Length / 2, count).FilterArray(x, true);

			DFT dft = new DFT(count);
			Complex[] before = new Complex[count];
			Complex[] after = new Complex[count];
			dft.ForwardDFT(x, ref before, count);
			dft.ForwardDFT(y, ref after, count);
			Console.WriteLine("{0} taps, fs {1} Hz", taps.Length, fs);
			foreach (double f in tones)
			{
				int bin = (int)(f * count / fs);
				Console.WriteLine("{0,5} Hz: before {1,8:F4}  after {2,8:F4}", f, before[bin].Magnitude * 2 / count, after[bin].Magnitude * 2 / count);
			}
		}
	}
}
