using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace BrivaVik.Signals {
	/// <summary>Provides static methods to export the contents of a Signal object
	/// in predefined file formats.</summary>
	/// <remarks>Supported formats are:
	///	<ul><li>CSV: Comma Seperated Values</li><li>TSV: Tab Seperated Values</li></ul></remarks>
	public static class SignalExport {
		
		#region CSV

		/// <summary>Exports the data as CSV (Comma Seperated Values)</summary>
		/// <param name="filename">Filename in which the contents of the signals should
		/// be writen.</param>
		/// <param name="xTitle">Name for the value on the X axis.</param>
		/// <param name="yTitle">Name for the value on the Y axis.</param>
		/// <param name="s">Signals which should be exported to the file.</param>
		public static void ToCSV(string filename, string xTitle, string yTitle, Signal s){
			ToDelimitedTextFile(filename, xTitle, yTitle, ',', s);
		}

		/// <summary>Exports the data as CSV (Comma Seperated Values)</summary>
		/// <param name="filename">Filename in which the contents of the signals should
		/// be writen.</param>
		/// <param name="s">Signals which should be exported to the file.</param>
		public static void ToCSV(string filename, IList<Signal1> s) {
			ToDelimitedTextFile(filename, "", ',', s);
		}

		/// <summary>Exports the data as CSV (Comma Seperated Values)</summary>
		/// <param name="filename">Filename in which the contents of the signals should
		/// be writen.</param>
		/// <param name="s">Signals which should be exported to the file.</param>
		public static void ToCSV(string filename, params Signal1[] s) {
			ToDelimitedTextFile(filename, "", ',', s);
		}

		/// <summary>Exports the data as CSV (Comma Seperated Values)</summary>
		/// <param name="filename">Filename in which the contents of the signals should
		/// be writen.</param>
		/// <param name="xTitle">Name for the value on the X axis.</param>
		/// <param name="s">Signals which should be exported to the file.</param>
		public static void ToCSV(string filename, string xTitle, params Signal1[] s) {
			ToDelimitedTextFile(filename, xTitle, ',', s);
		}

		/// <summary>Exports the data as CSV (Comma Seperated Values)</summary>
		/// <param name="filename">Filename in which the contents of the signals should
		/// be writen.</param>
		/// <param name="xTitle">Name for the value on the X axis.</param>
		/// <param name="s">Signals which should be exported to the file.</param>
		public static void ToCSV(string filename, string xTitle, IList<Signal1> s) {
			ToDelimitedTextFile(filename, xTitle, ',', s);
		}

		/// <summary>
		/// XYSignalD points are written as quoted X and Y values. The header comes from the unit
		/// quantities.
		/// </summary>
		public static void ToCSV(string filename, XYSignalD s){
			ToDelimitedTextFile(filename, ',', s);
		}
		public static void ToCSV(string filename, params XYSignalD[] s){
			ToDelimitedTextFile(filename, ',', s);
		}

		#endregion

		#region TSV

		/// <summary>Exports the data as TSV (Tab Seperated Values)</summary>
		/// <param name="filename">Filename in which the contents of the signals should
		/// be writen.</param>
		/// <param name="xTitle">Name for the value on the X axis.</param>
		/// <param name="yTitle">Name for the value on the Y axis.</param>
		/// <param name="s">Signals which should be exported to the file.</param>
		public static void ToTSV(string filename, string xTitle, string yTitle, Signal s){
			ToDelimitedTextFile(filename, xTitle, yTitle, '\t', s);
		}

		/// <summary>Exports the data as TSV (Tab Seperated Values)</summary>
		/// <param name="filename">Filename in which the contents of the signals should
		/// be writen.</param>
		/// <param name="xTitle">Name for the value on the X axis.</param>
		/// <param name="s">Signals which should be exported to the file.</param>
		public static void ToTSV(string filename, string xTitle, params Signal1[] s) {
			ToDelimitedTextFile(filename, xTitle, '\t', s);
		}

		#endregion

		#region Implementation

		/// <summary>Exports the data in a delimited text file format.</summary>
		/// <param name="filename">Filename in which the contents of the signals should
		/// be writen.</param>
		/// <param name="xTitle">Name for the value on the X axis.</param>
		/// <param name="yTitle">Name for the value on the Y axis.</param>
		/// <param name="delimitor">Value that should be used as a seperator between all values.</param>
		/// <param name="s">Signals which should be exported to the file.</param>
		public static void ToDelimitedTextFile(string filename, string xTitle, string yTitle, char delimitor, Signal s){
			StreamWriter sw=null;
			SignalS ss;
			int i;
			
			try{
				sw = File.CreateText(filename);

				sw.WriteLine("\"" + xTitle + "\"" + delimitor + "\"" + yTitle + "\"");

				// Raw samples are scaled here. With OffsetX 0.5, ScaleX 0.1 and i = 3, x is 0.8.
				if(s is SignalS){ // Short signal
					ss=(SignalS)s;
					for(i=0; i<s.Data.Length; i++){
						sw.WriteLine((ss.OffsetX + i * ss.ScaleX).ToString() + delimitor + (ss.OffsetY + ss.Data[i] * ss.ScaleY).ToString());
					}
				}else if(s is SignalUS){
					SignalUS sus=(SignalUS) s;
					for(i=0; i<s.Data.Length; i++){
						sw.WriteLine(sus.ConvertX(i).ToString() + delimitor + sus.GetValue(i).ToString());
					}
				}else{
					// The title line has already been written at this point, so an unsupported
					// type leaves a file holding only that line. The finally block still closes
					// it.
					throw new NotSupportedException("Signal type " + s.GetType().Name + " is not supported");
				}
			}finally{
				if(sw!=null) sw.Close();
			}

		}

		/// <summary>
		/// Exports the data in a delimited text file format.
		/// </summary>
		/// <param name="filename">The filename.</param>
		/// <param name="xTitle">The title of the x axis.</param>
		/// <param name="delimitor">The delimitor.</param>
		/// <param name="l">The list of signals.</param>
		public static void ToDelimitedTextFile(string filename, string xTitle, char delimitor, IList<Signal1> l) {
			// This check runs before the file is created, so an inconsistent list throws without
			// creating or truncating the target file.
			if(!checkConsistency(l))
				throw new ArgumentException("List of signals must be consistent");

			string line=null;
			StreamWriter sw=File.CreateText(filename);
			double val;
			int xi=-1, i;


			try {
				line = "\"" + xTitle + "\"";

				for(int j=0; j<l.Count; j++) {
					// A null entry still gets an empty header cell, so every column stays at its
					// list index.
					var yt = (l[j]==null) ? "" : l[j].Text;
					// The x column is taken from the first non-null signal. The consistency check
					// makes its ScaleX, OffsetX and Length valid for every other column.
					if (xi==-1 && l[j] != null) {
						xi = j;
					}
					line = line + delimitor + "\"" + yt + "\"";
				}
				
				sw.WriteLine(line);

				line = "";
				// The units row uses the first non-empty UnitX.Quantity found, since all signals
				// share one x column.
				for(i=0; i<l.Count; i++) {
					if(l[i]!=null) {
						if(l[i].UnitX!=null) {
							if(l[i].UnitX.Quantity!=null) {
								if(l[i].UnitX.Quantity!="") {
									line=l[i].UnitX.Quantity;
									break;
								}
							}
						}
					}
				}
				line = "\"" + line  + "\"";

				for(int j=0; j<l.Count; j++) {
					string yt="";
					if(l[j]!=null) {
						if(l[j].UnitY!=null) {
							if(l[j].UnitY.Quantity!=null) {
								yt= l[j].UnitY.Quantity;
							}
						}
					}
					line = line + delimitor + "\"" + yt + "\"";
				}
				
				sw.WriteLine(line);

				// GetValue(i) on the other signals relies on the consistency check having made
				// every Length equal to l[xi].Length.
				for(i=0; i<l[xi].Length; i++){
					val=l[xi].ConvertX(i);
					line = val.ToString();
					for(int j=0; j<l.Count; j++){
						if(l[j]!=null){
							line = line + delimitor + l[j].GetValue(i);
						}else
							line = line + delimitor + "";
					}
					sw.WriteLine(line);
				}
				
			} finally {
				sw?.Close();
			}
		}

		/// <summary>
		/// Exports the data in a delimited text file format.
		/// </summary>
		/// <param name="filename">The filename.</param>
		/// <param name="delimitor">The delimitor.</param>
		/// <param name="s">The signals.</param>
		public static void ToDelimitedTextFile(string filename, char delimitor, params XYSignalD[] s){
			StreamWriter sw=File.CreateText(filename);
			string line;
			int i, j;

			try {
				// An empty array produces an empty file with no header.
				if(s.Length > 0) {
					line = "\"" + s[0].UnitX.Quantity + "\"" + delimitor + "\"" + s[0].UnitY.Quantity + "\"";
					for(j=1; j<s.Length; j++) {
						// A null entry after the first is left out of both the header and the
						// rows, so the columns shift left rather than leaving a gap.
						if(s[j] != null)
							line = line + delimitor + "\"" + s[j].UnitX.Quantity + "\"" + delimitor + "\"" + s[j].UnitY.Quantity + "\"";
					}
					sw.WriteLine(line);
					
					// The row count comes from s[0]. FormatPoint pads shorter signals and cuts off
					// points past that count.
					for(i=0; i<s[0].Length; i++){
						line = FormatPoint(s[0], i, delimitor);
						for(j=1; j<s.Length; j++){
							if(s[j]!=null){
								line = line + delimitor + FormatPoint(s[j], i, delimitor);
							}
						}
						sw.WriteLine(line);
					}
				}
			} finally {
				sw?.Close();
			}
		}

		public static void ToDelimitedTextFile(string filename, char delimitor, XYSignalD s){
			StreamWriter sw=File.CreateText(filename);
			int i;

			try {
				sw.WriteLine("\"" + s.UnitX.Quantity + "\"" + delimitor + "\"" + s.UnitY.Quantity + "\"");
					
				for(i=0; i<s.DataLength; i++) {
					sw.WriteLine(FormatPoint(s,i,delimitor));
				}
			} finally {
				sw?.Close();
			}
		}


		/// <summary>
		/// Any signal that is not an XYSignalD is written as an empty pair.
		/// </summary>
		private static string FormatSignalPoint(XYSignal signal, int index, char delimitor) {
			if(signal is XYSignalD) return FormatPoint((XYSignalD)signal, index, delimitor);
			return "\"\"" + delimitor + "\"\"";
		}

		private static string FormatPoint(XYSignalD signal, int index, char delimitor){
			// An index out of range yields an empty quoted pair, which keeps the two columns of
			// each signal aligned.
			if(index<0 || index>=signal.DataLength) return "\"\"" + delimitor + "\"\"";
			return "\"" + signal.Data[index].X + "\"" + delimitor + "\"" + signal.Data[index].Y + "\"";
		}
		#endregion

		#region Check for consistency
		/// <summary>
		/// Only non-null signals are compared, and the first one sets the reference ScaleX, OffsetX
		/// and Length, with NaN meaning "not yet set". An empty or all-null list passes.
		/// </summary>
		private static bool checkConsistency(IList<Signal1> l) {
			double x=double.NaN, ox=double.NaN, n=double.NaN;

			for(int i=0; i<l.Count; i++) {
				if(l[i] != null){
					if(double.IsNaN(x))
						x = l[i].ScaleX;
					else if(x != l[i].ScaleX)
						return false;
					if(double.IsNaN(ox))
						ox = l[i].OffsetX;
					else if(ox != l[i].OffsetX)
						return false;
					if(double.IsNaN(n))
						n = l[i].Length;
					else if(n != l[i].Length)
						return false;
				}
			}
			return true;
		}
		#endregion

		/// <summary>Exports the data as delimited text file</summary>
		/// <param name="filename">Filename in which the contents of the signals should
		/// be writen.</param>
		/// <param name="delimitor">Value that should be used as a seperator between all values.</param>
		/// <param name="s">Signals which should be exported to the file.</param>
		public static void ToDelimitedTextFile(string filename, char delimitor, params Signal1[] s){
			StreamWriter sw=File.CreateText(filename);

			try {
				// Each signal takes two columns, its own x and its value, and both header cells
				// carry its Text.
				string line = "\"" + s[0].Text + "\"" + delimitor + "\"" + s[0].Text + "\"";
				for(int i=1; i<s.Length; i++)
					line = line + delimitor + "\"" + s[i].Text + "\"" + delimitor + "\"" + s[i].Text + "\"";
				
				sw.WriteLine(line);

				// The row count is the longest signal. With lengths 3 and 5 there are 5 rows, and
				// rows 3 and 4 of the shorter signal are empty cells.
				int rows = 0;
				foreach(Signal1 sig in s) rows = Math.Max(rows, sig.Data.Length);
				for(int i=0; i<rows; i++) {
					// Each signal's x is computed from its own offset and scale, so the signals
					// need not share an x axis.
					if(s[0].Data.Length > i)
						line = (s[0].OffsetX + i*s[0].ScaleX).ToString() + delimitor + s[0].GetValue(i).ToString();
					else
						line = "" + delimitor;

					for(int j=1; j<s.Length; j++) {
						if(s[j].Data.Length > i)
							line = line + delimitor + (s[j].OffsetX + i * s[j].ScaleX) + delimitor + s[j].GetValue(i).ToString();
						else
							line = line + delimitor + delimitor;
					}
					sw.WriteLine(line);
				}
			}finally{
				sw?.Close();
			}
		}
	}
}
