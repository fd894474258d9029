// Stand-in for the device's native engine headers: the native data blocks (configuration, status and
// data blocks, device and instrument information, calibration images) that the program exchanges with
// the engine through the FDinst* calls. The real blocks cannot be had; these reproduce the 32-bit
// layout that the program's code pins by raw byte offsets (4-byte pointer slots, packed fields).
// Alias names share bytes through overlapping FieldOffsets. A pointer-typed name over a 4-byte slot is
// a property that converts (the allocator in Module1.cs keeps such memory below 2 GB). Arrays of
// structs are a fixed byte store plus a property that returns a pointer to the first element.
using System;
using System.Runtime.InteropServices;

namespace Instrumentation
{
	/* ------------------------------------------------------------ */
	// Enums of the native headers.
	public enum TTriggerSource : byte {
		trigsrcNone = 0,
		trigsrcDetectorDigitalIn = 1,
		trigsrcDetectorAnalogIn = 2,
		trigsrcDigitalIn2 = 3,
		trigsrcScope = 4,
		trigsrcAnalogIn = 5,
		trigsrcDigitalIn = 6,
		trigsrcPattern1 = 7,
		trigsrcPattern2 = 8,
		trigsrcPattern3 = 9,
		trigsrcPattern4 = 10,
		trigsrcExternal1 = 11,
		trigsrcExternal2 = 12,
		trigsrcExternal3 = 13,
		trigsrcExternal4 = 14,
	}

	public enum FUNCAWG : byte {
		DC = 0,
		Sine = 1,
		Square = 2,
		Triangle = 3,
		RampUp = 4,
		RampDown = 5,
		Noise = 6,
		Trapezium = 7,
		SinePower = 8,
		Scope1 = 20,
		Scope2 = 21,
		Scope3 = 22,
		Scope4 = 23,
		Custom = 30,
		Play = 31,
	}

	/// <summary>Index into _STSNUM.prgIOstate: 0 holds the pins driven by the static I/O.</summary>
	public enum OODIO : uint {
		trigOut = 0,
	}

	public enum FDIOCTRLTPECONSTS {
		ctrlBitLed = 0,
		ctrlPushBut = 1,
		ctrl0Z1 = 2,
		ctrl01 = 3,
		ctrl0Z = 4,
		ctrlZ1 = 5,
	}

	/* ------------------------------------------------------------ */
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct _SYSTEMTIME {
		public ushort wYear;
		public ushort wMonth;
		public ushort wDayOfWeek;
		public ushort wDay;
		public ushort wHour;
		public ushort wMinute;
		public ushort wSecond;
		public ushort wMilliseconds;

		/// <summary>
		/// The native C header can define no conversion, so this operator exists only in the stub:
		/// a zero wYear gives DateTime.MinValue, wDayOfWeek is ignored, and any other out-of-range
		/// field (wMonth 0, or wDay 31 in a 30-day month) makes the DateTime constructor throw
		/// ArgumentOutOfRangeException.
		/// </summary>
		public static implicit operator DateTime(_SYSTEMTIME st) {
			if (st.wYear == 0) return DateTime.MinValue;
			return new DateTime(st.wYear, st.wMonth, st.wDay, st.wHour, st.wMinute, st.wSecond, st.wMilliseconds);
		}

		public static _SYSTEMTIME FromDateTime(DateTime dt) {
			_SYSTEMTIME st;
			st.wYear = (ushort)dt.Year;
			st.wMonth = (ushort)dt.Month;
			st.wDayOfWeek = (ushort)dt.DayOfWeek;
			st.wDay = (ushort)dt.Day;
			st.wHour = (ushort)dt.Hour;
			st.wMinute = (ushort)dt.Minute;
			st.wSecond = (ushort)dt.Second;
			st.wMilliseconds = (ushort)dt.Millisecond;
			return st;
		}
	}

