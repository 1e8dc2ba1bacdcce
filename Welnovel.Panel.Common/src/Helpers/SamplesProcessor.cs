/*
 * Resamples a stream of float samples from the device rate to a target rate. Each result batch is
 * appended to an in-memory history and handed to the SamplesReaded callback. When the device rate
 * is at least the target rate, groups of inputs are averaged; otherwise extra values are linearly
 * interpolated between consecutive inputs. Count and Samples reflect everything emitted since the
 * last Reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welnovel.Panel.Common.Helpers
{
    public class SamplesProcessor
    {
        private readonly int _count;
        private readonly int _deviceFrequency;
        private int _frequency;
        private readonly float[] _buffer;
        private int _position;
        private List<float> _samples = new List<float>();

        public SamplesProcessor(int count, int deviceFrequency, int frequency)
        {
            _count = count;
            _deviceFrequency = deviceFrequency;
            _frequency = frequency;
            // The averaging window has 50 slots, so deviceFrequency/frequency must be at most 50.
            _buffer = new float[50];
        }

        public Action<float[]> SamplesReaded { get; set; }

        public int Count { get; private set; }

        public float[] Samples
        {
            get { return _samples.ToArray(); }
        }

        public void WriteSamples(float[] samples)
        {
            // Integer ratio. Device 1000 and target 100 give step 10, so every 10 inputs become
            // one average, and _position carries a partial window across calls. Device 300 and
            // target 200 give step 1, which passes samples through unchanged.
            int step = _deviceFrequency/_frequency;
            if (step > 0)
            {
                foreach (var f in samples)
                {
                    _buffer[_position++] = f;

                    if (_position == step)
                    {
                        InternalSamplesReaded(new[] {_buffer.Take(step).Average()});
                        _position = 0;
                    }
                }
            }
            else
            {
                // Upsampling: device 100 and target 1000 give step 10, so each input after the
                // first yields 10 outputs.
                step = _frequency/_deviceFrequency;
                foreach (var f in samples)
                {
                    // The first sample has no predecessor to interpolate from, so it is emitted on
                    // its own.
                    if (float.IsNaN(_lastSample))
                    {
                        _lastSample = f;
                        InternalSamplesReaded(new[] {f});
                    }
                    else
                    {
                        // one sample is correct
                        // calculate other samples using linear interpolation

                        float val = (_lastSample - f)/step; // step size
                        var samplesNew = new float[step]; // array to store interpolated new samples
                        for (int k = 0; k < step; k++)
                        {
                            // With last 0, new 10 and step 5, val is -2 and the outputs are 2, 4,
                            // 6, 8, 10. The final slot is then set to f exactly so it equals the
                            // input without rounding drift.
                            samplesNew[k] = _lastSample - val*(k + 1);
                        }

                        // the last
                        samplesNew[step - 1] = f;
                        InternalSamplesReaded(samplesNew);
                        _lastSample = f;
                    }
                }
            }
        }

        public void Reset()
        {
            _position = 0;
            Count = 0;
            _samples.Clear();
        }

        public void SetFrequency(int frequency)
        {
            _frequency = frequency;
            _position = 0;
        }

        private float _lastSample = float.NaN;


        private void InternalSamplesReaded(float[] samples)
        {
            // Count is reduced modulo int.MaxValue after each addition.
            Count = (Count + samples.Length)%int.MaxValue;
            _samples.AddRange(samples);
            if (SamplesReaded != null)
                SamplesReaded(samples);
        }
    }
}
