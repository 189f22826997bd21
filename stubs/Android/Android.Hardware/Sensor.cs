// Stands in for Mono.Android's Android.Hardware sensors: SensorManager, Sensor, SensorEvent,
// ISensorEventListener, SensorType, SensorDelay, SensorStatus. The device has no sensors: the
// default sensor of any type is null and listeners are never called.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Hardware
{
    public enum SensorType
    {
        All = -1,
        Accelerometer = 1,
        MagneticField = 2,
        Orientation = 3,
        Gyroscope = 4,
        Light = 5,
        Pressure = 6,
        Proximity = 8,
        Gravity = 9,
        LinearAcceleration = 10,
        RotationVector = 11,
    }

    public enum SensorDelay
    {
        Fastest = 0,
        Game = 1,
        Ui = 2,
        Normal = 3,
    }

    public enum SensorStatus
    {
        NoContact = -1,
        Unreliable = 0,
        AccuracyLow = 1,
        AccuracyMedium = 2,
        AccuracyHigh = 3,
    }

    [Register ("android/hardware/Sensor", DoNotGenerateAcw = true)]
    public sealed class Sensor : Java.Lang.Object
    {
        internal Sensor (SensorType type)
        {
            Type = type;
        }

        public SensorType Type { get; }
        public string Name => Type.ToString ();
        public string Vendor => "none";
        public float MaximumRange => 0f;
        public float Resolution => 0f;
    }

    [Register ("android/hardware/SensorEvent", DoNotGenerateAcw = true)]
    public class SensorEvent : Java.Lang.Object
    {
        internal SensorEvent (Sensor sensor, IList<float> values)
        {
            Sensor = sensor;
            Values = values;
        }

        public Sensor Sensor { get; }
        public IList<float> Values { get; }
        public SensorStatus Accuracy { get; set; }
        public long Timestamp { get; set; }
    }

    [Register ("android/hardware/SensorEventListener", "", "Android.Hardware.ISensorEventListenerInvoker")]
    public interface ISensorEventListener : IJavaObject
    {
        void OnAccuracyChanged (Sensor sensor, [GeneratedEnum] SensorStatus accuracy);
        void OnSensorChanged (SensorEvent e);
    }

    [Register ("android/hardware/SensorManager", DoNotGenerateAcw = true)]
    public abstract class SensorManager : Java.Lang.Object
    {
        public const float GravityEarth = 9.80665f;

        internal SensorManager ()
        {
        }

        public Sensor GetDefaultSensor (SensorType type) => null;
        public IList<Sensor> GetSensorList (SensorType type) => new List<Sensor> ();
        public bool RegisterListener (ISensorEventListener listener, Sensor sensor, SensorDelay samplingPeriodUs) => sensor != null;
        public void UnregisterListener (ISensorEventListener listener) { }
        public void UnregisterListener (ISensorEventListener listener, Sensor sensor) { }

        public static bool GetRotationMatrix (float[] R, float[] I, float[] gravity, float[] geomagnetic) => false;

        public static float[] GetOrientation (float[] R, float[] values)
        {
            // These indices are always those of a 3x3 matrix; Android uses other indices when R
            // holds 16 values (a 4x4 matrix).
            values [0] = (float) Math.Atan2 (R [1], R [4]);
            values [1] = (float) Math.Asin (-R [7]);
            values [2] = (float) Math.Atan2 (-R [6], R [8]);
            return values;
        }
    }

    /// <summary>The sensor manager the host hands out for Context.SensorService.</summary>
    internal sealed class PlainSensorManager : SensorManager
    {
    }
}
