using System;
using System.IO;
using CylinderCompression;
using CylinderCompression.Analyser;
using Velbebex.Automotive;
using Xunit;

public class FileLoaderTests
{
    /// <summary>
    /// Host's static constructor runs on this first call, so registration is done before any file
    /// is loaded.
    /// </summary>
    public FileLoaderTests() => Host.Ensure();

    static byte[] Save(CompressionTestArguments args)
    {
        var stream = new MemoryStream();
        // Disposing the writer flushes it and closes the stream; MemoryStream.ToArray still
        // returns the bytes after close.
        using (var writer = new BinaryWriter(stream))
        {
            FileLoader.Save(writer, args);
        }

        return stream.ToArray();
    }

    static CompressionTestArguments Load(byte[] file, bool sensorCylinderSelectable = true)
    {
        using var reader = new BinaryReader(new MemoryStream(file));
        return FileLoader.Load(reader, null, sensorCylinderSelectable);
    }

    [Fact]
    public void SavedTestLoadsBackTheSame()
    {
        var args = new CompressionTestArguments
        {
            CylinderCount = 6,
            CylinderDisplacement = 0.5,
            CompressionRatio = 10.2,
            SensorVolume = 0.006,
            UsePressureSensor = true,
            CompensateForSensor = false,
            SensorCylinder = 2,
            IsOem = true,
            OemSelectionNumber = 5,
            TimeOfCapture = new DateTime(2024, 5, 6, 7, 8, 9),
            ChannelA = CrankingCapture.Voltage(new[] { 0.6, 0.6, 0.6, 0.6, 0.6, 0.6 }),
            ChannelB = CrankingCapture.Pressure(6, 1, 150),
        };
        args.FiringOrder = FiringOrder.Parse("1-4-2-5-3-6");

        var loaded = Load(Save(args));

        Assert.Equal(6, loaded.CylinderCount);
        Assert.Equal("1-4-2-5-3-6", loaded.FiringOrder.ToString());
        Assert.Equal(0.5, loaded.CylinderDisplacement);
        Assert.Equal(10.2, loaded.CompressionRatio);
        Assert.Equal(0.006, loaded.SensorVolume);
        Assert.True(loaded.UsePressureSensor);
        Assert.False(loaded.CompensateForSensor);
        Assert.Equal(2, loaded.SensorCylinder);
        Assert.Equal(5, loaded.OemSelectionNumber);
        Assert.Equal(args.TimeOfCapture, loaded.TimeOfCapture);
        Assert.Equal(args.ChannelA.Data, loaded.ChannelA.Data);
        Assert.Equal(args.ChannelA.ScaleX, loaded.ChannelA.ScaleX);
        Assert.Equal(args.ChannelB.Data, loaded.ChannelB.Data);
        Assert.True(loaded.CaptureValid);
    }

    [Fact]
    public void FileTheProgramCannotShowIsRefused()
    {
        var args = new CompressionTestArguments { SensorCylinder = 2, ChannelA = CrankingCapture.Voltage(new[] { 0.6, 0.6, 0.6, 0.6 }) };
        var file = Save(args);
        var other = (byte[])file.Clone();
        // The file is copied so the untouched file can still be tested on its own. Overwriting its
        // second byte gives a file the loader must refuse.
        other[1] = (byte)'X';

        // xUnit's Throws<Exception> passes only for exactly Exception, not for a subclass. A file
        // with a sensor cylinder set must be refused when the cylinder is not selectable.
        Assert.Throws<Exception>(() => Load(file, sensorCylinderSelectable: false));
        Assert.Throws<Exception>(() => Load(other));
    }
}