	/* ------------------------------------------------------------ */
	// Oscilloscope configuration: 426 bytes, four 69-byte channel records from @8.
	[StructLayout(LayoutKind.Explicit, Size = 69)]
	public struct _CFGOSCCH {
		[FieldOffset(0)] public int fEnableCopy;
		[FieldOffset(0)] public byte fEn;
		[FieldOffset(4)] public int fFilter;
		[FieldOffset(4)] public int eFilt;
		[FieldOffset(8)] public double vrange;
		[FieldOffset(16)] public double voffset;
		[FieldOffset(16)] public double vOffset;
		[FieldOffset(24)] public double vAttenuant;
		[FieldOffset(36)] public sbyte bDemoType;
		[FieldOffset(37)] public double dDemoFreq;
		[FieldOffset(45)] public double dDemoNoisePercent;
		[FieldOffset(53)] public double dDemoAmp;
	}

	[StructLayout(LayoutKind.Explicit, Size = 426)]
	public unsafe struct _CFGOSC {
		[FieldOffset(0)] public int cb;
		[FieldOffset(4)] public int ver;
		[FieldOffset(4)] public int version;
		[FieldOffset(8)] public fixed byte _rgdc[4 * 69];
		[FieldOffset(284)] public double hzAcq;
		[FieldOffset(292)] public byte trigmode;
		[FieldOffset(293)] public byte trigsrcAcq;
		[FieldOffset(294)] public int acqmode;
		[FieldOffset(298)] public double sTrig;
		[FieldOffset(306)] public double sTrigHoldOff;
		[FieldOffset(314)] public double sAutoTimeout;
		[FieldOffset(322)] public int nSamples;
		[FieldOffset(326)] public int nAcq;
		[FieldOffset(338)] public int nTrigCh;
		[FieldOffset(342)] public int fTrigFilter;
		[FieldOffset(346)] public int trigtype;
		[FieldOffset(350)] public int fTrigNegative;
		[FieldOffset(354)] public double vTrigL;
		[FieldOffset(362)] public double vTrigH;
		[FieldOffset(370)] public double sTrigPulseLen;
		[FieldOffset(378)] public int fTrigPulseMore;
		[FieldOffset(382)] public int fRecord;
		[FieldOffset(386)] public double vTrigHyst;
		[FieldOffset(394)] public double vTrig;
		[FieldOffset(402)] public int fTrigTypeSimple;

		public _CFGOSCCH* rgdc { get { fixed (byte* p = _rgdc) return (_CFGOSCCH*)p; } }
	}

	/* ------------------------------------------------------------ */
	// Oscilloscope data: 268 bytes, four 52-byte channel records from @60. The buffers belong to the
	// program; their addresses sit in 4-byte slots.
	[StructLayout(LayoutKind.Explicit, Size = 52)]
	public unsafe struct _DATOSCCH {
		[FieldOffset(0)] public int _rgddata;
		[FieldOffset(4)] public int _rgdmin;
		[FieldOffset(8)] public int _rgdmax;
		[FieldOffset(12)] public double drange;
		[FieldOffset(20)] public double doffset;
		[FieldOffset(28)] public double dPrecision;
		[FieldOffset(28)] public double discoveryPrecision;
		[FieldOffset(36)] public int lgain;
		[FieldOffset(40)] public int loffset;

		public double* rgddata { get { return (double*)(uint)_rgddata; } set { _rgddata = (int)value; } }
		public double* rgdmin { get { return (double*)(uint)_rgdmin; } set { _rgdmin = (int)value; } }
		public double* rgdmax { get { return (double*)(uint)_rgdmax; } set { _rgdmax = (int)value; } }
		public double* rgData { get { return rgddata; } set { rgddata = value; } }
		public double* rgMin { get { return rgdmin; } set { rgdmin = value; } }
		public double* rgMax { get { return rgdmax; } set { rgdmax = value; } }
	}

	[StructLayout(LayoutKind.Explicit, Size = 268)]
	public unsafe struct _DATOSC {
		[FieldOffset(0)] public int cb;
		[FieldOffset(4)] public int ver;
		[FieldOffset(4)] public int version;
		[FieldOffset(8)] public int cSamples;
		[FieldOffset(12)] public int cSamplesMinMax;
		[FieldOffset(16)] public int cChannels;
		[FieldOffset(20)] public double hzAcq;
		[FieldOffset(20)] public double fsamp;
		[FieldOffset(28)] public double sTrig;
		[FieldOffset(36)] public int cntValid;
		[FieldOffset(36)] public int FFTSize;
		[FieldOffset(40)] public int idxWrite;
		[FieldOffset(44)] public _SYSTEMTIME tsAcq;
		[FieldOffset(60)] public fixed byte _rgdc[4 * 52];

