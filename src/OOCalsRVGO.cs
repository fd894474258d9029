/*
 * Builds sets of calibration points and turns their measured References into add, gain and offset
 * corrections, written as floats through pointers the caller supplies. The OOCalsRVGO constructor
 * makes each point from a base value plus signed gain, offset or gain10 terms. Each point starts
 * with Reference equal to Value. Once References are updated and Calibrated is set, Compute
 * derives DGain, DOffset and DAdd from Reference/Value slopes. OOCalsRVGOs holds a fixed number of
 * these sets and passes Compute and Reset on to each one.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Instrumentation
{
	/// <summary>
	/// One calibration point: the V-prefixed fields keep the constructor values, and Reset copies
	/// them back into the working fields.
	/// </summary>
	public class OOCalRVGO{
		public double VGain;
		public double VOffset;
		public double VValue;
		public double Value;
		public double Gain;
		public double Offset;
		public double Reference;
		public OOCalRVGO(double v, double g, double o){
			VValue = v;
			VGain = g;
			VOffset = o;
			Reset();
		}
		public void Reset(){
			Value = VValue;
			// Reference starts equal to Value, so an untouched set gives DGain, DOffset and DAdd
			// of 0 (ratio 1 minus 1).
			Reference = Value;
			Gain = VGain;
			Offset = VOffset;
		}
	}
	public class OOCalsRVGO
	{
		public string SName;
		public string Name;
		public int N;
		public unsafe float* padd;
		public unsafe float* pgain;
		public unsafe float* poffset;
		public unsafe sbyte* ptemp;
		public bool Calibrated;
		public bool Virtual;
		public int Cat;
		public double Temp;
		protected OOCalRVGO[] rgVal;
		public unsafe OOCalsRVGO(int cat, string sname, string name, int n, double add, double gain, double offset, double gain10, float* padd, float* pgain, float* poffset, sbyte* ptemp){
			Cat = cat;
			SName = sname;
			Name = name;
			N = n;
			this.padd = padd;
			this.pgain = pgain;
			this.poffset = poffset;
			this.ptemp = ptemp;
			rgVal = new OOCalRVGO[n];
			int i;
			double s;
			i = 0;
			// Point i is add plus a gain term (gain for 1, -gain for 2, gain10 for 5, -gain10 for
			// 6, else zero) plus an offset term (offset for 3, -offset for 4). Example: add 1,
			// gain 0.5, offset 0.2 gives 1, 1.5, 0.5, 1.2, 0.8 for points 0 to 4.
			while(i < n){
				double gainfind;
				double gainx;
				double gainx2;
				double gainx3;
				double offsetfind;
				if(i == 1){
					gainfind = gain;
				}else if(i == 2){
					gainfind = (-gain);
				}else{
					if(gain < 0.0){
						gainx2 = (-0.0);
					}else{
						gainx2 = 0.0;
					}
					gainx3 = gainx2;
					gainfind = gainx3;
				}
				gainx = gainfind;
				if(i == 5){
					gainx = gain10;
				}
				if(i == 6){
					gainx = (-gain10);
				}
				if(i == 3){
					offsetfind = offset;
				}else if(i == 4){
					offsetfind = (-offset);
				}else{
					offsetfind = 0.0;
				}
				double offsetx;
				offsetx = offsetfind;
				s = (add + gainx + offsetx);
				// Comparing with -0.0 also matches +0.0, so any zero sum with a zero gain term is
				// stored as -0.0.
				if(s == 0.0 && gainx == (-0.0)){
					s = (-0.0);
				}
				rgVal[i] = new OOCalRVGO(s, gainx, offsetx);
				i += 1;
			}
			int k;
			if(padd == null && pgain == null && poffset == null){
				k = 1;
			}else{
				k = 0;
			}
			Virtual = k != 0;
		}
		public int Count{
			get{
				int result = rgVal.Length;
				return result;
			}
		}
		public OOCalRVGO this[int i]{
			get{
				OOCalRVGO result = rgVal[i];
				return result;
			}
		}
		/// <summary>
		/// Point 0's Reference minus its Value scaled by the gain error: Reference 1.05, Value 1
		/// and DGain 0.1 give 1.05 - 1.1 = -0.05.
		/// </summary>
		public double DAdd{
			get{
				double result = 0.0;
				result = this[0].Reference - this[0].Value * (1.0 + DGain);
				double mem;
				mem = result;
				return mem;
			}
		}
		/// <summary>
		/// Slope between two points minus 1: points 1 and 2 when there are three or more, points 0
		/// and 1 when there are two, else 0. Example: Values 1.5 and 0.5 with References 1.55 and
		/// 0.45 give 1.1/1.0 - 1 = 0.1.
		/// </summary>
		public double DGain{
			get{
				double result = 0.0;
				if(Count == 2){
					result = 1.0 * (this[0].Reference - this[1].Reference) / (this[0].Value - this[1].Value) - 1.0;
				}else if(Count >= 3){
					result = 1.0 * (this[1].Reference - this[2].Reference) / (this[1].Value - this[2].Value) - 1.0;
				}
				double mem;
				mem = result;
				return mem;
			}
		}
		public double DOffset{
			get{
				double result = 0.0;
				if(Count >= 5){
					result = 1.0 * (this[3].Reference - this[4].Reference) / (this[3].Value - this[4].Value) - 1.0;
				}else if(Count >= 3){
					result = 1.0 * (this[0].Reference - this[2].Reference) / (this[0].Value - this[2].Value) - 1.0;
				}
				double mem;
				mem = result;
				return mem;
			}
		}
		public unsafe void Compute(){
			// Nothing is written until Calibrated is set. Temp is clamped in place to 0..120, then
			// stored doubled and rounded, so 36.3 becomes 73.
			if(! Calibrated){
				return;
			}
			if(padd != null){
				*padd = ((float)(DAdd));
			}
			if(pgain != null){
				*pgain = ((float)(DGain));
			}
			if(poffset != null){
				*poffset = ((float)(DOffset));
			}
			if(ptemp != null){
				if(Temp < 0.0){
					Temp = 0.0;
				}
				if(Temp > 120.0){
					Temp = 120.0;
				}
				*ptemp = (sbyte)(int)(Math.Round(Temp * 2.0));
			}
		}
		public void Reset(){
			Calibrated = false;
			int i;
			i = 0;
			while(i < Count){
				rgVal[i].Reset();
				i += 1;
			}
		}
	}
	/// <summary>
	/// Slots start null and are filled through the indexer. Compute, Reset and Calibrated visit
	/// every slot, so all of them must be set first. Calibrated is true when there are no slots.
	/// </summary>
	public class OOCalsRVGOs
	{
		public string Name;
		public string Lbl;
		public int Calibs;
		public int Steps;
		public int Category;
		public OOCalsRVGO[] CalsRGVO;
		public int Index;
		public OOCalsRVGOs(int category, string name, int calibs, int steps){
			Category = category;
			Name = name;
			Lbl = "";
			Steps = steps;
			Calibs = calibs;
			CalsRGVO = new OOCalsRVGO[Calibs];
		}
		public int Count{
			get{
				int result = CalsRGVO.Length;
				return result;
			}
		}
		public OOCalsRVGO this[int i]{
			get{
				OOCalsRVGO result = CalsRGVO[i];
				return result;
			}
			set{
				CalsRGVO[i] = value;
			}
		}
		public void Compute(){
			int i;
			i = 0;
			while(i < Count){
				CalsRGVO[i].Compute();
				i += 1;
			}
		}
		public void Reset(){
			int i;
			i = 0;
			while(i < Count){
				CalsRGVO[i].Reset();
				i += 1;
			}
		}
		public bool Calibrated{
			[return: MarshalAs(UnmanagedType.U1)]
			get{
				int i;
				i = 0;
				while(i < Count){
					if(! CalsRGVO[i].Calibrated){
						bool mem;
						mem = false;
						return mem;
					}
					i += 1;
				}
				bool mem1;
				mem1 = true;
				return mem1;
			}
		}
	}
}
