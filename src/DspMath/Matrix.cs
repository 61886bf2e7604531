using System;
using System.Text;

namespace Agilent.Api.DspMath{
	/// <summary>
	/// Exception thrown when attempting to perform illegal matrix operations.
	/// </summary>
	public class MatrixDimensionException : ApplicationException{
		
		public MatrixDimensionException(string message) : base(message) { }
		
	}
	
	/// <summary>
	/// 2-dimensional matrix of complex floating point numbers
	/// </summary>
	public class Matrix {
		
		private Complex [,] a;
		private int rows = 0;
		private int cols = 0;
		
		/// <summary>
		/// Rectangular Matrix constructor
		/// </summary>
		/// <param name="rows">number of matrix rows</param>
		/// <param name="cols">number of matrix columns</param>
		public Matrix(int rows, int cols) {
			a = new Complex[rows, cols];
			this.rows = rows;
			this.cols = cols;
		}
		/// <summary>
		/// Copy constructor (deep copy)
		/// </summary>
		/// <param name="m">matrix to copy</param>
		public Matrix(Matrix m) {
			a = new Complex[m.Rows,m.Cols];
			rows = m.Rows;
			cols = m.Cols;
			for (int i=0; i<rows; i++)
				for (int j=0; j<cols; j++)
					a[i,j] = m[i,j];
		}
		/// <summary>
		/// Matrix Row count
		/// </summary>
		public int Rows { get { return rows; } }
		/// <summary>
		/// Matrix Column Count
		/// </summary>
		public int Cols { get { return cols; } }
		/// <summary>
		/// array element accessor
		/// </summary>
		public Complex this[int i ,int j] {
			get { return a[i,j]; }
			set { a[i,j] = value; }
		}
		/// <summary>
		/// matrix multiply (requires commensurate dimensions)
		/// </summary>
		public static Matrix operator *(Matrix m1, Matrix m2) {
			if (m1.Cols != m2.Rows) {
				throw new MatrixDimensionException("Inner dimensions must agree for matrix multiplication");
			}
			int commonDim = m1.Cols;
			Matrix result = new Matrix(m1.Rows,m2.Cols);
			for (int i=0; i<m1.Rows; i++)
				for (int j=0; j<m2.Cols; j++)
					for (int k=0; k<commonDim; k++)
					result[i,j] += m1[i,k]*m2[k,j];
			return result;
		}
		/// <summary>
		/// calculate non-complex transpose (i.e. conjugates left unaffected)
		/// </summary>
		public Matrix Transpose(){
			Matrix result = new Matrix(Cols,Rows);
			for (int i=0; i<Rows; i++)
				for (int j=0; j<Cols; j++)
					result[j,i] = a[i,j];
			return result;
		}
		/// <summary>
		/// calculate Hermitian (complex transpose)
		/// </summary>
		public Matrix HermitianTranspose(){
			Matrix result = new Matrix(Cols,Rows);
			for (int i=0; i<Rows; i++)
				for (int j=0; j<Cols; j++)
					result[j,i] = a[i,j].Conjugate;
			return result;
		}
		/// <summary>
		/// compute inverse of square matrix
		/// </summary>
		public Matrix Inverse() {
			// Gauss-Jordan elimination with partial pivoting. It returns null when a pivot is
			// exactly zero; near-singular matrices are not detected.
			if (Rows != Cols)
				throw new MatrixDimensionException("Cannot compute inverse of non-square matrix");
			int n = Rows;
			
			// local matrix to operate on
			Matrix wrk = new Matrix(this);
			
			// return value (initialize to identity matrix)
			Matrix result = new Matrix(n,n);
			for (int i=0; i<n; i++)
				result[i,i] = new Complex(1.0, 0.0);
			
			// for each column of wrk matrix...
			for (int col=0; col<n; col++) {
				int pivot = col;
				// The largest-magnitude pivot reduces rounding growth.
				double max = wrk[col,col].Magnitude;

				// locate the row with the (i.e. pivot) maximum value in this column
				for (int row=col+1; row<n; row++) {
					double testvalue = wrk[row,col].Magnitude;
					if ( max < testvalue ) {
						max = testvalue;
						pivot = row;
					}
				}
				
				// if not already on the diagonal...
				if( pivot != col) {
					// swap the pivot row with the row which currently resides on the
					// diagonal (for both the matrix and the identity (i.e. result) matrix)
					for(int i=0; i<n; i++) {
						Complex temp = wrk[pivot,i];
						wrk[pivot,i] = wrk[col,i];
						wrk[col,i] = temp;
						temp = result[pivot,i];
						result[pivot,i] = result[col,i];
						result[col,i] = temp;
					}
				}
				// if the current diagonal element is zero, this matrix is singular
				// and we should exit, returning null
				if (wrk[col,col] == Complex.Zero)
					return null;
			
				// subtract the appropriate multiple of the diagonal row from all other rows
				for(int i=0; i<n; i++) {
					if (i == col)
						continue;
					Complex factor = wrk[i,col] / wrk[col,col] ;
					for (int j=0; j<n; j++) {
						wrk[i, j] = wrk[i, j] - wrk[col,j]*factor;
						result[i, j] = result[i, j] - result[col,j]*factor;
					}
				}
			
				// divide each element of the diagonal row by the value of the
				// diagonal element
				Complex divisor = wrk[col,col];
				for(int i=0; i<n; i++) {
					wrk[col,i] = wrk[col,i] / divisor;
					result[col,i] = result[col,i] / divisor;
				}
			}
			return result;
		}
		/// <summary>
		/// compute Moore-Penrose generalized inverse of argument matrix
		/// </summary>
		public Matrix PseudoInverse() {
			Matrix temp1 = HermitianTranspose();
			Matrix temp = temp1*this;
			Matrix temp2 = temp.Inverse() ;
			return temp2*temp1;
		}
		/// <summary>
		/// generate textual display of matrix, compatable with MatLab
		/// </summary>
		public override string ToString() {
			StringBuilder result = new StringBuilder() ;
			int r = Rows;
			int c = Cols;
			result.Append("[\n");
			for (int i=0; i<r; i++) {
				for (int j=0; j<c; j++)
					result.AppendFormat("{0,14:F8} + {1,14:F8}i", a[i,j].Re,a[i,j].Im);
				result.Append(";\n");
			}
			result.Append("];\n");
			return result.ToString();
		}
        /// <summary>
        /// Fits a polynomial of degree n and returns coefficients in ascending powers, as
        /// EvaluatePolynomial expects. Here A is built as the transpose of the usual Vandermonde
        /// matrix, so A·A^T forms the normal matrix.
        /// </summary>
        public static double[] LeastSquaresFit( double[] x, double[] y, ushort n ) {
            int numPts = x.Length ;

		    Matrix A = new Matrix( n+1, numPts ) ;
            Matrix b = new Matrix( numPts, 1 ) ;

		    for( int i = 0; i < numPts; i++ ) {
			    A[0, i] = new Complex( 1.0, 0 ) ;
			    for( int j = 1; j <= n; j++ )
				    A[j, i] = new Complex( System.Math.Pow( x[i], j ), 0 ) ;
			    b[i, 0] = new Complex( y[i], 0 ) ;
		    }

		    Matrix ATA = A*A.Transpose(); // A'*A (w/o conjugation)
		    Matrix ATb = A*b;	// A'*b (w/o conjugation)
		    // Returns null when there are fewer than n+1 distinct x values, and the following
		    // multiply then throws.
		    Matrix ATAInverse = ATA.Inverse() ;
		    Matrix result_m = ATAInverse*ATb;

    		double[] result = new double[n+1] ;
	    	for( int i = 0; i <= n; i++ ) 
				result[i] = result_m[i, 0].Re ;
		    return result ;
	    }
	}
}