		public _DATOSCCH* rgdc { get { fixed (byte* p = _rgdc) return (_DATOSCCH*)p; } }
	}

	/* ------------------------------------------------------------ */
	// Oscilloscope status: 329 bytes. STS.VStsRng.pSummary points at a 4-entry summary that the
	// engine owns.
	[StructLayout(LayoutKind.Explicit, Size = 48)]
	public unsafe struct _STSSUMMARY {
		[FieldOffset(0)] public double mMinimum;
		[FieldOffset(8)] public double mMaximum;
		[FieldOffset(16)] public double mM1;
		[FieldOffset(24)] public double mM2;
		[FieldOffset(32)] public fixed double pSetRngMinMax[2];
	}

	[StructLayout(LayoutKind.Explicit, Size = 12)]
	public unsafe struct _STSRNG {
		[FieldOffset(0)] public int _pSummary;
		[FieldOffset(4)] public double dTriggerFrequency;

		public _STSSUMMARY* pSummary { get { return (_STSSUMMARY*)(uint)_pSummary; } set { _pSummary = (int)value; } }
	}

	[StructLayout(LayoutKind.Explicit, Size = 12)]
	public struct _STSOSCSTS {
		[FieldOffset(0)] public _STSRNG VStsRng;
	}

	[StructLayout(LayoutKind.Explicit, Size = 329)]
	public unsafe struct _STSOSC {
		[FieldOffset(0)] public int cb;
		[FieldOffset(4)] public int ver;
		[FieldOffset(4)] public int version;
		[FieldOffset(8)] public byte state;
		[FieldOffset(29)] public int fAuto;
		[FieldOffset(41)] public fixed double rgvAvg[4];
		[FieldOffset(73)] public fixed double rgvMin[4];
		[FieldOffset(105)] public fixed double rgvMax[4];
		[FieldOffset(169)] public fixed double rgvLimitMin[4];
		[FieldOffset(201)] public fixed double rgvLimitMax[4];
		[FieldOffset(233)] public _STSOSCSTS STS;
	}

	/* ------------------------------------------------------------ */
	// Logic analyzer blocks.
	[StructLayout(LayoutKind.Explicit, Size = 69)]
	public struct _CFGLOG {
		[FieldOffset(0)] public int cb;
		[FieldOffset(4)] public int ver;
		[FieldOffset(4)] public int dwver;
		[FieldOffset(8)] public byte jtrigsr;
		[FieldOffset(9)] public byte trigsrcScope;
		[FieldOffset(10)] public double pivotT;
		[FieldOffset(10)] public double dwDiv;
		[FieldOffset(18)] public double pivotT2;
		[FieldOffset(18)] public double cSampleAfterTrig;
		[FieldOffset(26)] public byte jtrigpc;
		[FieldOffset(27)] public uint cAcqLim;
		[FieldOffset(31)] public double dblAutoTimeout;
		[FieldOffset(39)] public int cacq;
		[FieldOffset(43)] public byte jhalf;
		[FieldOffset(43)] public byte fDoNoise;
		[FieldOffset(44)] public int cmMode;
		[FieldOffset(48)] public sbyte jtrigmode;
		[FieldOffset(49)] public int jtrige;
		[FieldOffset(53)] public int jtrige2;
		[FieldOffset(57)] public int jtrigch;
		[FieldOffset(61)] public int jtrigch2;
		[FieldOffset(65)] public uint cHoldOff;
	}

	[StructLayout(LayoutKind.Explicit, Size = 31)]
	public struct _STSLOG {
		[FieldOffset(0)] public int cb;
		[FieldOffset(4)] public int ver;
		[FieldOffset(4)] public int dwver;
		[FieldOffset(8)] public byte state;
		[FieldOffset(9)] public int fAuto;
		[FieldOffset(13)] public int cConfigReloads;
		[FieldOffset(19)] public int fsSioPins;
		[FieldOffset(23)] public int fsSio;
		[FieldOffset(27)] public int fsSioChange;
	}

