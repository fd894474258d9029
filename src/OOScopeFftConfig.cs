/*
 * Holds the FFT settings for a scope: a window-type preset, a filter value created only when
 * Utils.AttilaTheHun is set, and the sample count. Every change to these goes through Update,
 * which rebuilds the lookup tables and then raises EventUpdate.
 */
using System;

namespace Instrumentation
{
    public partial class OOScopeFftConfig : IDisposable
    {
        public event SimpleEvent EventUpdate;
        public OOValue Window;
        public OOValue Filter;
        public int iSamples;
        public int iSize;
        public int[] RevTable;
        public double[] SinTable;
        public double[] CosTable;
        public double[] EquTable;

        public OOScopeFftConfig()
        {
            Window = new OOValue(TValueStyle.Preset, TPresetStep.StepNone, "", "osc.fft.window", "Hamming");
            Window.Name = "Window";
            Window.PresetAdd("Rectangular");
            Window.PresetAdd("Triangular");
            Window.PresetAdd("Hamming");
            Window.PresetAdd("Hann");
            Window.PresetAdd("Cosine");
            Window.PresetAdd("Blackman-Harris");
            Window.PresetAdd("Flat Top");

            if (Utils.AttilaTheHun)
            {
                Filter = new OOValue(TValueStyle.Full, TPresetStep.Step125, "", "osc.fft.filter", "Auto");
                // The filter ranges from -1 to 64, and -1 is shown as "Auto".
                Filter.SpecialValue = -1;
                Filter.SpecialText = "Auto";
                Filter.Precision = 1;
                Filter.MinMax(-1, 64, 1);
                Filter.Event += Update;
            }

            Window.Event += Update;
            // This first build runs with iSize still 0, and no handler can be subscribed yet.
            Update();
        }

        public int Samples
        {
            get { return iSamples; }
            set
            {
                // Skips the table rebuild and event when the count is unchanged.
                if (iSamples == value) return;

                iSamples = value;
                // Rounds to the nearest power of two: 1000 gives log2 about 9.97, rounded to 10,
                // so 1024; 3000 gives 4096.
                iSize = (int) Math.Pow(2.0, Math.Round(Math.Log(value, 2.0)));

                Update();
            }
        }

        public int Size2 { get { return iSize; } }

        private void Update()
        {
            InitRevTable();
            InitCosSinTable();

            // Copies the delegate so it cannot turn null between the check and the call.
            SimpleEvent handler = EventUpdate;
            if (handler == null) return;
            handler();
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing) DisposeLock();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
