/*
 * Stores a signal as an array of (X, Y) points, with a logical length kept separate from the
 * array's capacity, and draws, queries and resamples it. AddSample, AddSamples and the DataLength
 * setter grow the backing array with 300 spare slots, and each mirrors the array into the base
 * class's dataArray. The cached Y min and max are computed by Update, extended by the add methods
 * while valid, and invalidated when Data is assigned. Most X lookups go through the recursive
 * binary search in ConvertX, which needs X values in ascending order. Draw maps the visible X
 * window onto pixel columns and summarises each column as a min–max bar or an average point,
 * joining it to the previous column's span.
 */
using System;
using System.Drawing;
using System.Text;
using System.IO;
using BrivaVik.Ranges;

namespace BrivaVik.Signals
{
	/// <summary>
	/// Samples occupy data[0..dataLength); slots past dataLength are spare capacity.
	/// </summary>
	public class XYSignalD : XYSignal
	{
		protected override Signal clone()
		{
			throw new Exception( "The method or operation is not implemented." );
		}

		protected override Signal cloneEmpty()
		{
			throw new Exception("The method or operation is not implemented.");
		}

		protected override Signal cloneEmpty( int capacity )
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public override void Resize( int newSize )
		{
			Array.Resize( ref data, newSize );
			// Array.Resize yields a new array, so the base class reference must be repointed at
			// it.
			dataArray = data;
			// Shrinking below the current length also trims the logical length; growing leaves
			// dataLength unchanged.
			if ( dataLength > newSize )
				dataLength = newSize;
		}

		protected PointD[] data;

		/// <summary>
		/// Cached Y extremes, meaningful only while updated is true.
		/// </summary>
		protected double min, max;

		protected override Signal resample( int numSamples )
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public override int DataLength
		{
			get
			{
				return base.DataLength;
			}
			set
			{
				if ( value < 0 )
					throw new ArgumentOutOfRangeException( StringResources.GetString( 4607 ) );

				if ( dataLength != value )
				{
					dataLength = value;
					// Growing past capacity reallocates with 300 extra slots, e.g. length 1000 on
					// a 500-slot array gives 1300 slots.
					if ( dataLength > data.Length )
						Array.Resize<PointD>( ref data, dataLength + 300 );

					OnChanged( this, new EventArgs() );
				}
			}
		}

		public override RangeD RangeX
		{
			get
			{
				// The first and last samples give the X range, which relies on ascending X; null
				// or empty data yields (0, 0).
				return data == null || dataLength == 0 ? new RangeD(0, 0) :
					new RangeD(data[0].X, data[dataLength - 1].X);
			}
		}

		public override RangeD RangeY
		{
			get
			{
				if ( !updated )
					Update();

				return new RangeD( min, max );
			}
		}

		public PointD[] Data
		{
			get { return data; }
			set
			{
				// Assigning an array leaves dataLength as it was; clearing updated makes the next
				// RangeY or Draw rescan.
				data = value;
				dataArray = value;
				updated = false;
			}
		}

		public XYSignalD()
			: base()
		{			
		}

		public XYSignalD( XYSignalD s )
			: this( s, true )
		{
		}
		protected XYSignalD( XYSignalD s, bool copyData )
			: base( s )
		{
			// With copyData false only base state is copied and data is left unset.
			if ( copyData )
			{
				// The array is cloned so the two signals do not share one backing store.
				data = (PointD[])s.data.Clone();
				dataArray = data;
				min = s.min;
				max = s.max;
			}
			// Even copied extremes are marked stale, so the copy rescans on first use.
			updated = false;
		}

		public XYSignalD( int initialCapacity )
			: this()
		{
			if ( initialCapacity < 0 )
				throw new ArgumentOutOfRangeException( Resources.stringInitialCapacityCannotBeNegative, Resources.stringInitialCapacity );

			// Only capacity is set here; dataLength is not changed.
			data = new PointD[initialCapacity];
			dataArray = data;
		}