	[StructLayout(LayoutKind.Explicit, Size = 57)]
	public unsafe struct _DATLOG {
		[FieldOffset(0)] public int cb;
		[FieldOffset(0)] public int cbStruct;
		[FieldOffset(4)] public int ver;
		[FieldOffset(4)] public int Version;
		[FieldOffset(4)] public int idxcur;
		[FieldOffset(8)] public int cdwData;
		[FieldOffset(8)] public int countSamples;
		[FieldOffset(8)] public int cdwDataTotal;
		[FieldOffset(12)] public int cdwDataValid;
		[FieldOffset(12)] public int countData;
		[FieldOffset(16)] public byte fNoise;
		[FieldOffset(16)] public byte flagTrg;
		[FieldOffset(16)] public byte fmask;
		[FieldOffset(17)] public int dwDiv;
		[FieldOffset(17)] public int divTicks;
		[FieldOffset(17)] public int wFreqDiv;
		[FieldOffset(21)] public int hzBase;
		[FieldOffset(21)] public int freqTicks;
		[FieldOffset(21)] public int dwState;
		[FieldOffset(25)] public int dwAfter;
		[FieldOffset(25)] public int trigSample;
		[FieldOffset(25)] public int iSampleTrigger;
		[FieldOffset(29)] public _SYSTEMTIME sysTime;
		[FieldOffset(29)] public _SYSTEMTIME time;
		[FieldOffset(45)] public uint idxWrite;
		[FieldOffset(49)] public int cdwDataAlloc;
		[FieldOffset(49)] public int npoints;
		[FieldOffset(49)] public int Size;
		[FieldOffset(53)] public int _rgdwData;

		public uint* rgdwData { get { return (uint*)(uint)_rgdwData; } set { _rgdwData = (int)value; } }
		public uint* rgData { get { return rgdwData; } set { rgdwData = value; } }
		public byte* data { get { return (byte*)(uint)_rgdwData; } set { _rgdwData = (int)value; } }
	}

	/* ------------------------------------------------------------ */
	// Wavegen blocks. A node (53 bytes) describes one waveform: the carrier, the FM and the AM
	// modulator. The custom samples (-1..1) sit in a buffer owned by the program, in a 4-byte slot.
	[StructLayout(LayoutKind.Explicit, Size = 53)]
	public unsafe struct _CFGAWGNODE {
		[FieldOffset(0)] public int fEnabled;
		[FieldOffset(4)] public fixed byte rgbType[1];
		[FieldOffset(5)] public double dFreq;
		[FieldOffset(13)] public double dOffset;
		[FieldOffset(21)] public double dAmplitude;
		[FieldOffset(29)] public double dPhase;
		[FieldOffset(37)] public double dSymmetry;
		[FieldOffset(45)] public int cCustom;
		[FieldOffset(49)] public int _pdataCustom;

		public double* pdataCustom { get { return (double*)(uint)_pdataCustom; } set { _pdataCustom = (int)value; } }
	}

