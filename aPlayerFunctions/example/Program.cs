// Example of aPlayerFunctions.Visualization: a subclass feeds it a signal it computes. Click the
// control to cycle spectrum, scope and nothing; its context menu sets the band count.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace VisualizationExample
{
    /// <summary>
    /// A Visualization fed with two moving sine waves (left their sum, right their difference)
    /// and the spectrum of that signal.
    /// </summary>
    public class SineVisualization : aPlayerFunctions.Visualization
    {
        private const int SampleCount = 1024;
        private static readonly double[] Cosine = new double[SampleCount];
        private static readonly double[] Sine = new double[SampleCount];

        static SineVisualization()
        {
            for (int n = 0; n < SampleCount; n++)
            {
                Cosine[n] = Math.Cos(2 * Math.PI * n / SampleCount);
                Sine[n] = Math.Sin(2 * Math.PI * n / SampleCount);
            }
        }

        public SineVisualization()
        {
            this.SpectrumUpdateRequired += new UpdateHandler(this.SineVisualization_SpectrumUpdateRequired);
            this.ScopeUpdateRequired += new UpdateHandler(this.SineVisualization_ScopeUpdateRequired);
            Start();
        }

        private void SineVisualization_SpectrumUpdateRequired()
        {
            float[][] Signal = ComputeSignal(SampleCount, 1);
            UpdateSpectrumData(ComputeSpectrum(Signal[0]), ComputeSpectrum(Signal[1]));
        }

        private void SineVisualization_ScopeUpdateRequired()
        {
            // Eight points per sample, as an oscilloscope's slower timebase, so the waves read clearly.
            float[][] Signal = ComputeSignal(Width, 0.125);
            UpdateScopeData(Signal[0], Signal[1]);
        }

        /// <summary>
        /// Computes Count points of both channels, Step samples apart; the frequencies (in cycles
        /// per 1024 samples) and the phases move with the clock.
        /// </summary>
        private static float[][] ComputeSignal(int Count, double Step)
        {
            double Seconds = Environment.TickCount / 1000.0;
            double FirstFrequency = 6 + 20 * (1 + Math.Sin(Seconds / 2));
            double SecondFrequency = 60 + 150 * (1 + Math.Sin(Seconds / 3));
            float[][] Signal = { new float[Count], new float[Count] };
            for (int n = 0; n < Count; n++)
            {
                double First = 0.5 * Math.Sin(2 * Math.PI * FirstFrequency * n * Step / SampleCount + 3 * Seconds);
                double Second = 0.3 * Math.Sin(2 * Math.PI * SecondFrequency * n * Step / SampleCount + 5 * Seconds);
                Signal[0][n] = (float) (First + Second);
                Signal[1][n] = (float) (First - Second);
            }
            return Signal;
        }

        /// <summary>
        /// Returns the magnitudes of the 512 bins of the Hann-windowed discrete Fourier transform
        /// of the first 1024 samples; a sine of amplitude A peaks near A.
        /// </summary>
        private static float[] ComputeSpectrum(float[] Samples)
        {
            float[] Spectrum = new float[SampleCount / 2];
            for (int k = 0; k < Spectrum.Length; k++)
            {
                double Real = 0;
                double Imaginary = 0;
                for (int n = 0; n < SampleCount; n++)
                {
                    double Windowed = Samples[n] * (1 - Cosine[n]) / 2;
                    Real += Windowed * Cosine[k * n % SampleCount];
                    Imaginary += Windowed * Sine[k * n % SampleCount];
                }
                Spectrum[k] = (float) (Math.Sqrt(Real * Real + Imaginary * Imaginary) * 4 / SampleCount);
            }
            return Spectrum;
        }
    }

    public class frmExample : Form
    {
        private SineVisualization Visualization;

        public frmExample()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.Visualization = new VisualizationExample.SineVisualization();
            this.SuspendLayout();
            //
            // Visualization (VisualizationType is set last: the control builds its brush from its
            // colours and size when the mode is set)
            //
            this.Visualization.BackColor = System.Drawing.Color.Black;
            this.Visualization.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Visualization.ForeColor = System.Drawing.Color.Lime;
            this.Visualization.Location = new System.Drawing.Point(0, 0);
            this.Visualization.Name = "Visualization";
            this.Visualization.Size = new System.Drawing.Size(512, 256);
            this.Visualization.TabIndex = 0;
            this.Visualization.VisualizationType = aPlayerFunctions.Visualization.VisualizationTypes.SPECTRUM;
            //
            // frmExample
            //
            this.ClientSize = new System.Drawing.Size(512, 256);
            this.Controls.Add(this.Visualization);
            this.Name = "frmExample";
            this.Text = "Visualization example";
            this.ResumeLayout(false);
        }
    }

    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new frmExample());
        }
    }
}
