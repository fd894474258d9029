/*
 * Time per division in seconds, stepping through 1-2-5 presets from 0.0000001 to 3600 with the
 * same precision. It is stored under szKey + ".time.base" and starts at 1 ms.
 */
namespace Instrumentation {
    public class OODigTimeBase : OOValue {
        public OODigTimeBase(string szKey) {
            try {
                Init( TValueStyle.PerDivision, TPresetStep.Step125, "", szKey + ".time.base", "1 ms");
                Name = "Base";
                Type = "s";
                MinMax(0.0000001, 3600, 0.0000001);
                Precision = 0.0000001;
                Value = 0.001;
            } catch {
                Dispose();
                throw;
            }
        }
    }
}