	[StructLayout(LayoutKind.Explicit, Size = 228)]
	public unsafe struct _CFGAWG {
		[FieldOffset(0)] public int cb;
		[FieldOffset(0)] public int cbSize;
		[FieldOffset(4)] public int ver;
		[FieldOffset(4)] public int idxver;
		[FieldOffset(4)] public int version;
		[FieldOffset(8)] public byte trigsrc;
		[FieldOffset(8)] public byte trigrsc;
		[FieldOffset(9)] public double dDelaySec;
		[FieldOffset(9)] public double secPreDelay;
		[FieldOffset(17)] public int dModType;
		[FieldOffset(21)] public int fCustomUpdate;
		[FieldOffset(25)] public double dRunSec;
		[FieldOffset(25)] public double secRunLength;
		[FieldOffset(33)] public int cRepeat;
		[FieldOffset(33)] public int nReps;
		[FieldOffset(37)] public int nSupplyMode;
		[FieldOffset(41)] public double dSupplyLimit;
		[FieldOffset(49)] public int rgSweept;
		[FieldOffset(53)] public int cSweepSamples;
		[FieldOffset(57)] public int nSweepDir;
		// Carrier node and its names from the sweep panel.
		[FieldOffset(61)] public _CFGAWGNODE pcfgawgnOut;
		[FieldOffset(65)] public FUNCAWG funct;
		[FieldOffset(66)] public double hz;
		[FieldOffset(74)] public double voffset;
		[FieldOffset(82)] public double vpp;
		[FieldOffset(90)] public double degphasenorm;
		[FieldOffset(98)] public double percentsym;
		// Frequency modulation node.
		[FieldOffset(114)] public _CFGAWGNODE pcfgawgnPhase;
		[FieldOffset(114)] public int nFrequencyDir;
		[FieldOffset(118)] public byte nStepDir;
		[FieldOffset(119)] public double hzStepRate;
		[FieldOffset(127)] public double percentsweepphase;
		[FieldOffset(135)] public double fmComponentDepth;
		[FieldOffset(143)] public double percentstepphase;
		[FieldOffset(151)] public double percentstepsym;
		// Amplitude modulation node.
		[FieldOffset(167)] public _CFGAWGNODE pcfgawgnAmp;
		[FieldOffset(167)] public int fampmod;
		[FieldOffset(171)] public byte nampmod;
		[FieldOffset(172)] public double hzAmpModulationRate;
		[FieldOffset(180)] public double percentslidephase;
		[FieldOffset(188)] public double percentslidedepth;
		[FieldOffset(204)] public double percentampsymdn;
		// Two-channel view used by the impedance analyzer: index 1 is the carrier of this block.
		[FieldOffset(57)] public fixed int awgenable[2];
		[FieldOffset(64)] public fixed byte waveform[2];
		[FieldOffset(66)] public fixed double frequency[1];
		[FieldOffset(66)] public fixed double offset[2];
	}

	[StructLayout(LayoutKind.Explicit, Size = 49)]
	public struct _STSAWG {
		[FieldOffset(0)] public int cb;
		[FieldOffset(4)] public int ver;
		[FieldOffset(4)] public int version;
		[FieldOffset(8)] public sbyte state;
	}

	[StructLayout(LayoutKind.Explicit, Size = 65608)]
	public struct _DATAWG {
		[FieldOffset(0)] public int cb;
		[FieldOffset(4)] public int ver;
		[FieldOffset(8)] public double secRange;
		[FieldOffset(16)] public double secStart;
	}

	[StructLayout(LayoutKind.Explicit, Size = 262164)]
	public struct _PLAYAWG {
		[FieldOffset(0)] public int cb;
		[FieldOffset(4)] public int ver;
	}

	/* ------------------------------------------------------------ */
	// Device configuration. Bytes 8..11 are the trigger pins T1..T4 (trigger source codes), 12 the
	// one-shot PC trigger, 13 watchdog off, 14 clock pin, 19 overcurrent off, 20 audio off.
	[StructLayout(LayoutKind.Explicit, Size = 40)]
	public unsafe struct _CFGDEV {
		[FieldOffset(0)] public uint cb;
		[FieldOffset(4)] public int ver;
		[FieldOffset(7)] public fixed byte rgrginstTrigSrc[6];
		[FieldOffset(12)] public byte fTriggerPC;
		[FieldOffset(13)] public byte fWatchdogOff;
		[FieldOffset(14)] public byte bClockPin;
		[FieldOffset(19)] public byte fOvercurrentOff;
		[FieldOffset(20)] public byte fAudioOff;
		[FieldOffset(21)] public byte fStopClock;
		[FieldOffset(22)] public byte fNoResetup;
		[FieldOffset(23)] public byte fResume;
		[FieldOffset(24)] public byte RST_Output;
		[FieldOffset(25)] public byte RST_OVC;
		[FieldOffset(26)] public byte RST_LED;
		[FieldOffset(27)] public byte RST_Config;
		[FieldOffset(28)] public TIM1ScopeTest ScopeTestPattern;
		[FieldOffset(32)] public int rsvdTestReady1;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct _STSINST {
		public uint cb;
		public int ver;
		public byte fOff;
		public byte fClkOk;
		public byte fVioOK;
		public byte fOC;
		public byte fUSBPower;
		public double Vusb;
		public double Iusb;
		public double Temp;
	}