		public XYSignal Clone()
		{
			return ( XYSignal )clone();
		}
		public XYSignal CloneEmpty()
		{
			return ( XYSignal )cloneEmpty();
		}

		public override void Update()
		{
			if ( data != null )
			{
				// Seeding min and max with the first Y means no later value can be both below min
				// and above max, so else-if suffices; Ys 3, 1, 5 give min 1, max 5.
				max = min = data[0].Y;
				for ( int i = 1; i < dataLength; i++ )
				{
					if ( data[i].Y < min )
						min = data[i].Y;
					else if ( data[i].Y > max )
						max = data[i].Y;
				}
				updated = true;
			}
		}

		public override BrivaVik.Ranges.RangeD GetRangeY( BrivaVik.Ranges.RangeD rangeX )
		{
			// Both bounds are turned into sample indices by binary search, so each must lie inside
			// RangeX or ConvertX throws.
			return ArrayTools.Range( data, ConvertX( rangeX.Low ), ConvertX( rangeX.High ) );
		}

		public override BrivaVik.Ranges.RangeD GetRangeY( double start, double end )
		{
			return ArrayTools.Range( data, ConvertX( start ), ConvertX( end ) );
		}

		public override void Draw( Graphics g, Rectangle canvas, RangeD rangeX, RangeD rangeY, Rectangle clip, Pen pen, DrawingMethods method )
		{
			if ( data != null && dataLength > 0 )
			{
				if ( !updated )
					Update();

				// Nothing is drawn when the requested X window misses the data.
				if ( !rangeX.Intersects( RangeX ) )
					return;

				RangeD drawX = rangeX.Intersection( RangeX );
				// Pixel columns covering the visible data, by linear mapping: window 0..10 on a
				// canvas from 100 to 300 with data 5..20 gives columns 200..300.
				RangeI a = new RangeI( ( int )( canvas.Left + ( drawX.Low - rangeX.Low ) / rangeX.Length * ( canvas.Right - canvas.Left ) ),
					( int )( canvas.Left + ( drawX.High - rangeX.Low ) / rangeX.Length * ( canvas.Right - canvas.Left ) ) );
				RangeI b = new RangeI( clip.Left, clip.Right );
				if ( a.Intersects( b ) )
				{
					// Only columns that are both visible and inside the clip rectangle are drawn.
					b = a.Intersection( b );

					// find the y stretch factor
					double yStretch = ( canvas.Top - canvas.Bottom ) / rangeY.Length;
					// Top minus Bottom is negative, so higher Y values land on lower screen rows;
					// Top 0, Bottom 100, rangeY 0..50 gives yStretch -2 and yShift 100, putting Y
					// 25 on row 50.
					double yShift = canvas.Bottom - rangeY.Low * yStretch;

					// A zero-length Y range makes the division infinite or NaN and is rejected
					// here.
					if ( double.IsNaN( yStretch ) || double.IsInfinity( yStretch ) )
						throw new BrivaVikException( "yStretch is of the wrong value!" );

					if ( double.IsNaN( yShift ) || double.IsInfinity( yShift ) )
						throw new BrivaVikException( "yShift is of the wrong value!" );

					// Data units per pixel column.
					double xSpan = rangeX.Length / canvas.Width;

					// draw the data line by line
					RangeD xSampleSpan = new RangeD();
					// prevSampleLocation holds the pixel rows drawn in the previous column so each
					// column can be joined to the last.
					RangeI sRange = new RangeI(), prevSampleLocation = new RangeI();

					// draw first sample segment

					if ( RangeX.Low < rangeX.Low )
					{
						// Data starts left of the window, so the first join begins at the sample
						// found at the window's left edge.
						int y = ( int )( yShift + data[ConvertX( rangeX.Low )].Y * yStretch );
						prevSampleLocation = new RangeI( y, y );
					}
					else
					{
						// Otherwise the first join begins at the first sample.
						int y = ( int )( yShift + data[ConvertX( RangeX.Low )].Y * yStretch );
						prevSampleLocation = new RangeI( y, y );
					}

					// Seeds the span's right edge so the first pass covers columns b.Low-1 to
					// b.Low+1 in data units; each later pass covers one column, from i to i+1.
					xSampleSpan.High = rangeX.Low + ( b.Low - 1 - canvas.Left ) * xSpan;

					for ( int i = b.Low; i <= b.High; )
					{
						xSampleSpan.Low = xSampleSpan.High;
						xSampleSpan.High = rangeX.Low + ( i + 1 - canvas.Left ) * xSpan;

						if ( RangeX.Intersects( xSampleSpan ) )
						{
							// Indices of the samples whose X falls inside this column's span.
							sRange = ConvertX( RangeX.Intersection( xSampleSpan ) );

							// Too few samples for a summary here, so individual points are joined
							// instead.
							if ( sRange.Length < 2 )
							{
								// The column's left sample lies inside it: a one-pixel line runs
								// from that sample to the next.
								if ( sRange.Length == 1 && xSampleSpan.Includes( data[sRange.Low].X ) )
								{
									int y0 = ( int )( yShift + data[sRange.Low].Y * yStretch );
									int y1 = ( int )( yShift + data[sRange.High].Y * yStretch );
									prevSampleLocation.High = prevSampleLocation.Low = y1;

									g.DrawLine( pen, i, y0, i + 1, y1 );
								}
								else
								{
									// Otherwise reach for the next sample, which may lie several
									// columns to the right, and draw straight to it.
									sRange.High++;
									xSampleSpan.High = data[sRange.High].X;

									// draw the small segment of samples as a continuous segments


									// first connect the last point to the new point
									int x2 = ( int )( canvas.Left + ( data[sRange.High].X - rangeX.Low ) / xSpan );

									int y2 = ( int )( yShift + data[sRange.High].Y * yStretch );
									// The segment's start row comes from the previous column's
									// span through Limit, tying it to what was last drawn.
									int hi2 = prevSampleLocation.Limit( y2 );
									prevSampleLocation.High = prevSampleLocation.Low = y2;
									if ( x2 > i )
									{
										g.DrawLine( pen, i, hi2, x2, y2 );
									}
									else
									{
										g.DrawLine( pen, i, hi2, i + 1, y2 );
									}
									if ( x2 > i )
									{
										// Jumps over the columns the long segment covered; with
										// the i++ below the next pass starts at column x2.
										i = x2 - 1;
									}
								}
							}
							else
							{
								if ( method == DrawingMethods.Min_Max )
								{
									// Pixel span of the Y minimum and maximum of the column's
									// samples.
									RangeI plotLoc = ( ( RangeI )( yShift + ArrayTools.Range( data, sRange.Low, sRange.High ) * yStretch ) );
									if ( plotLoc.Length == 0 )
									{
										int midLoc = plotLoc.Low;
										int newHi = prevSampleLocation.Limit( midLoc );

										g.DrawLine( pen, i, newHi, i + 1, midLoc );
									}
									else
									{
										// When this span does not overlap the previous one, a
										// connector is drawn first so the trace has no gap.
										if ( !plotLoc.Intersects( prevSampleLocation ) )
										{
											int preHit, closePre;
											preHit = prevSampleLocation.Limit( plotLoc.Low ); closePre = plotLoc.Limit( preHit );
											g.DrawLine( pen, i, preHit, i + 1, closePre );
										}
										int lo = plotLoc.Low, hi = plotLoc.High;
										// The column's min–max bar is drawn vertically at i + 1.
										g.DrawLine( pen, i + 1, lo, i + 1, hi );
									}
									// The next column joins to this whole span.
									prevSampleLocation = plotLoc;
								}
								else if ( method == DrawingMethods.Average )
								{
									// The column is reduced to the mean Y of its samples.
									int avgLoc = ( int )( yShift + ArrayTools.Average( data, sRange.Low, sRange.High ) * yStretch );
									int avgHit = prevSampleLocation.Limit( avgLoc );
									prevSampleLocation.High = prevSampleLocation.Low = avgLoc;

									g.DrawLine( pen, i, avgHit, i + 1, avgLoc );
								}
								else
								{
									throw new BrivaVikException( "I don't know how to do drawing method " + method );
								}
							}
						}
						i++;
					}
				}
			}
		}

