using System;

using System.Windows.Forms;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Security;


namespace Instrumentation
{
	/// <summary>
	/// Delegate void SimpleEvent ()
	/// </summary>
	
	public delegate void SimpleEvent();

	/// <summary>
	/// Delegate void SimpleEventObject (object)
	/// </summary>
	
	public delegate void SimpleEventObject(object o);

	/// <summary>
	/// Delegate void SimpleEventString (string)
	/// </summary>
	
	public delegate void SimpleEventString(string sz);

	/// <summary>
	/// Delegate void SimpleEventInt (int)
	/// </summary>
	
	public delegate void SimpleEventInt(int i);

	/// <summary>
	/// Delegate int SimpleEventReturnInt ()
	/// </summary>
	
	public delegate int SimpleEventReturnInt();

	/// <summary>
	/// Delegate void SimpleEventLong (int)
	/// </summary>
	
	public delegate void SimpleEventLong(int lValue);

	/// <summary>
	/// Delegate void SimpleEventDouble (double)
	/// </summary>
	
	public delegate void SimpleEventDouble(double d);

	/// <summary>
	/// Delegate void SimpleEventCtrlString (Control, string)
	/// </summary>
	
	public delegate void SimpleEventCtrlString(Control c, string s);

	/// <summary>
	/// Delegate void SimpleEventObject2 (object, object)
	/// </summary>
	
	public delegate void SimpleEventObject2(object o1, object o2);

	/// <summary>
	/// Delegate void SimpleEventObjectLong (object, int)
	/// </summary>
	
	public delegate void SimpleEventObjectLong(object o, int lValue);

	/// <summary>
	/// Delegate void SimpleEventObjectString (object, string)
	/// </summary>
	
	public delegate void SimpleEventObjectString(object o, string sz);

	/// <summary>
	/// Delegate void SimpleEventIntString (int, string)
	/// </summary>
	
	public delegate void SimpleEventIntString(int i, string sz);

	/// <summary>
	/// Delegate void SimpleEventObjInt (object, int)
	/// </summary>
	
	public delegate void SimpleEventObjInt(object o, int i);

	/// <summary>
	/// Delegate void SimpleEventObjectLongLong (object, int, int)
	/// </summary>
	
	public delegate void SimpleEventObjectLongLong(object o, int lValue1, int lValue2);

	/// <summary>
	/// Delegate void SimpleEventLongLongLongLongLong (int, int, int, int, int)
	/// </summary>
	
	public delegate void SimpleEventLongLongLongLongLong(int lValue1, int lValue2, int lValue3, int lValue4, int lValue5);

	/// <summary>
	/// Delegate void SimpleEventObjectDouble (object, double)
	/// </summary>
	
	public delegate void SimpleEventObjectDouble(object o, double dValue);

	/// <summary>
	/// Delegate void SimpleEventObjectLongLongString (object, int, int, string)
	/// </summary>
	
	public delegate void SimpleEventObjectLongLongString(object o, int lValue1, int lValue2, string sTxt);

	/// <summary>
	/// Delegate void SimpleEventInt2 (int, int)
	/// </summary>
	
	public delegate void SimpleEventInt2(int i, int j);

	/// <summary>
	/// Delegate void SimpleEventFunc (int, string)
	/// </summary>
	
	public delegate void SimpleEventFunc(int i, ref string szData);

	/// <summary>
	/// Delegate void DrawMethod (Graphics, Size)
	/// </summary>
	
	public delegate void DrawMethod(Graphics g, Size size);

	/// <summary>
	/// Enum ACQ : int
	/// </summary>
	
	public enum ACQ
	{
		/// <summary>
		/// Enum 0: none
		/// </summary>

		None,
		/// <summary>
		/// Enum 1: stop
		/// </summary>
		Stop,
		/// <summary>
		/// Enum 2: single
		/// </summary>
		Single,
		/// <summary>
		/// Enum 3: repeated
		/// </summary>
		Repeated,
		/// <summary>
		/// Enum 4: continous
		/// </summary>
		Continous
	}
	/// <summary>
	/// Enum ACQ2 : int
	/// </summary>
	
	public enum ACQ2
	{
		/// <summary>
		/// Enum 0: ready
		/// </summary>
		Ready,
		/// <summary>
		/// Enum 1: busy
		/// </summary>
		Busy,
		/// <summary>
		/// Enum 2: armed
		/// </summary>
		Armed,
		/// <summary>
		/// Enum 3: config
		/// </summary>
		Config,
		/// <summary>
		/// Enum 4: trig
		/// </summary>
		Trig,
		/// <summary>
		/// Enum 5: auto
		/// </summary>
		Auto,
		/// <summary>
		/// Enum 6: done
		/// </summary>
		Done,
		/// <summary>
		/// Enum 7: scan
		/// </summary>
		Scan,
		/// <summary>
		/// Enum 8: stop
		/// </summary>
		Stop,
		/// <summary>
		/// Enum 9: error
		/// </summary>
		Error
	}
	/// <summary>
	/// Enum OOOsc2ArrowType : int
	/// </summary>
	
	public enum OOOsc2ArrowType
	{
		/// <summary>
		/// Enum 0: channel
		/// </summary>
		Channel,
		/// <summary>
		/// Enum 1: time
		/// </summary>
		Time,
		/// <summary>
		/// Enum 2: trigger position
		/// </summary>
		Trig,
		/// <summary>
		/// Enum 3: low trigger position
		/// </summary>
		TrigLow,
		/// <summary>
		/// Enum 4: high trigger position
		/// </summary>
		TrigHigh,
		/// <summary>
		/// Enum 5: trigger length
		/// </summary>
		TrigLength
	}
	/// <summary>
	/// Enum OOSelectionStyle : int
	/// </summary>
	
	public enum OOSelectionStyle
	{
		/// <summary>
		/// Enum 0: both
		/// </summary>
		Both,
		/// <summary>
		/// Enum 1: vertical
		/// </summary>
		Vertical
	}
	/// <summary>
	/// Enum TAcqFilter : int
	/// </summary>
	
	public enum TAcqFilter
	{
		/// <summary>
		/// Enum 0: Decimate
		/// </summary>
		Decimate,
		/// <summary>
		/// Enum 1: Average
		/// </summary>
		Average,
		/// <summary>
		/// Enum 2: MinMax
		/// </summary>
		MinMax
	}
	/// <summary>
	/// Enum TAwgColorTheme : int
	/// </summary>
	
	public enum TAwgColorTheme
	{
		/// <summary>
		/// Enum 0: System
		/// </summary>
		System,
		/// <summary>
		/// Enum 1: White
		/// </summary>
		White,
		/// <summary>
		/// Enum 2: Black
		/// </summary>
		Black,
		/// <summary>
		/// Enum 3: Gray
		/// </summary>
		Gray,
		/// <summary>
		/// Enum 4: Green
		/// </summary>
		Green,
		/// <summary>
		/// Enum 5: Custom
		/// </summary>
		Custom
	}
	/// <summary>
	/// Enum TClkPin : int
	/// </summary>
	
	public enum TClkPin
	{
		/// <summary>
		/// Enum 0: Input
		/// </summary>
		Input = 0,
		/// <summary>
		/// Enum 3: Output 100 MHz
		/// </summary>
		Output_100MHz = 3
	}
}