	/* ------------------------------------------------------------ */
	// Instrument information (22256 bytes), read mostly by raw offsets.
	[StructLayout(LayoutKind.Explicit, Size = 173)]
	public unsafe struct _AWGINFO {
		[FieldOffset(0)] public fixed sbyte szLabel[16];
		[FieldOffset(16)] public fixed sbyte szAWG[32];
		[FieldOffset(48)] public int cNodes;
		[FieldOffset(93)] public double hzMin;
		[FieldOffset(101)] public double hzMax;
		[FieldOffset(109)] public double vOffsetMin;
		[FieldOffset(117)] public double vOffsetMax;
		[FieldOffset(125)] public double vAmplitudeMin;
		[FieldOffset(133)] public double vAmplitudeMax;
		[FieldOffset(141)] public int cCustomMax;
		[FieldOffset(145)] public double hzSampleMax;
	}

	[StructLayout(LayoutKind.Explicit, Size = 81)]
	public unsafe struct _PWRINFONODE {
		[FieldOffset(0)] public fixed sbyte name[32];
		[FieldOffset(32)] public byte analogio;
		[FieldOffset(33)] public fixed sbyte ext[28];
		[FieldOffset(61)] public int npts;
		[FieldOffset(65)] public double Min;
		[FieldOffset(73)] public double Max;
	}

	[StructLayout(LayoutKind.Explicit, Size = 1340)]
	public unsafe struct _PWRINFO {
		[FieldOffset(0)] public fixed sbyte name[20];
		[FieldOffset(20)] public fixed sbyte label[20];
		[FieldOffset(40)] public int cNodes;
		[FieldOffset(44)] public fixed byte _node[16 * 81];

		public _PWRINFONODE* node { get { fixed (byte* p = _node) return (_PWRINFONODE*)p; } }
	}

	[StructLayout(LayoutKind.Explicit, Size = 8)]
	public struct _DWFINFO {
		[FieldOffset(0)] public double hzbase;
	}

	[StructLayout(LayoutKind.Explicit, Size = 22256)]
	public unsafe struct _INSTINFO {
		[FieldOffset(0)] public byte vin;
		[FieldOffset(0)] public byte nAin;
		[FieldOffset(0)] public byte bAnalog;
		[FieldOffset(1)] public byte cAwg;
		[FieldOffset(1)] public byte nPattern;
		[FieldOffset(2)] public byte cPwr;
		[FieldOffset(3)] public byte cTrig;
		[FieldOffset(4)] public byte cchdata;
		[FieldOffset(5)] public byte cTrigIn;
		[FieldOffset(5)] public byte nExternal;
		[FieldOffset(6)] public byte fLog;
		[FieldOffset(7)] public byte fTrigEdge;
		[FieldOffset(8)] public byte fTrigPulse;
		[FieldOffset(9)] public byte fTrigTrans;
		[FieldOffset(10)] public byte fGen;
		[FieldOffset(11)] public int cOscBuffer;
		[FieldOffset(15)] public byte fWixEnabled;
		[FieldOffset(16)] public int cOscBufferMinMax;
		[FieldOffset(20), MarshalAs(UnmanagedType.U1)] public bool fPoD;
		[FieldOffset(21)] public double hzOscClock;
		[FieldOffset(29)] public int bits;
		[FieldOffset(29)] public int adc_res;
		[FieldOffset(33)] public double RangeMin;
		[FieldOffset(33)] public double vin_div;
		[FieldOffset(41)] public double RangeMax;
		[FieldOffset(41)] public double vin_RngMax;
		[FieldOffset(49)] public double OffsetMin;
		[FieldOffset(49)] public double vin_OfsMin;
		[FieldOffset(57)] public double OffsetMax;
		[FieldOffset(57)] public double vin_OfsMax;
		[FieldOffset(65)] public byte dwAnalogIn;
		[FieldOffset(66)] public byte dwDigitalIn;
		[FieldOffset(67)] public byte dwDigitalOut;
		[FieldOffset(68)] public double minAnalogInFrequency;
		[FieldOffset(76)] public double minAnalogOutFrequency;
		[FieldOffset(76)] public double PatternFrequencyMin;
		[FieldOffset(84)] public double minAwgFreq;
		[FieldOffset(92)] public fixed byte rgPattern[4 * 173];
		[FieldOffset(193)] public double dSmpMaxAwg;
		[FieldOffset(784)] public fixed byte _pwrinfo[16 * 1340];
		[FieldOffset(22224)] public int cdatmax;
		[FieldOffset(22228)] public double fsmax;
		[FieldOffset(22236)] public double freqGenMultFreq;
		[FieldOffset(22236)] public double PatternFrequencyMax;
		[FieldOffset(22236)] public _DWFINFO _dwf;
		[FieldOffset(22244)] public int cPatternCustom;

