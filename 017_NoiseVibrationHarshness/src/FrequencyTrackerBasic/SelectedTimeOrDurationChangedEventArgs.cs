/*
 * Carries a selected time and duration as read-only doubles, and writes them to or reads them from
 * a binary stream as a pair of doubles.
 */
using System.IO;

namespace NoiseVibrationHarshness.Gui.FrequencyTrackerBasic;

public class SelectedTimeOrDurationChangedEventArgs : EventArgs
{
    private readonly double _duration;
    private readonly double _time;

    public SelectedTimeOrDurationChangedEventArgs( double time, double duration )
    {
        _duration = duration;
        _time = time;
    }

    public double Duration
    {
        get
        {
            return _duration;
        }
    }

    public double Time
    {
        get
        {
            return _time;
        }
    }

    public static void Save( BinaryWriter writer, SelectedTimeOrDurationChangedEventArgs e )
    {
        if( e is null )
        {
            // A null argument is written as two NaNs, which Load turns back into null.
            writer.Write( double.NaN );
            writer.Write( double.NaN );
            return;
        }

        // Duration is written before time, the reverse of the constructor's order, and Load reads
        // them in this same order.
        writer.Write( e.Duration );
        writer.Write( e.Time );
    }

    public static SelectedTimeOrDurationChangedEventArgs? Load( BinaryReader reader )
    {
        try
        {
            var duration = reader.ReadDouble();
            var time = reader.ReadDouble();

            if( double.IsNaN( duration ) || double.IsNaN( time ) )
            {
                return null;
            }

            return new SelectedTimeOrDurationChangedEventArgs( time, duration );
        }
        catch( EndOfStreamException )
        {
            // A stream that ends before both doubles are read also yields null.
            return null;
        }
    }
}
