/*
 * Converts decibel levels into meter values from 0 to 1 using a lookup table. The constructor
 * samples the curve from 0 dB down to minDecibels, and ValueAt finds an entry by truncating the
 * scaled input.
 */
using System;

namespace Obnevio.Mobile.Core.Util
{
    public class MeterTable
    {
        private float _minDecibels;
        private float _decibelResolution;
        private float _scaleFactor;
        private float[] _table;

        public MeterTable(float minDecibels = -80, int tableSize = 401, float root = 2)
        {
            _minDecibels = minDecibels;
            // The resolution is negative, for example -80 / 400 = -0.2 dB per entry, so the scale
            // factor of -5 turns negative decibels into non-negative indexes.
            _decibelResolution = _minDecibels / (tableSize - 1);
            _scaleFactor = 1.0f / _decibelResolution;
            // With a non-negative minimum, no table is built, and ValueAt returns only 0 or 1 from
            // its range checks.
            if (minDecibels >= 0) return;
            _table = new float[tableSize];
            double minAmp = DbToAmp(_minDecibels);
            double ampRange = 1.0 - minAmp;
            double invAmpRange = 1.0 / ampRange;
            float rroot = 1.0f / root;
            for (var i = 0; i < tableSize; ++i)
            {
                var decibels = i * _decibelResolution;
                var amp = (DbToAmp(decibels) - minAmp) * invAmpRange;
                // The amplitude is normalised so that 0 dB maps to 1 and minDecibels maps to 0,
                // then raised to 1 / root.
                _table[i] = (float)Math.Pow(amp, rroot);
            }
        }

        public float ValueAt(float decibels)
        {
            if (decibels < _minDecibels) return 0;
            if (decibels >= 0) return 1;
            // For example, -10 dB * -5 gives index 50.
            int index = (int)(decibels * _scaleFactor);
            return _table[index];
        }

        private double DbToAmp(double inDb)
        {
            return Math.Pow(10.0, 0.05 * inDb);
        }
    }
}