		public _AWGINFO* rgszAWG { get { fixed (byte* p = rgPattern) return (_AWGINFO*)p; } }
		public _PWRINFO* pwrinfo { get { fixed (byte* p = _pwrinfo) return (_PWRINFO*)p; } }
		public _DWFINFO* dwf { get { fixed (_DWFINFO* p = &_dwf) return p; } }
	}


	[StructLayout(LayoutKind.Explicit, Size = 24396)]
	public unsafe struct _DINSTINFO {
		[FieldOffset(0)] public uint cb;
		[FieldOffset(4)] public int ver;
		[FieldOffset(8)] public int dev;
		[FieldOffset(12)] public int fConnected;
		[FieldOffset(16)] public int VID;
		[FieldOffset(20)] public fixed sbyte szDeviceName[32];
		[FieldOffset(52)] public fixed sbyte szUserName[32];
		[FieldOffset(84)] public fixed sbyte szSerial[32];
		[FieldOffset(344)] public int awgCalib;
		[FieldOffset(2135)] public byte cPatternLines;
		[FieldOffset(2136)] public byte cLogicLines;
		[FieldOffset(2140)] public _INSTINFO info;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct _DEVINFOS {
		public _DINSTINFO dinstinfo;
	}

	/* ------------------------------------------------------------ */
	// Supplies: 16 channels x 16 nodes of doubles from @8, in the order of instinfo->pwrinfo; the
	// configuration holds the set values, the status the readings. Byte @2056 is the master enable.
	[StructLayout(LayoutKind.Explicit, Size = 2057)]
	public unsafe struct _CFGPWR {
		[FieldOffset(0)] public int cb;
		[FieldOffset(4)] public int ver;
		[FieldOffset(8)] public fixed double rgdSet[16 * 16];
		[FieldOffset(2056)] public byte fMaster;
	}

	[StructLayout(LayoutKind.Explicit, Size = 2061)]
	public unsafe struct _STSPWR {
		[FieldOffset(0)] public int cb;
		[FieldOffset(4)] public int ver;
		[FieldOffset(8)] public fixed double rgdValue[16 * 16];
		[FieldOffset(2056)] public byte fMaster;
		[FieldOffset(2057)] public int cReadings;
	}

	/* ------------------------------------------------------------ */
	// Static I/O: output-enable mask and output values; the status reads the pin levels.
	[StructLayout(LayoutKind.Explicit, Size = 16)]
	public struct _CFGSIO {
		[FieldOffset(0)] public int cb;
		[FieldOffset(4)] public int ver;
		[FieldOffset(8)] public uint fsOE;
		[FieldOffset(12)] public uint fsOut;
	}

	[StructLayout(LayoutKind.Explicit, Size = 16)]
	public struct _STSSIO {
		[FieldOffset(0)] public int cb;
		[FieldOffset(4)] public int ver;
		[FieldOffset(8)] public uint fsIn;
		[FieldOffset(12)] public uint fsOE;
	}

