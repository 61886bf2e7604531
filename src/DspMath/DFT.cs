/*
 * Computes a mixed-radix forward discrete Fourier transform of complex samples. Factorize splits
 * the length into radices 10, 8, 5, 4, 3 and 2 and then leftover primes, and each instance caches
 * that list for the last length used. ForwardDFT derives per-stage counts, passes Source and Dest
 * to ReorderSeries, then calls SynthesizeFFT once per factor in order. The in-place FFT_
 * butterflies use static twiddle constants that the first constructor call fills and all instances
 * share.
 */
using System;

namespace Agilent.Api.DspMath
{
	public partial class DFT
	{
		const int cMaxFactorCount = 30;

		public DFT()
		{
			initConstants();
		}
		public DFT(int length)
		{
			m_currSize = length;
			Factorize(m_currSize, out m_numFactors, out m_factors);
			initConstants();
		}
		
		private void initConstants()
		{
			// c31 is zero until the assignments below run, so it doubles as the flag that the
			// shared constants are ready.
			if (c31 != 0)
				return;

			c31 = -1.5;
			c32 = Math.Sqrt(0.75);

			u5 = Math.PI * 2.0 / 5.0;
			u25 = 2 * u5;
			// FFT_5 adds T5 into Z[0] before scaling it, so the -1 here cancels that extra copy.
			c51 = 0.5 * (Math.Cos(u5) + Math.Cos(u25)) - 1.0;
			c52 = 0.5 * (Math.Cos(u5) - Math.Cos(u25));
			c53 = -Math.Sin(u5);
			c54 = -Math.Sin(u5) - Math.Sin(u25);
			c55 = Math.Sin(u5) - Math.Sin(u25);

			c8 = Math.Sqrt(1.0/2.0);
		}

		/// <summary>
		/// Sums squared factors from index 1, where Factorize starts filling; factors 3, 4, 5 give
		/// 50 times 0.00035, about 0.0175.
		/// </summary>
		public double CostMetric(int nFactors, int[] Factors)
		{
			double cost = 0;
			for (int i = 1; i <= nFactors; ++i)
			{
				double Radix = Factors[i];
				cost += Radix * Radix;
			}
			cost *= 0.00035000000000000005;
			return cost;
		}

		public void Factorize(int Count, out int FactorCount, out int[] Fact)
		{
			int i;
			int[] ftemp = new int[cMaxFactorCount+1];
			// Index 0 is never tried because the loop stops at i 0; each radix is taken as often
			// as it divides before stepping to the next smaller one.
			int[] radix = new int[] 
				{
					0, 2, 3, 4, 5, 8, 10
				};
			if (Count == 1)
			{
				FactorCount = 1;
				ftemp[1] = 1;
			}
			else
				FactorCount = 0;
			i = 6;
			while (Count>1 && i>0)
			{
				if (Count % radix[i] == 0)
				{
					Count /= radix[i];
					FactorCount = FactorCount + 1;
					ftemp[FactorCount] = radix[i];
				}
				else
					--i;
			}
			// A trailing 2 with an earlier 8 becomes two 4s, so 16 gives 4,4 instead of 8,2.
			if (ftemp[FactorCount] == 2)
			{
				i = FactorCount - 1;
				while (i>0 && ftemp[i]!=8)
					--i;
				if (i > 0)
				{
					ftemp[FactorCount] = 4;
					ftemp[i] = 4;
				}
			}
			// The remainder has no factor 2, 3 or 5, so trial division finds larger primes and any
			// leftover is appended; 14 gets 2 above and 7 here.
			if (Count > 1)
			{
				i = 2;
				while (i <= (int)Math.Sqrt(Count))
				{
					while (Count % i == 0)
					{
						Count /= i;
						FactorCount = FactorCount + 1;
						ftemp[FactorCount] = i;
					}
					++i;
				}
				if (Count > 1)
				{
					FactorCount = FactorCount + 1;
					ftemp[FactorCount] = Count;
				}
			}
			// Reversed into a 1-based array, so 60, found as 10,3,2, returns 2,3,10.
			Fact = new int[cMaxFactorCount+1];
			for (i = 1; i <= FactorCount; ++i)
				Fact[i] = ftemp[FactorCount-i+1];
		}
        