		public override void Invert()
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public override void Stretch( double scale, double center )
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public override void Scale( double scale )
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public override void ExtendLeft( int numSamples, double value )
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public override void ExtendRight( int numSamples, double value )
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public override void TruncateLeft( int numSamples )
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public override void TruncateRight( int numSamples )
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public void AddSample( double x, double y )
		{
			if ( data == null || dataLength == data.Length )
				ResizeData();

			data[dataLength].X = x;
			data[dataLength].Y = y;
			dataLength += 1;
			// Cached extremes are extended only while valid; otherwise the next Update recomputes
			// them.
			if ( updated )
			{
				if ( y < min )
					min = y;
				else if ( y > max )
					max = y;
			}

			OnChanged( this, new EventArgs() );
		}

		public void AddSample( PointD sample )
		{
			AddSample( sample.X, sample.Y );
		}

		public void AddSamples( double[] xs, double[] ys )
		{
			if ( xs.Length != ys.Length )
				throw new ArgumentException( Resources.stringXsAndYsMustHaveIdenticalLengths );

			if ( data == null || dataLength + xs.Length > data.Length )
				ResizeData( xs.Length + 300 );

			for ( int i = 0; i < xs.Length; i++ )
			{
				// New points are written after the existing dataLength entries.
				data[i + dataLength].X = xs[i];
				data[i + dataLength].Y = ys[i];
			}
			dataLength += xs.Length;

			if ( updated )
			{
				// calculate the new min and max
				RangeD sRange = ArrayTools.Range( ys );
				if ( sRange.Low < min )
					min = sRange.Low;

				if ( sRange.High > max )
					max = sRange.High;
			}

			OnChanged( this, new EventArgs() );
		}