	/* ------------------------------------------------------------ */
	// Pattern generator. Each enabled pin runs on the pattern clock divided by rgDivider[pin]:
	// type 0 pulse (rgCountLow ticks low, rgCountHigh ticks high, starting at rgfInitHigh after
	// rgCountInit ticks; low = high = 0 holds rgfInitHigh), 1 custom (bit pin of rgdwCustom[tick %
	// cCustom]), 2 random. trigsrc / secWait / secRun / cRepeat as for the wavegen (0 = continuous /
	// infinite). Idle pins hold rgfIdleHigh. rgOutput: an open drain pin leaves a 1 undriven (it reads low).
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public unsafe struct _CFGNUM {
		public int cb;
		public int bConfigVersion;
		public byte trigsrc;
		public double secWait;
		public double secRun;
		public int cRepeat;
		public uint fsEnable;
		public fixed byte rgType[32];
		public fixed uint rgDivider[32];
		public fixed uint rgCountLow[32];
		public fixed uint rgCountHigh[32];
		public fixed uint rgCountInit[32];
		public fixed byte rgfInitHigh[32];
		public fixed byte rgfIdleHigh[32];
		public int cCustom;
		public uint* rgdwCustom;
		public fixed byte rgOutput[32];		// 0 push-pull, 1 open drain, 2 open source, 3 three-state
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public unsafe struct _STSNUM {
		public int cb;
		public int bStatusVersion;
		public sbyte bStatus;
		public fixed uint prgIOstate[2];
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public unsafe struct _DATNUM {
		public int cb;
		public int bDataVersion;
		public int cchDataAlloc;
		public int sc;
		public sbyte* sbData;
		public sbyte** rgibChannel;
		public uint* prglgibFail;
	}

	/* ------------------------------------------------------------ */
	// Calibration images. The EExplorer, Discovery and Discovery 2 images are float blocks addressed by
	// raw offsets, with no header.
	[StructLayout(LayoutKind.Explicit, Size = 264)]
	public struct _CALIBDEE { }

	[StructLayout(LayoutKind.Explicit, Size = 96)]
	public struct _CALIBIM1 { }

	[StructLayout(LayoutKind.Explicit, Size = 128)]
	public struct _CALIBAD2 { }

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct _CALVSRC {
		public float flSetScaleOffset;
		public float flSetScale;
		public float flGetScaleOffset;
		public float flGetScale;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct _CALVMTR {
		public float flScaleOffset;
		public float flScale;
		public float flOffset;
		public float flRange;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct _CALVREF {
		public float fltScale;
		public float fltOffset;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct _CALMODELMTR {
		public float flScaleOffset;
		public float flScale;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct _CALAWG {
		public float flOffset;
		public float flOffsetVcc;
		public float flOffsetVbd;
		public float flOffset2G;
		public float flOffset2GVcc;
		public float flOffset2GVbd;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct _CALSCOPEAFE {
		public float flOffset;
		public float flOffsetVbd;
		public float flOffsetVcc;
		public sbyte flScale;
	}

	[StructLayout(LayoutKind.Explicit, Size = 260)]
	public unsafe struct _CALIBAE1 {
		[FieldOffset(0)] public fixed byte _rgCalVSrc[4 * 16];
		[FieldOffset(64)] public fixed byte _rgCalVMtr[4 * 16];
		[FieldOffset(128)] public fixed byte _rgCalVRef[2 * 8];
		[FieldOffset(144)] public fixed byte _rgCalModelMTR[2 * 8];
		[FieldOffset(160)] public fixed byte _rgCalAWG[2 * 24];
		[FieldOffset(208)] public fixed byte _rgCalScopeAFE[4 * 13];

		public _CALVSRC* rgCalVSrc { get { fixed (byte* p = _rgCalVSrc) return (_CALVSRC*)p; } }
		public _CALVMTR* rgCalVMtr { get { fixed (byte* p = _rgCalVMtr) return (_CALVMTR*)p; } }
		public _CALVREF* rgCalVRef { get { fixed (byte* p = _rgCalVRef) return (_CALVREF*)p; } }
		public _CALMODELMTR* rgCalModelMTR { get { fixed (byte* p = _rgCalModelMTR) return (_CALMODELMTR*)p; } }
		public _CALAWG* rgCalAWG { get { fixed (byte* p = _rgCalAWG) return (_CALAWG*)p; } }
		public _CALSCOPEAFE* rgCalScopeAFE { get { fixed (byte* p = _rgCalScopeAFE) return (_CALSCOPEAFE*)p; } }
	}
}
