// Stand-in for the device engine's device-level calls that the main window makes: enumerating
// the devices, closing the open one, and the factory calibration the demo unit carries. The PC
// trigger ("Trigger Board ON") is byte 12 of the device configuration, handled in DevCfg.
//   int    FDinstEnum(_DEVINFOS* rgdevinfo, int cMax)   fills up to cMax records, returns the count
//   int    FDinstClose(int idev, _DINSTINFO* pdi)        stops every instrument, marks pdi not
//                                                        connected
using System;

namespace Instrumentation
{
	public static unsafe partial class DemoDevice
	{
		/// <summary>The devices on the bus: the demo device alone, named as Open names it.</summary>
		public static int Enum(_DEVINFOS* rgdevinfo, int cMax)
		{
			if (rgdevinfo == null || cMax < 1) return 0;
			_DINSTINFO* pdi = &rgdevinfo[0].dinstinfo;
			pdi->cb = (uint)sizeof(_DINSTINFO);
			pdi->ver = 2;
			pdi->dev = -model;
			SetSz(pdi->szDeviceName, "Demo", 32);
			SetSz(pdi->szUserName, "Demo", 32);
			SetSz(pdi->szSerial, "DEMO0001", 32);
			return 1;
		}

		public static int Close(int idev, _DINSTINFO* pdi)
		{
			if (idev != 1) return 0;
			oscMode = OscIdle;
			logMode = OscIdle;
			for (int i = 0; i < rgAwg.Length; i++) rgAwg[i].fRun = false;
			numRun = false;
			if (pdi != null) pdi->fConnected = 0;
			return 1;
		}

		/// <summary>
		/// A calibration image as the unit leaves the factory: small corrections of each float,
		/// the same for every image id. The factory image (id 2) keeps them; the user's (1) and
		/// the one in use (0) start as copies.
		/// </summary>
		static byte[] CalFactory()
		{
			byte[] rgb = new byte[CalSize(model)];
			for (int ib = 0; ib + 4 <= rgb.Length; ib += 4)
				BitConverter.GetBytes((float)Math.Round(0.01 * Hash(ib, model), 4)).CopyTo(rgb, ib);
			return rgb;
		}
	}
}

public static unsafe partial class Module1
{
	public static int FDinstEnum(Instrumentation._DEVINFOS* rgdevinfo, int cMax) { return Instrumentation.DemoDevice.Enum(rgdevinfo, cMax); }
	public static int FDinstClose(int idev, Instrumentation._DINSTINFO* pdi) { return Instrumentation.DemoDevice.Close(idev, pdi); }
}
