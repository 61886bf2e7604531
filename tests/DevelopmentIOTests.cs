/*
 * Writes each DevelopmentIO text format into a fresh temporary directory and reads it back line by
 * line, and checks the MHz and Hz conversions and the exception record.
 */
#define YUHA
using System;
using System.IO;
using Agilent.Api.Diagnostics;
using Agilent.Api.DspMath;
using Xunit;

namespace DspMath.Tests
{
	public class DevelopmentIOTests
	{
		static string[] Lines(string filename)
		{
			// Reads from DevelopmentIO.Directory, which the writer test sets to a temporary path
			// ending in a separator.
			return File.ReadAllLines(Path.Combine(DevelopmentIO.Directory, filename));
		}

		[Fact]
		public void UnitConversion()
		{
			Assert.Equal(new double[] { 2400000, 0 }, DevelopmentIO.MHzToHz(new double[] { 2.4, 0 }));
			Assert.Equal(new double[] { 2.5 }, DevelopmentIO.HzToMHz(new double[] { 2500000 }));
		}

		[Fact]
		public void WriteFiles_IntoDirectory()
		{
			DevelopmentIO.Directory = Directory.CreateTempSubdirectory().FullName + Path.DirectorySeparatorChar;

			DevelopmentIO.WriteBode("bode.txt", "response", new double[] { 1e6, 2e6 }, new double[] { 0.1, 0 }, new double[] { Math.PI / 2, 0 });
			// Frequencies go out in MHz, magnitudes in dB and phases in degrees: 0.1 is -20 dB,
			// π/2 is 90, and a zero magnitude is written as -300.
			Assert.Equal(new string[] { "response", "MHz\tdB\trad", "1\t-20\t90", "2\t-300\t0" }, Lines("bode.txt"));
			DevelopmentIO.WriteBode("plain.txt", null, new double[] { 3e6 }, new double[] { 10 }, null);
			// With no title and null phases only the frequency and dB columns appear.
			Assert.Equal(new string[] { "3\t20" }, Lines("plain.txt"));
			// Frequency and magnitude arrays of different lengths are refused.
			Assert.Throws<ArgumentException>(() => DevelopmentIO.WriteBode("bad.txt", null, new double[2], new double[1], null));

			DevelopmentIO.WriteColumns("columns.txt", "ab", new double[] { 1, 2 }, new double[] { 3, 4 });
			Assert.Equal(new string[] { "ab", "1\t3", "2\t4" }, Lines("columns.txt"));
			DevelopmentIO.WriteColumns("column.txt", null, new double[] { 5 }, null);
			Assert.Equal(new string[] { "5" }, Lines("column.txt"));

			DevelopmentIO.WriteMatrix("matrix.txt", "m", new double[][] { new double[] { 1, 2 }, new double[] { 3, 4 } });
			// Each inner array becomes a column: {1, 2} and {3, 4} give the rows "1 3" and "2 4".
			Assert.Equal(new string[] { "m", "1\t3", "2\t4" }, Lines("matrix.txt"));

			DevelopmentIO.WriteComplex("complex.txt", null, new Complex[] { new Complex(1, -2) });
			Assert.Equal(new string[] { "1\t-2" }, Lines("complex.txt"));
			Assert.Throws<ArgumentNullException>(() => DevelopmentIO.WriteComplex("none.txt", null, null));
		}

		[Fact]
		public void RecordException_AppendsTheInnerChain()
		{
			DevelopmentIO.RecordException(new Exception("outer", new InvalidOperationException("inner")));
			// The record is read from the working directory, not DevelopmentIO.Directory, and only
			// its last three lines are checked: the message, each inner message indented by four
			// spaces, then an empty line.
			string[] lines = File.ReadAllLines("ExceptionRecord.txt");
			Assert.Equal(new string[] { "outer", "    inner", "" }, lines[^3..]);
		}
	}
}
