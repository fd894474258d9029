/*
 * Holds the settings for prefilling an arbitrary waveform buffer and writes the chosen waveform
 * straight into that buffer's memory. The constructor builds each setting as an OOValue with its
 * range. It also hooks change events that keep the Start/Length and FStart/FLength windows within
 * 100 %. SaveSettings and LoadSettings persist the settings under the given key plus ".prefill.".
 * Generate draws a preset shape in a window of the buffer, while GenerateValue, GenerateSomeValues
 * and GenerateMath fill the whole buffer from a constant, a value list or an expression.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Instrumentation
{
	public partial class OOAwgPrefill : IDisposable
	{
		/// <summary>
		/// Settings for preset buffers in AWG
		/// </summary>
		static string szSine = "Sine";
		static string szTriangle = "Triangle";
		static string szSquare = "Square";
		static string szRampUp = "Ramp-Up";
		static string szRampDown = "Ramp-Down";
		static string szNoise = "Noise";
		static string szConstant = "Constant";
		/// <summary>
		/// The percent settings below are divided by 100 before use, so 100 % becomes a factor of
		/// 1.
		/// </summary>
		public OOValue	Type;
		public OOValue	Symmetry;
		public OOValue	Phase;
		public OOValue	Start;
		public OOValue	Length;
		public OOValue	Value;
		public OOValue	Amplitude;
		public OOValue	Offset;

		public OOValue	FStart;
		public OOValue	FLength;

		public OOAwgMathNode Math;
		/// <summary>
		/// Bounds of the X range that GenerateMath samples; they are -1 until LoadSettings reads
		/// them with defaults 0 and 1.
		/// </summary>
		public double mx1, mx2;

		public int Mode;

		/// <summary>
		/// Sample values that GenerateSomeValues stretches across the whole buffer.
		/// </summary>
		public BindingList<double> SomeValues = new BindingList<double>();
		public bool MathAuto;

		public OOAwgPrefill()
		{
			// Seeded from the tick count; supplies the samples for the Noise type.
			rnd = new Random(Environment.TickCount);

			Mode = 0;
			mx1=-1;
			mx2=-1;

			// The order of PresetAdd fixes Type.Index, which Generate switches on: 0 Sine, 1
			// Square, 2 Triangle, 3 Ramp-Up, 4 Ramp-Down, 5 Noise, 6 Constant.
			Type = new OOValue(TValueStyle.Preset, "", "awg.edit.type", szSine);
			Type.PresetAdd(szSine);
			Type.PresetAdd(szSquare);
			Type.PresetAdd(szTriangle);
			Type.PresetAdd(szRampUp);
			Type.PresetAdd(szRampDown);
			Type.PresetAdd(szNoise);
			Type.PresetAdd(szConstant);

			Symmetry=new OOValue(TValueStyle.Full, TPresetStep.StepSmall, "%", "awg.edit.symmetry", "50 %");
			Symmetry.MinMax(0, 100, 10, 0.001);
			Symmetry.Value=50;

			Phase=new OOValue(TValueStyle.Full, TPresetStep.StepSmall, "deg", "awg.edit.phase", "0 deg");
			Phase.MinMax(0, 360, 15, 0.001);
			Phase.Value=0;

			Start=new OOValue(TValueStyle.Full, TPresetStep.Step1, "%", "awg.edit.start", "0 %");
			Start.MinMax(0, 99, 1, 0.001);
			Start.Value=0;

			Length=new OOValue(TValueStyle.Full, TPresetStep.Step1, "%", "awg.edit.length", "100 %");
			Length.MinMax(1, 100, 1, 0.001);
			Length.Value=100;

			Amplitude=new OOValue(TValueStyle.Full, TPresetStep.Step1, "%", "awg.edit.amplitude", "100 %");
			Amplitude.MinMax(1, 100, 1, 0.001);
			Amplitude.Value=100;

			Offset=new OOValue(TValueStyle.Full, TPresetStep.Step1, "%", "awg.edit.offset", "0 %");
			Offset.MinMax(-100, 100, 1, 0.001);
			Offset.Value=0;

			Value=new OOValue(TValueStyle.Full, TPresetStep.Step1, "%", "awg.basic.value", "0 %");
			Value.MinMax(-100, 100, 10, 0.001);
			Value.Value=0;

			FStart=new OOValue(TValueStyle.Full, TPresetStep.StepSmall, "%", "awg.edit.file.start", "0 %");
			FStart.MinMax(0, 90, 10, 0.001);
			FStart.Value=0;

			FLength=new OOValue(TValueStyle.Full, TPresetStep.StepSmall, "%", "awg.edit.file.length", "100 %");
			FLength.MinMax(10, 100, 10, 0.001);
			FLength.Value=100;

			Type.Event+=OnEventType;
			Start.Event+=OnEventStart;
			Length.Event+=OnEventLength;
			FStart.Event+=OnEventFStart;
			FLength.Event+=OnEventFLength;
		}

		void OnEventType()
		{
			bool e;
			// Symmetry and Phase are disabled for Noise and Constant, which Generate does not
			// shape with them, and Amplitude only for Constant, whose samples are just the offset.
			e = (Type.Text!=szNoise && Type.Text!=szConstant);
			Symmetry.Enabled=e;
			Phase.Enabled=e;
			Amplitude.Enabled=(Type.Text!=szConstant);
		}
	
		void OnEventStart()
		{
			// Changing Start trims Length so the window ends by 100 %: Start 30 with Length 80
			// gives Length 70.
			if (Start.Value+Length.Value>100)Length.Value=100-Start.Value;
		}

		void OnEventLength()
		{
			// Changing Length moves Start back instead: Length 90 with Start 30 gives Start 10.
			if (Start.Value+Length.Value>100)Start.Value=100-Length.Value;
		}
		
		void OnEventFStart()
		{
			// Same rule for the file window, trimming FLength or moving FStart.
			if (FStart.Value+FLength.Value>100)FLength.Value=100-FStart.Value;
		}

		void OnEventFLength()
		{
			if (FStart.Value+FLength.Value>100)FStart.Value=100-FLength.Value;
		}

		public void SaveSettings(AppSettings cfg, string szKey)
		{
			szKey+=".prefill.";
			Type.SaveSettings(cfg, szKey+"type");
			Start.SaveSettings(cfg, szKey+"start");
			Length.SaveSettings(cfg, szKey+"length");
			Symmetry.SaveSettings(cfg, szKey+"symmetry");
			Phase.SaveSettings(cfg, szKey+"phase");
			Value.SaveSettings(cfg, szKey+"value");
			Amplitude.SaveSettings(cfg, szKey+"amplitude");
			Offset.SaveSettings(cfg, szKey+"offset");
			cfg.SetArray(szKey+"somevalues", SomeValues);
			// FNumberFormat is forced to true only while Math.Text is read and is restored
			// afterwards, so other code sees its old value.
			bool f=Utils.FNumberFormat;
			Utils.FNumberFormat=true;
			// Without a parsed expression a default formula text is stored.
			string s=Math!=null ? Math.Text : "1 - Sqrt ( Abs( 4 * X ) )";
			cfg.Set(szKey+"math.text", s);
			Utils.FNumberFormat=f;
			cfg.Set(szKey+"math.auto", MathAuto);
			cfg.Set(szKey+"math.x1", mx1);
			cfg.Set(szKey+"math.x2", mx2);
			cfg.Set(szKey+"mode", Mode);
		}
		
		public void LoadSettings(AppSettings cfg, string szKey)
		{
			szKey += ".prefill.";

			Type.LoadSettings(cfg, szKey+"type");
			Start.LoadSettings(cfg, szKey+"start");
			Length.LoadSettings(cfg, szKey+"length");
			Symmetry.LoadSettings(cfg, szKey+"symmetry");
			Phase.LoadSettings(cfg, szKey+"phase");
			Value.LoadSettings(cfg, szKey+"value");
			Amplitude.LoadSettings(cfg, szKey+"amplitude");
			Offset.LoadSettings(cfg, szKey+"offset");

			object o = null;
			bool f=Utils.FNumberFormat;
			Utils.FNumberFormat=true;
			// The same FNumberFormat bracket as in SaveSettings, here around decoding the stored
			// text.
			o = OOAwgMathNode.Decode( cfg.Get(szKey+"math.text", "100 * Sin (2 * PI * Pow (X, 10))") );
			Utils.FNumberFormat=f;
			// Math is replaced only when decoding yields exactly an OOAwgMathNode; otherwise the
			// previous expression stays.
			if (o!=null && o.GetType()==typeof(OOAwgMathNode) ) Math=(OOAwgMathNode)o;
			MathAuto=cfg.Get(szKey+"math.auto", true);

			cfg.GetArray(szKey+"somevalues", SomeValues);
			// A list still empty after loading gets twenty default points alternating -1 with a
			// level rising from -0.8 to 1 in steps of 0.2.
			if (SomeValues.Count == 0)
			{
				//default values
				SomeValues.Add(-1);
				SomeValues.Add(-0.8);
				SomeValues.Add(-1);
				SomeValues.Add(-0.6);
				SomeValues.Add(-1);
				SomeValues.Add(-0.4);
				SomeValues.Add(-1);
				SomeValues.Add(-0.2);
				SomeValues.Add(-1);
				SomeValues.Add(0);
				SomeValues.Add(-1);
				SomeValues.Add(0.2);
				SomeValues.Add(-1);
				SomeValues.Add(0.4);
				SomeValues.Add(-1);
				SomeValues.Add(0.6);
				SomeValues.Add(-1);
				SomeValues.Add(0.8);
				SomeValues.Add(-1);
				SomeValues.Add(1);
			}
			mx1=cfg.Get(szKey+"math.x1", 0.0);
			mx2=cfg.Get(szKey+"math.x2", 1.0);
			Mode=cfg.Get(szKey+"mode", 0);
		}

		// normal prefills 
		public unsafe void Generate(OOAwgBuffer Buffer)
		{
			int Size=Buffer.Size;
			// Start and Length become sample counts, with p rounded down and m rounded up: Size
			// 1000, Start 25 and Length 50 give p 250 and m 500. Each write index is (p + offset %
			// m) % Size, so the shape wraps inside the m-sample window and then past the buffer
			// end to its start.
			int p=(int)System.Math.Floor(Start.Value * Size / 100.0);
			int m=(int)System.Math.Ceiling(Length.Value * Size / 100.0);
			double Shift=(Phase.Value/360);
			double Symm=Symmetry.Value/100;
			double Offs=Offset.Value/100;
			double Ampl=Amplitude.Value/100;
			// Phase shifts by a fraction of the window and symmetry splits it: Phase 90 and
			// Symmetry 50 with m 500 give Shft 125, symM 250, symH 125 and symE 375.
			int Shft=(int)(Shift * m);
			int symM=(int)(Symm * m);
			int symH=(int)(Symm * m / 2.0);
			int symE=(int)((1.0 - Symm / 2.0) * m);

			// Type.Index picks the shape. Noise writes uniform values in [-1, 1) times Ampl plus
			// the offset, and Constant writes just the offset. Both cover m samples from p without
			// phase.
			switch (Type.Index)
			{
			//Harmonic wave generator
			case 0:
				// Sine has three parts: a rise from 0 to the peak over symH samples, a fall to the
				// trough over m*(1-Symm) samples from symH, and a rise back to 0 from symE. The
				// zero checks avoid dividing by zero at 0 % and 100 %. With Symm 0.5 both factors
				// are 1, so k 125 of 500 gives sin(pi/2) = 1.
				double largepos = Symm == 0 ? 0.0 : 0.5 / Symm;
				double largeneg = Symm == 1 ? 0.0 : 0.5 / (1.0-Symm);
				for (int k = 0; k <= m * Symm / 2.0; k++) 
				{
					*((double*)Buffer.Data + (p + (k + Shft) % m) % Size) = System.Math.Sin(2*System.Math.PI * (largepos*k/m) ) * Ampl + Offs;
				}
				// negative
				for (int k = 0; k <= m * (1.0-Symm); k++) 
				{
					*((double*)Buffer.Data + (p + (symH + k + Shft) % m) % Size) = System.Math.Sin(2*System.Math.PI * (largeneg*k/m + .25) ) * Ampl + Offs;
				}
				// either
				for (int k = 0; k <= 0.50 + m * Symm / 2.0; k++) 
				{
					*((double*)Buffer.Data + (p + (symE + k + Shft) % m) % Size) = System.Math.Sin(2*System.Math.PI * (largepos*k/m + .75) ) * Ampl + Offs;
				}
				break;

			//Square Step Function
			case 1:
				// Square is +Ampl for the first Symm*m samples and -Ampl from symM onward, both
				// plus the offset.
				for (int i = 0; i <= Symm * m; i++)
					*((double*)Buffer.Data + (p + (i + Shft) % m) % Size) = +Ampl + Offs;
				for (int i = 0; i <= (1.0-Symm) * m; i++)
					*((double*)Buffer.Data + (p + (symM + i + Shft) % m) % Size) = -Ampl + Offs;
				break;

			//Triangle wave function
			case 2:
				// Triangle uses the same three parts with straight lines. Symm 0.5 gives
				// largeT_pos 4, so k 125 of 500 reaches 1, and the middle part falls from 1 to -1.
				double largeT_pos = Symm == 0 ? 1.0 : 2.0/Symm;
				double largeT_neg = Symm == 1 ? 1.0 : 2.0/(1.0-Symm);
				for (int k = 0; k <= m * Symm / 2.0; k++) 
				{
					double t = largeT_pos*k/m;
					*((double*)Buffer.Data + (p + (k + Shft) % m) % Size) = t * Ampl + Offs;
				}
				//negative
				for (int k = 0; k <= m * (1.0-Symm); k++) 
				{
					double t = largeT_neg*k/m;
					*((double*)Buffer.Data + (p + (symH + k + Shft) % m) % Size) = (1.0-t) * Ampl + Offs;
				}
				//either
				for (int k = 0; k <= m * Symm / 2.0; k++) 
				{
					double t = largeT_pos*k/m-1.0;
					*((double*)Buffer.Data + (p + (symE + k + Shft) % m) % Size) = t * Ampl + Offs;
				}
				break;

			//Sawtooth wave function
			case 3:
				// Ramp-Up climbs from -1 to +1 over Symm*m samples and then holds +Ampl; at 100 %
				// symmetry it is a plain ramp.
				double largeS_pos = Symm == 0 ? 1.0 : 2.0/Symm;
				//positive
				for (int i = 0; i < Symm * m; i++)
				{
					double t = largeS_pos*i/m-1.0;
					*((double*)Buffer.Data + (p + (i + Shft) % m) % Size) = t * Ampl + Offs;
				}
				//negative
				for (int i = 0; i < (1.0-Symm) * m; i++) 
					*((double*)Buffer.Data + (p + (symM + i + Shft) % m) % Size) = Ampl + Offs;
				break;
			
			//Reverse Sawtooth wave function
			case 4:
				// Ramp-Down holds +Ampl for Symm*m samples and then falls from +1 to -1 over the
				// rest.
				double largeRS_neg = Symm == 1 ? 1.0 : 2.0/(1.0-Symm);
				for (int i = 0; i < Symm * m; i++) 
				{
					*((double*)Buffer.Data + (p + (i + Shft) % m) % Size) = Ampl + Offs;
				}
				for (int i = 0; i < (1.0-Symm) * m; i++) 
				{
					double t = 1.0 - largeRS_neg*i/m;
					*((double*)Buffer.Data + (p + (symM + i + Shft) % m) % Size) = t * Ampl + Offs;
				}
				break;

			//wide rand() for noise
			case 5:
				// p/m are position and length in samples
				for (int i = 0; i < m; i++)
				{
					*((double*)Buffer.Data + (p + i) % Size) = (rnd.NextDouble()*2.0-1.0) * Ampl + Offs;
				}
				break;

			case 6:
				// p/m are position and length in samples
				for (int i = 0; i < m; i++)
				{
					*((double*)Buffer.Data + (p + i) % Size) = Offs;
				}
				break;
			}
		}

		public unsafe void GenerateValue(OOAwgBuffer Buffer)
		{
			// Fills the whole buffer with Value as a fraction, ignoring the Start/Length window.
			for( int i = 0; i < Buffer.Size; i++ ) 
			{
				*((double*)Buffer.Data + i) = Value.Value/100;
			}
		}

		/// <summary>
		/// The U1 marshalling returns the bool as a single byte to native callers.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)] public unsafe bool GenerateSomeValues(OOAwgBuffer Buffer)
		{
			int Count = SomeValues.Count;
			// An empty list returns false and leaves the buffer unchanged.
			if (Count == 0) return false;

			// Each sample takes entry i*Count/Size with integer division, so each entry repeats
			// for Size/Count samples: 20 entries over 1000 samples give 50 each.
			for (int i = 0; i < Buffer.Size; i++)
			{
				*((double*)Buffer.Data + i) = SomeValues[i * Count / Buffer.Size];
			}
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)] public unsafe bool GenerateMath(OOAwgBuffer Buffer)
		{
			double Size=Buffer.Size;
			// X starts at mx1 and advances in Size equal steps, stopping one step short of mx2:
			// mx1 0, mx2 1 and Size 4 give 0, 0.25, 0.5 and 0.75.
			double step=(mx2-mx1) /Size;
			bool b=true;
			for (int i=0;i<Size;++i)
			{
				// Results are read as percent and scaled to fractions, clamping to ±1 beyond ±100.
				// NaN becomes 0 and infinities become ±1, and only those cases make the method
				// return false. Without an expression the buffer is zeroed and true is returned.
				if(Math!=null)
				{
					*((double *)Buffer.Data +i) = Math[mx1 + step * i];
					if(double.IsNaN(*((double *)Buffer.Data +i) ))
					{
						*((double*)Buffer.Data+i)=0;
						b=false;
					}
					else if(double.IsPositiveInfinity(*((double *)Buffer.Data +i) ))
					{
						*((double*)Buffer.Data+i)=1;
						b=false;
					}
					else if(double.IsNegativeInfinity(*((double *)Buffer.Data +i) ))
					{
						*((double*)Buffer.Data+i)=-1;
						b=false;
					}
					else if(*((double *)Buffer.Data +i)>100)
					{
						*((double*)Buffer.Data+i)=1;
					}
					else if(*((double *)Buffer.Data +i)<-100)
					{
						*((double*)Buffer.Data+i)=-1;
					}
					else
					{
						*((double*)Buffer.Data+i)=*((double*)Buffer.Data+i)/100;
					}
				}
				else
				{
					*((double *)Buffer.Data +i) = 0;
				}
			}
			return b;
		}

 		private Random rnd;

		/// <summary>
		/// Disposes the values built by the constructor.
		/// </summary>
		void DisposeValues()
		{
			OOValue[] rg = { Type, Symmetry, Phase, Start, Length, Value, Amplitude, Offset, FStart, FLength };
			for (int i = 0; i < rg.Length; i++)
			{
				// Null entries are skipped.
				if (rg[i] != null)
					rg[i].Dispose();
			}
		}

// IDispose implementation

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// Only the explicit Dispose path, with disposing true, releases the OOValues.
			if (disposing)
			{
				DisposeValues();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			// Tells the runtime that no finalization is needed after explicit disposal.
			GC.SuppressFinalize(this);
		}
	}
}
