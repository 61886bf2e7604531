/*
 * Represents y as a function of x, either as polynomial coefficients in ascending power or as a
 * table of sample points. fofx uses the polynomial when coefficients were given, else the table.
 * For a table, it returns the y of the nearest x, averaged over m_nSmooth neighbours on each side.
 * Xmin and Xmax report the stored range, but fofx does not check x against it.
 */
using System ;

namespace Agilent.Api.DspMath {
	public class xyFunction {
        /// <summary>
        /// Neighbours on each side that smoothedFofx averages; it starts at 0 and nothing in this
        /// class assigns it, so lookups return the nearest sample's y.
        /// </summary>
        private int			m_nSmooth = 0 ;
        private double [] 	m_x = null;
        private double [] 	m_y = null;
        private double [] 	m_coeffs = null;
        private double 		m_xMin = double.NegativeInfinity;
        private double 		m_xMax = double.PositiveInfinity;

        public xyFunction( double [] polynomialCoeffecients, double Xmin, double Xmax ) {
            if ( polynomialCoeffecients == null ) {
                throw new System.ArgumentException("NULL argument to xyFunction Constructor") ;
            }
            // Keeps the caller's array itself, so later changes to it change the function;
            // coeffs[j] multiplies x^j.
            m_coeffs = polynomialCoeffecients ;
            m_xMin = Xmin ;
            m_xMax = Xmax ;
        }
        public xyFunction( float [] polynomialCoeffecients, float Xmin, float Xmax ) {
            if ( polynomialCoeffecients == null ) {
                throw new System.ArgumentException("NULL argument to xyFunction Constructor") ;
            }
            m_coeffs = new double [polynomialCoeffecients.Length] ;
            for ( int i = 0; i < polynomialCoeffecients.Length; i++ )
                m_coeffs[i] = polynomialCoeffecients[i] ;
            m_xMin = Xmin ;
            m_xMax = Xmax ;
        }

        public xyFunction( double [] x, double [] y ) {
            if ( x.Length != y.Length ) {
                throw new System.ArgumentException("Arrays passed to constructor are not of equal length.") ;
            }
            // Keeps the caller's arrays. The range is the first and last x, which are the bounds
            // only for an ascending table, and empty arrays throw at m_x[0].
            m_x = x ;
            m_y = y ;
            m_xMin = m_x[0];
            m_xMax = m_x[m_x.Length-1];
        }
        public xyFunction( float [] x, float [] y ) {
            if ( x.Length != y.Length ) {
                throw new System.ArgumentException("Arrays passed to constructor are not of equal length.") ;
            }
            m_x = new double [x.Length] ;
            m_y = new double [y.Length] ;
            for ( int i = 0; i < x.Length; i++ ) {
                m_x[i] = x[i] ;
                m_y[i] = y[i] ;
            }
            m_xMin = m_x[0];
            m_xMax = m_x[m_x.Length-1];
        }

        public double Xmin {
            get { return m_xMin ; }
        }
        public double Xmax {
            get { return m_xMax ; }
        }
        
        /// <summary>
        /// Horner evaluation with coeffs[j] on x^j. Example: coeffs {1, 2, 3} at x = 2 give y = 3,
        /// then 2*3+2 = 8, then 2*8+1 = 17 = 1 + 2*2 + 3*4.
        /// </summary>
        public static double EvaluatePolynomial( double [] coeffs, double x ) {
            double 	y ;
            y = coeffs[coeffs.Length-1] ;
            for ( int j = coeffs.Length-2; j >= 0; j-- ) {
                y = x*y + coeffs[j] ;
            }
            return y ;
        }
        public static Complex EvaluatePolynomial( Complex [] coeffs, Complex x ) {
            Complex     y ;
            y = coeffs[coeffs.Length-1] ;
            for ( int j = coeffs.Length-2; j >= 0; j-- ) {
                y = x*y + coeffs[j] ;
            }
            return y ;
        }


		public double fofx(double x) { 
            double y ;
            // Coefficients take precedence over a table; with neither, there is no function to
            // compute.
            if ( m_coeffs != null ) {
                y = polynomialFofx( x ) ;
            } else if ( m_x != null ) {
                y = smoothedFofx( x ) ;
            } else {
                throw new System.InvalidOperationException("xyFunction: Do not know how to compute function!") ;
            }
            return y ;
        }
        protected double polynomialFofx( double x ) {
            double 	y ;
            y = m_coeffs[m_coeffs.Length-1] ;
            for ( int j = m_coeffs.Length-2; j >= 0; j-- ) {
                y = y*x + m_coeffs[j] ;
            }
            return y ;
        }
        protected double smoothedFofx( double x ) {
            int     i ;

            // A linear nearest-point search, so the table need not be sorted. Strict < keeps the
            // lowest index on ties, so x = 0.5 between samples at 0 and 1 picks index 0.
            int iClose = 0 ;
            double minDistance = System.Math.Abs(x - m_x[iClose]) ;
            for ( i = 1; i < m_x.Length; i++ ) {
                double dist = System.Math.Abs(x - m_x[i]) ;
                if ( dist < minDistance ) {
                    minDistance = dist ;
                    iClose = i ;
                }
            }
            double Sum = 0 ;
            int     j ;
            int     jMin, jMax ;

            // The window is clamped to the table, so near either end it holds fewer samples;
            // dividing by its actual size still gives the mean.
            jMin = iClose - m_nSmooth ;
            if ( jMin < 0 )
                jMin = 0 ;
            jMax = iClose + m_nSmooth ;
            if ( jMax >= m_x.Length )
                jMax = m_x.Length - 1 ;

            for ( j = jMin; j <= jMax; j++ )
                Sum += m_y[j] ;

            Sum /= ( jMax - jMin + 1 ) ;

            return Sum ;
        }

	}  // xyFunction class
}
