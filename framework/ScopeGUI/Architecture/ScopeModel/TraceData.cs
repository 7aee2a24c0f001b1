using System;
using System.Collections.Generic;
using System.Linq;
using ScopeCommon;

namespace ScopeGUI.Architecture.ScopeModel
{
    /// <summary>
    /// A trace of a channel: the samples recorded against time, and the points shown, which are
    /// the samples themselves or their spectrum once ApplyFFT has run.
    /// </summary>
    public class TraceData
    {
        private readonly IScopeConfiguration configuration;

        public TraceData(string id, IScopeConfiguration configuration)
        {
            Id = id;
            this.configuration = configuration;
        }

        public string Id { get; }

        public TraceType Type { get; set; } = TraceType.None;

        /// <summary>The recorded samples, time against value.</summary>
        public Dictionary<double, double> TimeData { get; set; } = new Dictionary<double, double>();

        /// <summary>The points shown: the samples, or their spectrum in the frequency view.</summary>
        public Dictionary<double, double> Data { get; set; } = new Dictionary<double, double>();

        /// <summary>
        /// Shows the amplitude spectrum of the samples that the configuration's FFT settings
        /// choose (NumberOfPoints samples from StartingPoint), frequency against amplitude, in dB
        /// for the logarithmic display.
        /// </summary>
        public void ApplyFFT()
        {
            FftSettings settings = new FftSettings(configuration?.FftSetting);
            KeyValuePair<double, double>[] samples = TimeData.OrderBy(p => p.Key).Skip(settings.StartingPoint).Take(settings.NumberOfPoints).ToArray();
            Data = new Dictionary<double, double>();
            int count = samples.Length;
            if (count < 2)
            {
                return;
            }
            double period = (samples[count - 1].Key - samples[0].Key) / (count - 1);
            for (int k = 0; k <= count / 2; k++)
            {
                double re = 0, im = 0;
                for (int n = 0; n < count; n++)
                {
                    double angle = 2 * Math.PI * k * n / count;
                    re += samples[n].Value * Math.Cos(angle);
                    im -= samples[n].Value * Math.Sin(angle);
                }
                double amplitude = Math.Sqrt(re * re + im * im) / count * (k == 0 ? 1 : 2);
                Data[k / (count * period)] = settings.FftDisplayMode == FftDisplayMode.Logarithmic ? 20 * Math.Log10(Math.Max(amplitude, 1e-12)) : amplitude;
            }
        }
    }
}
