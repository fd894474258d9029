/*
 * Holds an on/off value on OOValue's indexed preset list: preset 0 is the off text, preset 1 the
 * on text, and an optional preset 2 the indeterminate text. Checked and Indeterminate read and
 * write Index, Text maps strings to those states, and the settings methods store Checked under
 * szCfg with checkDef as fallback.
 */
using System;

namespace Instrumentation
{
	public class OOLogic : OOValue
	{
		public event SimpleEvent EventClick;
		
		protected void raise_EventClick()
		{
			var ev = EventClick;
			if(ev != null)ev();
		}

		public bool checkDef;

		#region Construction
		public OOLogic( string szCfg, bool checkDef )
			: base()
		{ Init( szCfg, checkDef ); }

		public OOLogic()
			: base()
		{Init( "", false ); }
		
		void Init( string szCfg, bool checkDef )
		{
			this.szCfg = szCfg;
			this.szTip = szCfg;
			this.checkDef = checkDef;

			// Order matters: off must sit at index 0 and on at index 1 for Checked to map onto
			// Index.
			PresetAdd( "off" );
			PresetAdd( "on" );

			Checked = checkDef;
		}
		#endregion

		#region properties
		public bool Checked
		{
			set
			{
				Index = value ? 1 : 0;
			}
			get
			{
				return Index == 1 ? true : false;
			}
		}

		bool fIndeterminate;

		public bool Indeterminate
		{
			set
			{
				// Setting false writes Index 0, which also leaves the value unchecked.
				Index = value ? 2 : 0;
			}
			get
			{
				return Index == 2 ? true : false;
			}
		}

		public string TextOn
		{
			get { return Preset[ 1 ]; }
			set
			{
				Preset[ 1 ] = value;
				DoEventPreset();
			}
		}

		public string TextOff
		{
			get { return Preset[ 0 ]; }
			set
			{
				Preset[ 0 ] = value;
				DoEventPreset();
			}
		}

		public string TextInd
		{
			// Without a third preset the getter reports the literal "ind".
			get { return Preset.Count < 3 ? "ind" : Preset[ 2 ]; }
			set
			{
				if( Preset.Count < 3 )
					PresetAdd( value );
				else
					Preset[ 2 ] = value;
			}
		}
		#endregion

		public void Click()
		{
			raise_EventClick();
		}

		public void Check()
		{
			// From indeterminate, Checked reads false, so a toggle goes to on.
			Checked = !Checked ? true : false;
		}

		public override string Text
		{
			get
			{
				return Checked ? TextOn : ( Indeterminate ? TextInd : TextOff );
			}
			set
			{
				// On matches win over off, then indeterminate; an unmatched string leaves the
				// state unchanged.
				if( OOBat.SzEq( value, TextOn ) || OOBat.SzEq( value, "on" ) || OOBat.SzEq( value, "yes" ) || OOBat.SzEq( value, "true" ) || OOBat.SzEq( value, "1" ) )
					Checked = true;
				else if( OOBat.SzEq( value, TextOff ) || OOBat.SzEq( value, "off" ) || OOBat.SzEq( value, "no" ) || OOBat.SzEq( value, "false" ) || OOBat.SzEq( value, "0" ) )
					Checked = false;
				else if( OOBat.SzEq( value, TextInd ) )
					Indeterminate = true;
			}
		}

		public override void SaveSettings( AppSettings cfg, string szKey )
		{
			// An empty key writes nothing, so an empty szCfg keeps this value out of settings.
			if( string.IsNullOrEmpty( szKey ) ) return;
			cfg.Set( szKey, Checked );
		}

		public override void SaveSettings( AppSettings cfg )
		{
			SaveSettings( cfg, szCfg );
		}

		public override void LoadSettings( AppSettings cfg, string szKey )
		{
			if( string.IsNullOrEmpty( szKey ) ) return;
			Checked = cfg.Get( szKey, checkDef );
		}

		public override void LoadSettings( AppSettings cfg )
		{
			LoadSettings( cfg, szCfg );
		}
	}
}
