using System;

namespace Agilent.Api.DspMath
{
	public partial class DFT
	{
		/// <summary>
		/// Inverse of ForwardDFT with the 1/Count scale, computed as the conjugate of the forward
		/// transform of the conjugated spectrum. Count 0 returns without touching Dest.
		/// </summary>
		public void InverseDFT(Complex[] Source, ref Complex[] Dest, int Count)
		{
			if (Count == 0)
				return;
			Complex[] conjugates = new Complex[Count];
			for (int i = 0; i < Count; ++i)
				conjugates[i] = Source[i].Conjugate;
			ForwardDFT(conjugates, ref Dest, Count);
			for (int i = 0; i < Count; ++i)
				Dest[i] = Dest[i].Conjugate / Count;
		}

		/// <summary>
		/// Copies Source into Dest in mixed-radix digit-reversed order. Source index n has the
		/// digits b[i] = (n / Remain[i]) mod Factors[i], and lands at the sum of b[i] * Count /
		/// Remain[i-1], so that the stages of SynthesizeFFT leave the spectrum in natural order.
		/// </summary>
		void ReorderSeries(int Count, int[] Factors, int[] Remain, Complex[] Source, ref Complex[] Dest)
		{
			for (int n = 0; n < Count; ++n)
			{
				int place = 0;
				for (int i = 1; Remain[i-1] > 1; ++i)
					place += (n / Remain[i]) % Factors[i] * (Count / Remain[i-1]);
				Dest[place] = Source[n];
			}
		}

		/// <summary>
		/// One in-place decimation-in-time stage. Each of the Remain groups of Sofar * Radix
		/// elements holds Radix transforms of length Sofar, which it combines into one transform
		/// of the group's length.
		/// </summary>
		void SynthesizeFFT(int Sofar, int Radix, int Remain, ref Complex[] Dest)
		{
			if (Radix == 1)
				return;
			int groupLength = Sofar * Radix;
			Complex[] Z = new Complex[Radix];
			Complex[] Trig = new Complex[Radix];
			Complex[] twiddle = new Complex[Radix];
			for (int i = 0; i < Radix; ++i)
				Trig[i] = Complex.FromPolarComplex(1.0, -2.0 * Math.PI * i / Radix);
			for (int d = 0; d < Sofar; ++d)
			{
				for (int b = 0; b < Radix; ++b)
					twiddle[b] = Complex.FromPolarComplex(1.0, -2.0 * Math.PI * b * d / groupLength);
				for (int start = d; start < Remain * groupLength; start += groupLength)
				{
					for (int b = 0; b < Radix; ++b)
						Z[b] = Dest[start + b * Sofar] * twiddle[b];
					switch (Radix)
					{
						case 2: FFT_2(Z); break;
						case 3: FFT_3(Z); break;
						case 4: FFT_4(Z); break;
						case 5: FFT_5(Z); break;
						case 8: FFT_8(Z); break;
						case 10: FFT_10(Z); break;
						default: FFT_Prime(Radix, ref Trig, ref Z); break;
					}
					for (int b = 0; b < Radix; ++b)
						Dest[start + b * Sofar] = Z[b];
				}
			}
		}
	}
}		// namespace Agilent.Api.DspMath
