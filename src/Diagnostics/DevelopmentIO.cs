/*
 * Static helpers for development diagnostics: converting frequency arrays between MHz and Hz,
 * appending an exception's message chain to a log file, and dumping numeric arrays as
 * tab-separated text. Every writer builds its path as the shared Directory plus the given name,
 * replaces any existing file, and writes the optional header first. Calls to the writers are
 * compiled out unless the calling code defines YUHA, and calls to RecordException unless it
 * defines DEBUG.
 */
using System;
using System.IO;
using Agilent.Api.DspMath;
using System.Diagnostics;
// Suppress warnings that some methods in this class might not be called
#pragma warning disable 1591

namespace Agilent.Api.Diagnostics
{
	public class DevelopmentIO
	{
		/// <summary>
		/// Joined to the file name with no separator added, so it keeps its trailing backslash;
		/// being relative, it resolves against the process's current directory.
		/// </summary>
		public static string Directory = @"..\..\..\Data\";

		public DevelopmentIO()
		{
			throw new InvalidOperationException("The 'DevelopmentIO' class is not meant to be instantiated!");
		}
		/// <summary>
		/// Returns a new array and leaves the input as it was, so 2.4 becomes 2.4e6.
		/// </summary>
		public static double[] MHzToHz(double[] MHz)
		{
			double[] Hz = new double[MHz.Length];
			for (int i = 0; i < MHz.Length; ++i)
				Hz[i] = MHz[i]*1e6;
			return Hz;
		}
		public static double[] HzToMHz(double[] Hz)
		{
			double[] MHz = new double[Hz.Length];
			for (int i = 0; i < Hz.Length; ++i)
				MHz[i] = Hz[i]*1e-6;
			return MHz;
		}

		/// <summary>
		/// Callers compiled without DEBUG drop the call entirely, including evaluation of its
		/// argument.
		/// </summary>
		[Conditional("DEBUG")]
		public static void RecordException(Exception e)
		{
			StreamWriter sw = null;
			try
			{
				int i = 0;
				// Opens in append mode; each record is a timestamp, one message per exception in
				// the chain, then a blank line.
				sw = new StreamWriter("ExceptionRecord.txt", true);
				sw.WriteLine("{0}", DateTime.Now);
				for (Exception x = e; x != null; x = x.InnerException)
				{
					// Indents four spaces per level, so the outer message starts at column 0, its
					// inner one at 4 and the next at 8.
					for (int j = 0; j < i; j++)
						sw.Write("    ");
					sw.WriteLine("{0}", x.Message);
					i++;
				}
				sw.WriteLine();
				sw.Flush();
				sw.Close();
			}
			catch 
			{
				// Any exception from opening or writing lands here, and the writer is closed only
				// if it was created.
				if (sw != null)
				{
					sw.Flush();
					sw.Close();
				}
			}
		}

		[Conditional("YUHA")]
		public static void WriteBode(string filename, string header, double[] f, double[] mag, double[] phase)
		{
			// phase is optional: with null only two columns are written, otherwise its length must
			// match f.
			if (f == null || mag == null)
				throw new System.ArgumentNullException("f and mag arguments must be non-null");
			if (f.Length != mag.Length)
				throw new System.ArgumentException("f and mag arguments must be the same length");
			if (phase != null && phase.Length != f.Length)
				throw new System.ArgumentException("f and phase arguments must be the same length");

			TextWriter writer = new StreamWriter(Directory+filename, false);	// don't append
			if (header != null)
			{
				writer.WriteLine("{0}", header);
				writer.WriteLine((phase == null) ? "MHz\tdB" : "MHz\tdB\trad");
			}
			for (int i = 0; i < f.Length; ++i)
			{
				double fi = f[i] * 1e-6;
				// Magnitude goes to dB, so 0.1 gives -20; values under 1e-15, including zero and
				// negatives, become -300 so Log10 never gets a non-positive input.
				double magi = (mag[i] < 1e-15) ? -300.0 : 20.0 * Math.Log10(mag[i]);
				if (phase == null)
					writer.WriteLine("{0}\t{1}", fi, magi);
				else
				{
					// Radians become degrees, so Math.PI/2 is written as 90.
					double phasei = phase[i] * 180.0 / Math.PI;
					writer.WriteLine("{0}\t{1}\t{2}", fi, magi, phasei);
				}
			}
			writer.Flush();
			writer.Close();
		}

		[Conditional("YUHA")]
		public static void WriteColumns(string filename, string header, double[] a, double[] b)
		{
			if (a == null)
				throw new System.ArgumentNullException("a array cannot be null");
			if (b != null && a.Length != b.Length)
				throw new System.ArgumentException("a and b arrays must be the same length");
			 
			TextWriter writer = new StreamWriter(Directory+filename, false);
			if (header != null)
				writer.WriteLine("{0}", header);
			for (int i = 0; i < a.Length; ++i)
			{
				if (b == null)
					writer.WriteLine("{0}", a[i]);
				else
					writer.WriteLine("{0}\t{1}", a[i], b[i]);
			}
			writer.Flush();
			writer.Close();
		}
		[Conditional("YUHA")]
		public static void WriteMatrix(string filename, string header, double[][] a)
		{
			if (a == null)
				throw new System.ArgumentNullException("a array cannot be null");
			 
			TextWriter writer = new StreamWriter(Directory+filename, false);
			if (header != null)
				writer.WriteLine("{0}", header);
			int n = a.Length;
			// Each inner array is one column and the row count comes from a[0], so {{1,2},{3,4}}
			// writes "1\t3" then "2\t4".
			int length = a[0].Length;
			for (int i = 0; i < length; ++i)
			{
				for (int j = 0; j < n; ++j)
				{
					writer.Write((j>0) ? "\t{0}" : "{0}", a[j][i]);
				}
				writer.WriteLine();
			}
			writer.Flush();
			writer.Close();
		}
		[Conditional("YUHA")]
		public static void WriteComplex(string filename, string header, Complex[] a)
		{
			if (a == null)
				throw new System.ArgumentNullException("a array cannot be null");
			 
			TextWriter writer = new StreamWriter(Directory+filename, false);
			if (header != null)
				writer.WriteLine("{0}", header);
			for (int i = 0; i < a.Length; ++i)
			{
				writer.WriteLine("{0}\t{1}", a[i].Re, a[i].Im);
			}
			writer.Flush();
			writer.Close();
		}
	}
}