		public void AddSamples( PointD[] samples )
		{
			if ( data == null || dataLength + samples.Length > data.Length )
				ResizeData( samples.Length + 300 );

			for ( int i = 0; i < samples.Length; i++ )
			{
				data[i + dataLength] = samples[i];
			}
			dataLength += samples.Length;

			if ( updated )
			{
				// calculate the new min and max
				for ( int i = 0; i < samples.Length; i++ )
				{
					if ( samples[i].Y < min )
						min = samples[i].Y;
					else if ( samples[i].Y > max )
						max = samples[i].Y;
				}
			}

			OnChanged( this, new EventArgs() );
		}

		public double GetY( double x )
		{
			// Linear interpolation between the sample bracketing x and the next one: samples (0,
			// 0) and (2, 4) give 2 at x = 1.
			if ( RangeX.Excludes( x ) )
				throw new ArgumentOutOfRangeException( Resources.stringCannotGetYForXThatsOutsideOfRange );

			int low = ConvertX( x );

			if ( low == data.Length - 1 )
				return data[low].Y;
			else
				return data[low].Y + ( x - data[low].X ) * ( data[low + 1].Y - data[low].Y ) / ( data[low + 1].X - data[low].X );
		}

		public SignalD ConvertToSignalD( double samplingRate )
		{
			SignalD s = new SignalD();
			// The point count is truncated; X from 0 to 2 at rate 10 gives 20 points.
			int samples = ( int )( RangeX.Length * samplingRate );
			int si = 0;
			int dIndex = 0;
			double x;

			s.OffsetX = data[0].X;
			s.ScaleX = 1 / samplingRate;
			s.UnitY = UnitY;
			s.UnitX = UnitX;

			s.Data = new double[samples];

			if ( samples > 0 )
			{
				for ( int d = dIndex; d < samples; d++ )
				{
					x = s.ConvertX( d );
					// si only moves forward across the loop, so the walk through the samples is
					// linear in total.
					while ( data[si + 1].X < x )
						si += 1;

					s.Data[d] = data[si].Y + ( x - data[si].X ) * ( data[si + 1].Y - data[si].Y ) / ( data[si + 1].X - data[si].X );
				}
			}

			return s;
		}

