using System;

namespace Agilent.Api.DspMath {
	
	public partial class LMSFIR
	{
        public LMSFIR() { throw new System.InvalidOperationException("This class cannot be instantiated!!!"); }

        /// <summary>
        /// Computes FIR coefficients in the least squared error sense given a sampling rate, number of taps, magnitude and phase vectors
        /// </summary>
        /// <param name="fs">Sampling rate in Hz</param>
        /// <param name="nTaps">FIR coefficient length, actual number of taps created will be 2*floor(N/2)+1</param>
        /// <param name="aMag">array of desired magnitudes from 0 Hz to the Nyquist frequency.
        /// The specific values of the frequencies are interpolated.</param>
        /// <param name="aPhase">array of desired phases from 0 Hz to the Nyquist frequency.
        /// The specific values of the frequencies are interpolated.</param>
        public static Complex[] Design( double fs, short nTaps, double[] aMag, double[] aPhase ) {
            double bw = 0.4*fs ;
            return Design(fs, bw, nTaps, aMag, aPhase);
        }

        /// <summary>
        /// Fits the table entries from 0 Hz up to bw, entry i lying at i*(fs/2)/(aMag.Length-1). Each
        /// entry above 0 Hz is mirrored to -f with the conjugate response, so the taps come out real.
        /// </summary>
        public static Complex[] Design( double fs, double bw, short nTaps, double[] aMag, double[] aPhase ) {
            double df = 0.5*fs/( aMag.Length-1 ) ;
            System.Collections.Generic.List<Complex> H = new System.Collections.Generic.List<Complex>() ;
            System.Collections.Generic.List<double> F = new System.Collections.Generic.List<double>() ;
            for( int i = 0; i < aMag.Length && i*df <= bw; i++ ) {
                Complex response = Complex.FromPolarComplex( aMag[i], aPhase[i] ) ;
                H.Add( response ) ;
                F.Add( i*df ) ;
                if ( i > 0 ) {
                    H.Add( response.Conjugate ) ;
                    F.Add( -i*df ) ;
                }
            }
            return Design( fs, 2*( nTaps/2 )+1, H.ToArray(), F.ToArray() ) ;
        }
 
        /// <summary>
        /// Least-squares FIR design: it solves A·h ≈ H, where A[f,k] = exp(-jω(k - tZero)) at each
        /// frequency in F. It needs at least nTaps frequencies; otherwise A^H·A is singular.
        /// </summary>
        public static Complex [] Design(double fs, int nTaps, Complex [] H, double [] F ) {
            int NumFrequencies = H.Length ;
            if ( F.Length != NumFrequencies ) {
                throw new System.ArgumentException("Invalid filter specification: H.Length != F.Length");
            }
            if ( NumFrequencies < nTaps ) {
                throw new System.ArgumentException("Incomplete filter specification: H.Length < nTaps");
            }
            
            Matrix A = new Matrix( NumFrequencies, nTaps ) ;
            Matrix HMatrix = new Matrix( NumFrequencies, 1 ) ;
            // Centres the taps on time zero, which gives a non-causal, symmetric index range. For
            // example, 5 taps span -2..2.
            int tZero = (nTaps-1)/2 ;
            for( int freqIndex = 0; freqIndex < NumFrequencies; freqIndex++ ) {
                double freq = F[freqIndex] ;
                double wnT = 2.0*System.Math.PI*freq/fs ;
                for( int k = 0; k < nTaps; k++ ) {
                    double exponent = -wnT*( k-tZero ) ;
                    A[freqIndex, k] = new Complex( System.Math.Cos(exponent), System.Math.Sin(exponent) );
                }
                HMatrix[freqIndex, 0] = H[freqIndex] ;
            }
            // Inverse returns null for a singular A^H·A, which makes the multiplication throw.
            Matrix AInverse = A.PseudoInverse();
            Matrix matrixResult = AInverse*HMatrix ;
            Complex [] result = new Complex [nTaps] ;
            for( int k = 0; k < nTaps; k++ )
                result[k] = matrixResult[k, 0] ;
            return result ;
        }
	}
}
