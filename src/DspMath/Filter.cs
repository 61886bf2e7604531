/*
 * Filters sample data with an FIR impulse response by FFT overlap-add convolution. A constructor
 * stores the taps and picks an FFT size with OptimumFFTSize. It sets the input block length so one
 * block convolved with the taps fits a single transform without wrap, and stores the response
 * spectrum. It keeps either one response (h, H) or separate responses for the real and imaginary
 * parts of the input (hre/him, Hre/Him), leaving the other set null. The filtering methods
 * transform each block with the shared DFT object, multiply by the stored spectrum, inverse
 * transform, and add each block's tail into the start of the next. FilterArray and
 * FilterArrayInPlace both reuse the Block field; FilterStream reads only h and H.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Agilent.Api.DspMath {
    public class Filter {
        /// <summary>
        /// Largest FFT exponent OptimumFFTSize tries, so sizes stop at 2^10 = 1024, which still
        /// leaves a 513-sample block for the 512-tap maximum.
        /// </summary>
        private const int maxPowerOfTwo = 10;
        private const int maxResponseLength = 512;

        /// <summary>
        /// Index of the tap at zero time; FilterArray rotates circular output left by this much. In
        /// two-response mode it is the larger of the two zero indices.
        /// </summary>
        private int   t0Index ;
        /// <summary>
        /// Taps of the single-response filter, null in two-response mode; the filtering code tests
        /// h == null to choose between H and the Hre/Him pair.
        /// </summary>
        private Complex [] h  ;
        /// <summary>
        /// Real- and imaginary-part responses placed on one time axis, each NTaps long, with zeros
        /// where a response has no tap.
        /// </summary>
        private Complex [] hre ;
        private Complex [] him ;

        // constant across filtering operations
        private int     FFTSize         ;       // computed in Optimum FFT method
        /// <summary>
        /// After construction BlockSize + NTaps - 1 == FFTSize, so one block's linear convolution
        /// with the taps exactly fills one transform.
        /// </summary>
        private int     BlockSize       ;       // size of input sequence to forward transform (convolution)
        private int	    BlockSizeBytes  ;       // in bytes
        private int	    ComplexSizeBytes;       // in bytes
        /// <summary>
        /// Bytes in one block of float samples, the unit FilterStream reads and writes;
        /// BlockSizeBytes counts Complex elements and only sizes the byte buffers.
        /// </summary>
        private int	    IoSizeBytes     ;       // for convenience
        
        /// <summary>
        /// FFTSize-point DFT of h zero-padded to FFTSize; multiplying a block spectrum by it
        /// elementwise convolves the block with h.
        /// </summary>
        private Complex [] H    ;
        private Complex [] Hre  ;
        private Complex [] Him  ;

        /// <summary>
        /// Input block reused by FilterArray and FilterArrayInPlace; entries from BlockSize on are
        /// never written, so they keep their zeros from allocation and pad each block.
        /// </summary>
        private Complex[] Block ;
        private DFT theDFT      ;

        public Filter() { throw new InvalidOperationException("Default Constructor NOT Supported"); }

        /// <summary>
        /// Single-response constructor; ZeroTimeIndex must lie in 0..NTaps-1, and InputLength only
        /// steers the FFT size choice, not the lengths later calls accept.
        /// </summary>
        public Filter(Complex [] ImpulseResponse, int ZeroTimeIndex, int InputLength ) {
            Hre = Him = hre = him = null;
            int	NTaps = ImpulseResponse.Length ;
            if ( NTaps > maxResponseLength ) {
                h = H = null ;
                FFTSize = 0 ;
                throw new System.ArgumentException("Impulse Response Length Exceeds Limit of 512", "ImpulseResponse");
            }
            t0Index = ZeroTimeIndex ;
            if ( t0Index < 0 || t0Index >= NTaps ) {
                throw new System.ArgumentException("Time Zero Index must be between zero and ImpulseResponse.Length-1");
            }
            h = new Complex [ NTaps ] ;
            Array.Copy( ImpulseResponse, 0, h, 0, NTaps ) ;
            FFTSize = OptimumFFTSize( NTaps, InputLength ) ;
            // Example: 100 taps and FFTSize 512 give blocks of 413 samples, whose convolution
            // output of 413 + 99 = 512 samples fills the transform exactly.
            BlockSize = FFTSize - NTaps + 1 ;
            ComplexSizeBytes = Marshal.SizeOf(typeof(Complex) ) ;
            BlockSizeBytes = BlockSize*ComplexSizeBytes ;
			IoSizeBytes = Marshal.SizeOf( typeof( float ) )*BlockSize ;
            Block = new Complex [ FFTSize ] ;
            // Taps are zero-padded to FFTSize before the transform so H has one bin per bin of
            // each block spectrum.
            Complex [] hTemp = new Complex [ FFTSize ] ;
            Array.Copy( h, 0, hTemp, 0, NTaps ) ;
            H = new Complex [ FFTSize ] ;
            theDFT = new DFT( FFTSize ) ;
            theDFT.ForwardDFT( hTemp, ref H, FFTSize ) ;
        }
        /// <summary>
        /// Two-response constructor: FilterArray filters the real part of the input with
        /// RealImpulseResp and the imaginary part with ImagImpulseResp, each with its own zero
        /// index.
        /// </summary>
        public Filter(Complex [] RealImpulseResp, int RealTimeZeroIndex,
                      Complex [] ImagImpulseResp, int ImagTimeZeroIndex, int InputLength ) {
            H = h = null ;
            if ( RealTimeZeroIndex < 0 || RealTimeZeroIndex >= RealImpulseResp.Length ) {
                throw new System.ArgumentException("RealTimeZeroIndex must be between zero and RealImpulseResp.Length-1");
            }
            if ( ImagTimeZeroIndex < 0 || ImagTimeZeroIndex >= ImagImpulseResp.Length ) {
                throw new System.ArgumentException("ImagTimeZeroIndex must be between zero and ImagImpulseResp.Length-1");
            }
            t0Index = RealTimeZeroIndex > ImagTimeZeroIndex ? RealTimeZeroIndex : ImagTimeZeroIndex ;

            // The common axis runs from -t0Index up to the later of the two tails, so NTaps covers
            // both responses once their zero-time taps coincide.
            int tMin = -t0Index ;
            int tMaxRe = RealImpulseResp.Length-1 - RealTimeZeroIndex ;
            int tMaxIm = ImagImpulseResp.Length-1 - ImagTimeZeroIndex ;
            int tMax = tMaxRe > tMaxIm ? tMaxRe : tMaxIm ;
            int	NTaps = tMax - tMin + 1 ;
            if ( NTaps > maxResponseLength ) {
                hre = him = null ;
                Hre = Him = null ;
                FFTSize = t0Index = 0 ;
                throw new System.ArgumentException("Combined Impulse Response Length Exceeds Limit of 512");
            }
            
            // Each response is shifted right by the gap between its zero index and t0Index.
            // Example: real length 5 with zero at 2 and imaginary length 3 with zero at 0 give
            // t0Index 2, tMax 2, NTaps 5, and the imaginary taps start at index 2.
            int	indexdelta = t0Index - RealTimeZeroIndex ;
            hre = new Complex [ NTaps ] ;
            Array.Copy( RealImpulseResp, 0, hre, indexdelta, RealImpulseResp.Length ) ;
            indexdelta = t0Index - ImagTimeZeroIndex ;
            him = new Complex [ NTaps ] ;
            Array.Copy( ImagImpulseResp, 0, him, indexdelta, ImagImpulseResp.Length ) ;

            FFTSize = OptimumFFTSize( NTaps, InputLength ) ;
            BlockSize = FFTSize - NTaps + 1 ;
            ComplexSizeBytes = Marshal.SizeOf(typeof(Complex) ) ;
            BlockSizeBytes = BlockSize*ComplexSizeBytes ;
			IoSizeBytes = Marshal.SizeOf( typeof( float ) )*BlockSize ;
            Block = new Complex [ FFTSize ] ;
            Hre = new Complex [ FFTSize ] ;
            Him = new Complex [ FFTSize ] ;
            theDFT = new DFT( FFTSize ) ;

            // Each response is zero-padded to FFTSize and transformed on its own, giving the Hre
            // and Him spectra applied to the two parts of the input.
            Complex [] hretemp = new Complex [ FFTSize ] ;
            Array.Copy( hre, 0, hretemp, 0, NTaps ) ;
            theDFT.ForwardDFT( hretemp, ref Hre, FFTSize ) ;
            Complex [] himtemp = new Complex [ FFTSize ] ;
            Array.Copy( him, 0, himtemp, 0, NTaps ) ;
            theDFT.ForwardDFT( himtemp, ref Him, FFTSize ) ;
        }

        /// <summary>
        /// Picks a power-of-two FFT size, from the smallest one above FilterLength (at least 16) up
        /// to 1024, that minimises the estimated cost BlockCount * N * log2 N of filtering
        /// InputLength samples.
        /// </summary>
        private int OptimumFFTSize( int FilterLength, int InputLength ) {
            int	ForwardOrder = 16 ;
            int KOrder	= 4 ;
            // Doubling stops once the size exceeds FilterLength, so every block holds at least one
            // input sample; KOrder tracks log2 of the size.
            while( ForwardOrder <= FilterLength ) {
                ForwardOrder <<= 1 ;
                KOrder++ ;
            }
            int	SuggestedFFTSize = ForwardOrder ;
            double	RelativeLineRate = double.PositiveInfinity ;
            for ( ; KOrder <= maxPowerOfTwo; KOrder++ ) {
                int BlockLength = ForwardOrder - FilterLength + 1 ;
                int BlockCount = (InputLength+BlockLength-1)/BlockLength ;
                // Example: 100 taps and 1000 samples cost 35*128*7 = 31360 at N=128, 7*256*8 =
                // 14336 at 256, 3*512*9 = 13824 at 512, and 2*1024*10 = 20480 at 1024, so 512
                // wins. Strict < keeps the smaller size on ties.
                double	CandidateRelativeLineRate =
                    BlockCount * ForwardOrder * KOrder ;
                if ( CandidateRelativeLineRate < RelativeLineRate ) {
                    RelativeLineRate  = CandidateRelativeLineRate ;
                    SuggestedFFTSize  = ForwardOrder ;
                }
                ForwardOrder <<= 1 ;
            }
            return SuggestedFFTSize ;
        }

        /// <summary>
        /// NTaps in either mode, including any zero padding added to align the two responses.
        /// </summary>
        public int	Length { get { return (h == null) ? hre.Length : h.Length ; } }

        /// <summary>
        /// Writes one inverse-DFT block into outputBuf from Offset. The first OverlapCount samples
        /// are added to the previous block's tail, and later ones overwrite. Indices wrap modulo
        /// outputBuf.Length. On wrap, non-circular mode stops so the output keeps the buffer's
        /// length, while circular mode adds the remaining samples onto the buffer start.
        /// </summary>
        private void TransferIdft( int            Offset,
                   int	OverlapCount,
                       int	IdftSize,
                       bool     Circular,
                   Complex [] Idft,
                   ref Complex [] outputBuf ) {
            int	OutputOffset = Offset ;
            int Temp = OutputOffset ;

            bool DataRolloverFlag = false ;
            int IdftIndex = 0 ;
            for ( ; IdftIndex < OverlapCount; IdftIndex++ ) {
                outputBuf[OutputOffset] += Idft[IdftIndex] ;
                Temp = OutputOffset ;
                OutputOffset = ( OutputOffset + 1 )%outputBuf.Length ;
                if ( OutputOffset < Temp )
                    DataRolloverFlag = true ;
                if ( DataRolloverFlag && !Circular )
                    return ;
            }
            // Past the overlap, samples are assigned, since those positions hold no earlier
            // output.
            for ( ; IdftIndex < IdftSize; IdftIndex++ ) {
                if ( !DataRolloverFlag ) {
                    outputBuf[OutputOffset] = Idft[IdftIndex] ;
                    Temp = OutputOffset ;
                    OutputOffset = ( OutputOffset + 1 )%outputBuf.Length ;
                    if ( OutputOffset < Temp )
                        DataRolloverFlag = true ;
                    if ( DataRolloverFlag && !Circular )
                        return ;
                } else {
                    // After a wrap in circular mode, positions already hold output, so samples are
                    // added. IdftIndex is advanced by hand because break skips the loop increment.
                    outputBuf[OutputOffset] += Idft[IdftIndex] ;
                    Temp = OutputOffset ;
                    OutputOffset = ( OutputOffset + 1 )%outputBuf.Length ;
                    IdftIndex++ ;
                    break ;
                }
            }
            // All remaining samples lie past the wrap and accumulate onto the start of the buffer.
            for ( ; IdftIndex < IdftSize; IdftIndex++ ) {
                outputBuf[OutputOffset] += Idft[IdftIndex] ;
                Temp = OutputOffset ;
                OutputOffset = ( OutputOffset + 1 )%outputBuf.Length ;
            }
        }

        /// <summary>
        /// Reads Length float samples as raw bytes from x, filters them with h and H, and writes
        /// Length float samples to y. Each input block has zero imaginary part, and only the real
        /// part of the result is written.
        /// </summary>
        public void FilterStream(Stream x, Stream y, uint Length, bool Circular ) {
            if ( !x.CanRead )
                throw new System.ArgumentException("Input Stream Unreadable", "x");
            if ( !y.CanWrite )
                throw new System.ArgumentException("Output Stream Unwritable", "y");
            if ( Circular ) {
                if ( !x.CanSeek ) {
                    throw new System.ArgumentException
                    ( "Input Stream does not suppoort Seeking (circular convolution request)", "x" ) ;
                }
                if ( x.Length < h.Length )
                    throw new System.ArgumentException("Short Length Streams NOT Supported", "x");
            }
            // N = taps - 1 is both the overlap carried between blocks and FFTSize - BlockSize.
            int N = h.Length-1;
            byte    [] ForwardBuffer = new byte[BlockSizeBytes];
			byte    [] ReverseBuffer = new byte[BlockSizeBytes];
            float   [] InputBuffer = new float[BlockSize] ;
            float   [] OutputBuffer = new float[BlockSize] ;

            // Indices BlockSize..FFTSize-1 of this fresh block are never written below, so they
            // stay zero and pad every block for linear convolution.
            Complex [] Block = new Complex[FFTSize];
            Complex [] temp = new Complex[FFTSize];
            Complex [] dft = new Complex[FFTSize];
            Complex [] Overlap = new Complex[h.Length-1] ;

            // empty the input DFT block in case block size is less than FFTSize
            Block.Initialize() ;

            int Value = 0 ;

            // Example: Length 1000 with BlockSize 413 gives 2 full blocks and a remainder of 174,
            // so 3 passes, the last reading 174 samples.
            uint BlockCount = Length/(uint)BlockSize ;
            uint BlockRemainder = Length%(uint)BlockSize ;    // size left over...
            uint NumBlocksToProcess = BlockCount ;
            if ( BlockRemainder > 0 )	    // ... non-zero in current block
                NumBlocksToProcess++ ;
            int	BlockLength = BlockSize ;
            int	BlockSizeBytesToProcess = IoSizeBytes ;
            // True only on the first pass, when there is no earlier tail to add to the first N
            // outputs.
            bool Initialized = true ;

            for ( uint BlockIndex = 0; BlockIndex < NumBlocksToProcess; BlockIndex++ ) {
                if ( BlockIndex >= BlockCount ) {
                    InputBuffer.Initialize() ;
                    BlockLength = (int)BlockRemainder ;
                    BlockSizeBytesToProcess = BlockLength*Marshal.SizeOf(typeof(float));
                }
                Value = 0 ;
                // Stream.Read may return fewer bytes than asked, so reading loops until the block
                // is full; a read of none means the stream ended before Length samples.
                while ( Value < BlockSizeBytesToProcess ) {
                    int ReadCount = x.Read( ForwardBuffer, Value,
                                     BlockSizeBytesToProcess - Value ) ;
                    if ( ReadCount == 0 )
                        throw new EndOfStreamException("Input Stream holds fewer than Length samples");
                    Value += ReadCount ;
                }
                Buffer.BlockCopy( ForwardBuffer, 0, InputBuffer, 0,
                                  BlockSizeBytesToProcess ) ;
                for ( int i = 0; i < BlockSize; i++ ) {
                    Block[i].Re = InputBuffer[i] ;
                    Block[i].Im = 0 ;
                }
                theDFT.ForwardDFT( Block, ref dft, FFTSize ) ;

                // The elementwise product is a circular convolution of length FFTSize, which
                // equals the linear one because block plus taps fits the transform.
                for ( int i = 0; i < FFTSize; i++ )
                    dft[i] *= H[i] ;

                theDFT.InverseDFT( dft, ref temp, FFTSize ) ;
                if ( !Initialized ) {
                    for ( int i = 0; i < h.Length-1; i++ )
                        temp[i] += Overlap[i] ;
                }
                // Circular mode throws here, after the first block is read and transformed but
                // before anything is written to y.
                if ( Circular ) {
                    throw new ArgumentException("Circular convolution of streams not supported.");
                } else {
                    // Samples BlockSize..FFTSize-1 become the tail added into the next block. Only
                    // BlockLength real outputs per block are written, so y receives exactly Length
                    // samples and the final tail is not emitted.
                    for ( int i = 0; i < N; i++ )
                        Overlap[i] = temp[i+BlockSize] ;
                    for ( int i = 0; i < BlockLength; i++ )
                        OutputBuffer[i] = (float)temp[i].Re ;
                }
                Buffer.BlockCopy( OutputBuffer, 0, ReverseBuffer, 0, BlockSizeBytesToProcess ) ;
                y.Write( ReverseBuffer, 0, BlockSizeBytesToProcess ) ;
                Initialized = false ;
            }

        }
        /// <summary>
        /// Splits a spectrum into conjugate-symmetric and conjugate-antisymmetric parts, which are
        /// the transforms of the real and imaginary parts of the time signal.
        /// </summary>
        private void EvenOdd(Complex [] x, out Complex [] even, out Complex [] odd ) {
            int	Length = x.Length ;
            int	LengthDivTwo = Length >> 1 ;
            even = new Complex [ Length ] ;
            odd  = new Complex [ Length ] ;
            // Bin 0 mirrors onto itself, so its even part is its real part and its odd part its
            // imaginary part.
            even[0] = new Complex( x[0].Re, 0 ) ;
            odd[0] = new Complex( 0, x[0].Im ) ;
            // Each pass fills bin k and its mirror N-k; for N=8 the pairs are (1,7), (2,6), (3,5),
            // (4,4), and where the indices meet the even part comes out real and the odd part
            // imaginary.
            for ( int indexplus = 1, indexminus = Length-1;
                indexplus <= LengthDivTwo; indexplus++, indexminus-- ) {
                even[indexplus] = 0.5*( x[indexplus] + x[indexminus].Conjugate ) ;
                even[indexminus] = even[indexplus].Conjugate ;
                odd [indexplus]  = 0.5*( x[indexplus] - x[indexminus].Conjugate ) ;
                odd [indexminus] = -odd[indexplus].Conjugate ;
            }
        }
        /// <summary>
        /// Returns the full linear convolution of x with the taps (x.Length + NTaps - 1 samples),
        /// or, for Circular, a circular result of x.Length samples shifted left by t0Index. Works
        /// in either mode.
        /// </summary>
        public Complex [] FilterArray(Complex [] x, bool Circular) {
            int NTaps = (h == null) ? hre.Length : h.Length;

            Complex [] y = new Complex [ x.Length + NTaps - 1 ] ;
            Complex [] forward = new Complex[FFTSize];
            Complex [] inverse = new Complex[FFTSize];
            int Overlap = NTaps - 1;
            
            int blockIndex = 0 ;
            // Full blocks of BlockSize samples; the loop exits with blockIndex at the first
            // unprocessed sample.
            for ( ; blockIndex <= x.Length-BlockSize; blockIndex += BlockSize) {
                Array.Copy(x, blockIndex, Block, 0, BlockSize);
                theDFT.ForwardDFT( Block, ref forward, FFTSize);
                // The even part of the spectrum is the transform of Re(x) and the odd part that of
                // i*Im(x), so this sum filters the real part with hre and the imaginary part with
                // him.
                if ( h == null ) {
                    Complex [] evenSpectrum, oddSpectrum ;
                    EvenOdd( forward, out evenSpectrum, out oddSpectrum ) ;
                    for ( int freqindex = 0; freqindex < FFTSize; freqindex++ )
                        forward[freqindex] = evenSpectrum[freqindex]*Hre[freqindex] + oddSpectrum[freqindex]*Him[freqindex] ;
                } else {
                    for (int index=0; index<FFTSize; index++)
                        forward[index] *= H[index];
                }
                theDFT.InverseDFT( forward, ref inverse, FFTSize);
                // The previous block's last Overlap outputs already sit at
                // y[blockIndex..blockIndex+Overlap-1], so these samples are added there before the
                // rest is copied into fresh slots; y starts zeroed for the first block.
                for (int n=0; n<Overlap; n++){
                    //fold-over yk chunk to complete yk-1 chunk
                    y[blockIndex+n] += inverse[n];
                }
                //store the meat of yk chunck
                int offset = blockIndex + Overlap;
                Array.Copy( inverse, Overlap,
                            y, offset, BlockSize ) ;
            }
            if ( blockIndex < x.Length ) //now deal with remaining x-sample
            { 
                // Block still holds the previous block's samples, so positions past count are
                // zeroed before the transform.
                int count = x.Length - blockIndex;
                Array.Copy( x, blockIndex, Block, 0, count ) ;
                for (int ii=count; ii<BlockSize; ++ii){
                    Block[ii].Re = 0.0;
                    Block[ii].Im = 0.0;
                }
                theDFT.ForwardDFT( Block, ref forward, FFTSize);
                if ( h == null ) {
                    Complex [] evenSpectrum, oddSpectrum ;
                    EvenOdd( forward, out evenSpectrum, out oddSpectrum ) ;
                    for ( int freqindex = 0; freqindex < FFTSize; freqindex++ )
                        forward[freqindex] = evenSpectrum[freqindex]*Hre[freqindex] + oddSpectrum[freqindex]*Him[freqindex] ;
                } else {
                    for (int index=0; index<FFTSize; index++)
                        forward[index] *= H[index];
                }
                theDFT.InverseDFT( forward, ref inverse, FFTSize);
                for (int n=0; n<Overlap; n++){
                    //fold-over yk chunk to complete yk-1 chunk
                    y[blockIndex+n] += inverse[n];
                }
                //store the meat of yk chunck
                int offset = blockIndex + Overlap;
                // This copy ends exactly at y.Length-1, since blockIndex + Overlap + count =
                // x.Length + NTaps - 1.
                Array.Copy( inverse, Overlap, y, offset, count ) ;
            }

            //time alignment
            Complex [] tyalign = null ;
	        if ( Circular ) {
                // Folds the last NTaps-1 samples, starting at index x.Length, onto the start,
                // turning the linear result into a circular convolution of period x.Length.
                int reflect = y.Length - (NTaps-1);	
                for (int n=0; n<NTaps-1; ++n) {
                    y[n] += y[reflect + n];
                }
                tyalign = new Complex[x.Length];
                // Rotates left by t0Index so the zero-time tap adds no delay; with x.Length 8 and
                // t0Index 2, tyalign[0..5] = y[2..7] and tyalign[6..7] = y[0..1].
                if ( t0Index > 0 ) {
                    Array.Copy( y, t0Index, tyalign, 0, x.Length-t0Index ) ;
                    Array.Copy( y, 0, tyalign, x.Length-t0Index, t0Index ) ;
                } else {
                    Array.Copy( y, 0, tyalign, 0, x.Length ) ;
                }
            } else {
                tyalign = y ;
            }

            return tyalign;    
        }

        /// <summary>
        /// Filters x in place by overlap-add, keeping x.Length samples: non-circular mode drops the
        /// convolution tail past the end, and circular mode adds it onto the start through
        /// TransferIdft.
        /// </summary>
        public void FilterArrayInPlace(ref Complex [] x, bool Circular) {
            int NTaps = (h == null) ? hre.Length : h.Length ;

            Complex [] forward = new Complex[FFTSize];
            Complex [] inverse = new Complex[FFTSize];
            int Overlap = NTaps - 1;

            int	OverlapCount = 0 ;
            int	loadstart = 0 ;
            int	BlockLength = ( BlockSize > x.Length ) ? x.Length : BlockSize ;
            Block.Initialize();
            // The first block is preloaded; each pass transforms the loaded block, then loads the
            // next one.
            Array.Copy( x, 0, Block, 0, BlockLength ) ;

            int blockIndex = 0 ;
            for ( ; blockIndex <= x.Length-BlockSize; blockIndex += BlockSize) {
                theDFT.ForwardDFT( Block, ref forward, FFTSize);
                if ( h == null ) {
                    Complex [] evenSpectrum, oddSpectrum ;
                    EvenOdd( forward, out evenSpectrum, out oddSpectrum ) ;
                    for ( int freqindex = 0; freqindex < FFTSize; freqindex++ )
                        forward[freqindex] = evenSpectrum[freqindex]*Hre[freqindex] + oddSpectrum[freqindex]*Him[freqindex] ;
                } else {
                    for (int index=0; index<FFTSize; index++)
                        forward[index] *= H[index];
                }
                theDFT.InverseDFT( forward, ref inverse, FFTSize);
                // The next input block is copied out of x before TransferIdft writes this block's
                // output over x from blockIndex on, since that output covers the first taps-1
                // samples of the next block.
                loadstart = blockIndex+BlockSize ;
                BlockLength = BlockSize ;
                // When exactly BlockSize samples remain, the full block is loaded and the loop
                // runs again; a shorter rest is left for the leftover step.
                if ( loadstart >= x.Length - BlockSize ) {
                    BlockLength = x.Length - loadstart ;
                    Block.Initialize() ;
                }
                Array.Copy( x, loadstart, Block, 0, BlockLength ) ;
                TransferIdft( blockIndex, OverlapCount, FFTSize, Circular, inverse, ref x ) ;
                // Only the first block has no earlier tail in x to add to.
                OverlapCount = Overlap ;
            }
            // handle leftover
            if ( blockIndex < x.Length ) {
                int LeftoverLength = x.Length - blockIndex ;
                // The leftover transfer covers its own samples plus the NTaps-1 tail.
                int TransferLength = LeftoverLength + Overlap ;
                for ( int i = LeftoverLength; i < BlockSize; i++ ) {
                    Block[i].Re = 0 ;
                    Block[i].Im = 0 ;
                }
                theDFT.ForwardDFT( Block, ref forward, FFTSize);
                if ( h == null ) {
                    Complex [] evenSpectrum, oddSpectrum ;
                    EvenOdd( forward, out evenSpectrum, out oddSpectrum ) ;
                    for ( int freqindex = 0; freqindex < FFTSize; freqindex++ )
                        forward[freqindex] = evenSpectrum[freqindex]*Hre[freqindex] + oddSpectrum[freqindex]*Him[freqindex] ;
                } else {
                    for (int index=0; index<FFTSize; index++)
                        forward[index] *= H[index];
                }
                theDFT.InverseDFT( forward, ref inverse, FFTSize);
                TransferIdft( blockIndex, OverlapCount, TransferLength, Circular, inverse, ref x ) ;
                OverlapCount = Overlap ;
            }
            return ;
        }
        /// <summary>
        /// In single-response mode, the real and imaginary accessors both return h or H; in
        /// two-response mode, they return the aligned per-part taps and spectra.
        /// </summary>
        public Complex [] hReal     { get { return ( hre == null ) ? h : hre ; } }
        public Complex [] hImag     { get { return ( him == null ) ? h : him ; } }
        public Complex [] HReal     { get { return ( Hre == null ) ? H : Hre ; } }
        public Complex [] HImag     { get { return ( Him == null ) ? H : Him ; } }
    }
}