		/// <summary>
		/// Returns the lower index of the sample pair bracketing x; for X values 0, 1, 2, 3 and x =
		/// 3 the result is 2.
		/// </summary>
		public override int ConvertX( double x )
		{
			if ( RangeX.Excludes( x ) )
				throw new ArgumentOutOfRangeException( Resources.stringGivenArgumentIsOutsideOfTheSignalsRange );

			int i;
			ConvertX( x, out i, 0, dataLength - 1 );
			return i;
		}

		public void ConvertX( double x, out int xOut, int start, int end )
		{
			if ( start < 0 || start >= dataLength )
				throw new ArgumentOutOfRangeException( Resources.stringStartIsOutsideOfTheRangeOfData );

			if ( end < 0 || end >= dataLength )
				throw new ArgumentOutOfRangeException( Resources.stringEndIsOutsideOfTheRangeOfData );

			if ( end < start )
				throw new ArgumentException( Resources.stringEndMustBeBiggerThanStart + start + ", " + end + Resources.stringValues );

			// Each call keeps data[start].X <= x <= data[end].X, which the bisection below
			// preserves.
			if ( this.data[start].X > x )
				throw new ArgumentOutOfRangeException( Resources.stringCouldNotFindTheRequestedX );

			if ( this.data[end].X < x )
				throw new ArgumentOutOfRangeException( Resources.stringCouldNotFindTheRequestedX );

			// Bracket narrowed to adjacent samples (or one), so start is the answer.
			if ( end - start <= 1 )
			{
				xOut = start;
				return;
			}

			int mid = ( start + end ) / 2;

			if ( this.data[mid].X > x )
				ConvertX( x, out xOut, start, mid );
			else
				ConvertX( x, out xOut, mid, end );
		}

		protected RangeI ConvertX( RangeD x )
		{
			if ( !RangeX.Intersects( x ) )
				throw new ArgumentOutOfRangeException( Resources.stringGivenArgumentIsOutsideOfTheSignalsRange );

			int y;
			RangeI ret = new RangeI();

			// Bounds outside the data are clipped: a low bound left of RangeX maps to index 0, a
			// high bound right of it to the last index.
			if ( RangeX.Includes( x.Low ) )
			{
				ConvertX( x.Low, out y, 0, dataLength - 1 );
				ret.Low = y;
			}
			else
			{
				ret.Low = 0;
			}

			if ( RangeX.Includes( x.High ) )
			{
				// The high bound's search starts at the low index, since it cannot lie before it.
				ConvertX( x.High, out y, ret.Low, dataLength - 1 );
				ret.High = y;
			}
			else
			{
				ret.High = dataLength - 1;
			}

			return ret;
		}

		public override double ConvertX( int x )
		{
			return data[x].X;
		}

		protected RangeD ConvertX( RangeI x )
		{
			return new RangeD( data[x.Low].X, data[x.High].X );
		}

		protected void ResizeData()
		{
			ResizeData( 300 );
		}

		protected void ResizeData( int numToAdd )
		{
			// A missing array is created with numToAdd slots; otherwise numToAdd slots are
			// appended, keeping existing samples.
			if ( data == null )
				data = new PointD[numToAdd];
			else
				Array.Resize<PointD>( ref data, data.Length + numToAdd );

			dataArray = data;
		}

		public override void Save( System.IO.BinaryWriter bw )
		{
			throw new Exception( Resources.stringSaveSignalTypeNotYetSupported );
		}
	}
}