		void FFT_2(Complex[] Z)
		{
			Complex T = Z[0] + Z[1];
			Z[1] = Z[0] - Z[1];
			Z[0] = T;
		}
		void FFT_3(Complex[] Z)
		{
			Complex T1 = Z[1] + Z[2];
			Z[0] += T1;
			// Z[0] already includes T1, so scaling by -1.5 leaves T3 as Z[0] minus half of T1.
			T1 *= c31;
			Complex T2;
			T2.Re = c32 * (Z[1].Im-Z[2].Im);
			T2.Im = c32 * (Z[2].Re-Z[1].Re);
			Complex T3 = Z[0] + T1;
			Z[1] = T3 + T2;
			Z[2] = T3 - T2;
		}
		void FFT_4(Complex[] Z)
		{
			Complex T1 = Z[0] + Z[2];
			Complex T2 = Z[1] + Z[3];
			Complex T3 = Z[0] - Z[2];
			Complex T4;
			// T4 is -i times (Z[1]-Z[3]), so Z[1] becomes (Z[0]-Z[2]) - i(Z[1]-Z[3]) as a forward
			// 4-point transform requires.
			T4.Re = Z[1].Im - Z[3].Im;
			T4.Im = Z[3].Re - Z[1].Re;
			Z[0] = T1 + T2;
			Z[2] = T1 - T2;
			Z[1] = T3 + T4;
			Z[3] = T3 - T4;
		}
		void FFT_5(Complex[] Z)
		{
			Complex T1 = Z[1] + Z[4];
			Complex T3 = Z[2] + Z[3];
			Complex T2 = Z[1] - Z[4];
			Complex T4 = Z[3] - Z[2];
			Complex T5 = T1 + T3;
			Z[0] = Z[0] + T5;					
			T5 = T5 * c51;
			Complex T6 = (T1 - T3) * c52;
			Complex T7;
			T7.Re = -c53 * (T2.Im+T4.Im);
			T7.Im = c53 * (T2.Re+T4.Re);
			Complex T8;
			T8.Re = -c54 * T4.Im;
			T8.Im = c54 * T4.Re;
			Complex T9;
			T9.Re = -c55 * T2.Im;
			T9.Im = c55 * T2.Re;
			Complex T10, T11, T14;
			Complex T12 = T7 - T8;
			Complex T13 = T7 + T9;
			T10 = Z[0] + T5;
			T11 = T10 + T6;
			T14 = T10 - T6;
			Z[1] = T11 + T12;
			Z[2] = T14 + T13;
			Z[3] = T14 - T13;
			Z[4] = T11 - T12; 
		}
		void FFT_8(Complex[] Z)
		{
			// Even samples go to Z1 and odd to Z2; after both 4-point transforms Z2[1..3] are
			// rotated by c8(1-i), -i and c8(-1-i) before the sums and differences fill Z[k] and
			// Z[k+4].
			Complex[] Z1 = new Complex[4];
			Complex[] Z2 = new Complex[4];
			Z1[0] = Z[0];
			Z2[0] = Z[1];
			Z1[1] = Z[2];
			Z2[1] = Z[3];
			Z1[2] = Z[4];
			Z2[2] = Z[5];
			Z1[3] = Z[6];
			Z2[3] = Z[7];
			FFT_4(Z1);
			FFT_4(Z2);
			double R1 = c8 * (Z2[1].Re + Z2[1].Im);
			Z2[1].Im = c8 * (Z2[1].Im - Z2[1].Re);
			Z2[1].Re= R1;
			R1 = Z2[2].Im;
			Z2[2].Im = -Z2[2].Re;
			Z2[2].Re = R1;
			R1 = c8 * (Z2[3].Im - Z2[3].Re);
			Z2[3].Im = -c8 * (Z2[3].Re + Z2[3].Im);
			Z2[3].Re = R1;
			Z[0] = Z1[0] + Z2[0];
			Z[4] = Z1[0] - Z2[0];
			Z[1] = Z1[1] + Z2[1];
			Z[5] = Z1[1] - Z2[1];
			Z[2] = Z1[2] + Z2[2];
			Z[6] = Z1[2] - Z2[2];
			Z[3] = Z1[3] + Z2[3];
			Z[7] = Z1[3] - Z2[3];
		}
		void FFT_10(Complex[] Z)
		{
			Complex[] Z1 = new Complex[5];
			Complex[] Z2 = new Complex[5];
			// Z2 takes the even indices shifted by 5 mod 10, and the outputs are scattered by the
			// matching map, so no rotation is needed between the stages.
			Z1[0] = Z[0];
			Z2[0] = Z[5];
			Z1[1] = Z[2];
			Z2[1] = Z[7];
			Z1[2] = Z[4];
			Z2[2] = Z[9];
			Z1[3] = Z[6];
			Z2[3] = Z[1];
			Z1[4] = Z[8];
			Z2[4] = Z[3];
			FFT_5(Z1);
			FFT_5(Z2);
			Z[0] = Z1[0] + Z2[0];
			Z[5] = Z1[0] - Z2[0];
			Z[6] = Z1[1] + Z2[1];
			Z[1] = Z1[1] - Z2[1];
			Z[2] = Z1[2] + Z2[2];
			Z[7] = Z1[2] - Z2[2];
			Z[8] = Z1[3] + Z2[3];
			Z[3] = Z1[3] - Z2[3];
			Z[4] = Z1[4] + Z2[4];
			Z[9] = Z1[4] - Z2[4];
		}

		void FFT_Prime(int Radix, ref Complex[] Trig, ref Complex[] Z)
		{
			int idx, j, k;
			int rdxD2;
			Complex R1, T2;
			// Pairs input j with Radix-j; Radix 7 gives rdxD2 4 and the pairs (1,6), (2,5), (3,4).
			rdxD2 = (Radix + 1) / 2;
			Complex[] T2r = new Complex[rdxD2];
			Complex[] T2i = new Complex[rdxD2];
			for (j = 1; j < rdxD2; ++j)
			{
				T2r[j] = new Complex(Z[j].Re+Z[Radix-j].Re, Z[j].Im-Z[Radix-j].Im);
				T2i[j] = new Complex(Z[j].Re-Z[Radix-j].Re, Z[j].Im+Z[Radix-j].Im);
			}
			for (j = 1; j < rdxD2; ++j)
			{
				// Outputs are seeded with the unchanged Z[0], which is why Z[0] is only summed in
				// the last loop.
				Z[j] = Z[0];
				Z[Radix-j] = Z[0];
				idx = j;
				for (k = 1; k < rdxD2; ++k)
				{
					R1.Re = Trig[idx].Re*T2r[k].Re;
					T2.Im = Trig[idx].Im*T2r[k].Im;
					R1.Im = Trig[idx].Re*T2i[k].Im;
					T2.Re = Trig[idx].Im*T2i[k].Re;
					Z[Radix-j].Re = Z[Radix-j].Re + R1.Re + T2.Im;
					Z[Radix-j].Im = Z[Radix-j].Im + R1.Im - T2.Re;
					Z[j].Re = Z[j].Re + R1.Re - T2.Im;
					Z[j].Im = Z[j].Im + R1.Im + T2.Re;
					// Keeps idx at j*k mod Radix by adding j and wrapping once.
					idx = idx + j;
					if (idx >= Radix)
						idx = idx - Radix;
				}
			}
			for (j = 1; j < rdxD2; ++j)
			{
				Z[0].Re = Z[0].Re + T2r[j].Re;
				Z[0].Im = Z[0].Im + T2i[j].Im;
			}
		}

		public void ForwardDFT(Complex[] Source, ref Complex[] Dest, int Count)
		{
			if (Count == 0)
				return;
			int factorCount;
			int[] factors;
			// The cache is reused when Count equals the last length and replaced otherwise; an
			// instance built without a length starts at 0, so its first call factorizes.
			if (m_currSize == Count)
			{
				factorCount = m_numFactors;
				factors = m_factors;
			}
			else
			{
				Factorize(Count, out factorCount, out factors);
				m_currSize = Count;
				m_numFactors = factorCount;
				m_factors = factors;
			}
			int[] sofar = new int[cMaxFactorCount+1];
			int[] remain = new int[cMaxFactorCount+1];
			int i;
			// For example Count 60 with factors 3,4,5 gives sofar 1,3,12 and remain 20,5,1.
			remain[0] = Count;
			sofar[1] = 1;
			remain[1]= Count / factors[1];
			for (i = 2; i <= factorCount; ++i)
			{
				sofar[i] = sofar[i-1] * factors[i-1];
				remain[i] = remain[i-1] / factors[i];
			}
			
			ReorderSeries(Count, factors, remain, Source, ref Dest);
			for (i = 1; i <= factorCount; ++i)
			{
				SynthesizeFFT(sofar[i], factors[i], remain[i], ref Dest);
			}
		}
        
		private static double c32;
        
		static double c31 = 0;

		private int m_currSize = 0;
		private int m_numFactors = 0;
		private int[] m_factors = new int[cMaxFactorCount + 1];

		private static double u5;
		private static double u25;
		private static double c51;
		private static double c52;
		private static double c53;
		private static double c54;
		private static double c55;
		private static double c8;

		/// <summary>
		/// Returns a new array and leaves X unchanged; an empty X gives an empty result.
		/// </summary>
		public static Complex[] DFT_Shift(Complex[] X)
		{
			int count = X.Length;
			Complex[] Y = new Complex[count];
			// Rotates by (count+1)/2, which moves zero frequency to index count/2. For example
			// count 4 maps Y to X[2],X[3],X[0],X[1].
			int midIdx = (count+1)/2;
			for (int i = 0; i < count; ++i)
				Y[i] = X[(i+midIdx) % count];
			return Y;
		}
	}
}		// namespace Agilent.Api.DspMath
