/*
 * Defines two prefill pulse settings and a pattern-output channel that owns all the value objects
 * describing its pattern. The channel constructor creates these values in dependency order and
 * subscribes to their events. A type change runs DoPatType, an output change runs DoPatOutput, and
 * every other change raises the config event through the shared handler. Custom data sits in a
 * ring of sixteen buffer pairs (values and Z bits); fCustom, cCustom and uCustom choose the
 * current pair and give undo and redo. The channel also formats bus values as text, clones other
 * channels, and saves or loads every setting under keys built from szKey.
 */
using System;

namespace Instrumentation {
    /// <summary>
    /// Holds one pulse length of the pulse prefill. The channel builds a "Low" instance with no
    /// partner and a "High" instance that points at Low, so that the two lengths together never
    /// exceed Max + 1.
    /// </summary>
    public class OOPrePulseLowHigh : OOValue {
        OOPreType PreType;
        OOPatSize BufferSize;
        /// <summary>
        /// The partner Low instance. It is null in the Low instance itself, and then both sum
        /// checks below are skipped.
        /// </summary>
        OOPrePulseLowHigh PrePulseLow;

        /// <summary>
        /// The base key ends in the lowercased name, so "Low" gives "pat.prefill.pulse.low". If any
        /// step fails, the base is disposed and the exception is rethrown.
        /// </summary>
        public OOPrePulseLowHigh( OOPreType PreType, OOPatSize BufferSize, OOPrePulseLowHigh PrePulseLow, string szName ) : base(Instrumentation.TValueStyle.Full, Instrumentation.TPresetStep.Step125, "", "pat.prefill.pulse." + szName.ToLower(), "1" ) {
            try {
                this.BufferSize = BufferSize;
                this.PreType    = PreType;
                this.PrePulseLow = PrePulseLow;

                Name = szName;
                // Starts at 1..1024; OnBufferSize narrows this once the buffer size changes.
                MinMax( 1.0, 1024.0, 1.0, 1.0 );

                PreType.Event   += new SimpleEvent( OnConfig );
                BufferSize.Event += new SimpleEvent( OnBufferSize );

                if( PrePulseLow != null )
                    PrePulseLow.Event += new SimpleEvent( OnPrePulseLow );

                // Runs once now so Enabled matches the current prefill type before any event
                // fires.
                OnConfig();
            } catch {
                base.Dispose( true );
                throw;
            }
        }
        /// <summary>
        /// Enabled only while the prefill type text is exactly "Pulse".
        /// </summary>
        void OnConfig() {
            Enabled = ( PreType.Text == "Pulse" );
        }
        /// <summary>
        /// Max becomes one less than the buffer size, so a 100-entry buffer allows 1..99.
        /// </summary>
        void OnBufferSize() {
            MinMax( 1, BufferSize.Value - 1, 1.0, 1.0 );
        }

        /// <summary>
        /// This instance's own value changed, so the partner is reduced. With Max 99, Low 60 and
        /// High set to 50, the sum 110 is greater than 100, so Low becomes 100 - 50 = 50.
        /// </summary>
        protected override void Update() {
            if( PrePulseLow != null && PrePulseLow.Value + Value > Max + 1 )
                PrePulseLow.Value = Max + 1 - Value;
        }

        /// <summary>
        /// The mirror of Update: when Low changes and the sum exceeds Max + 1, High is reduced
        /// instead. With Max 99, High 70 and Low set to 40, High becomes 60.
        /// </summary>
        void OnPrePulseLow() {
            if( PrePulseLow != null && PrePulseLow.Value + Value > Max + 1 )
                Value = Max + 1 - PrePulseLow.Value;
        }
        /// <summary>
        /// Drops the references. The base dispose sits in finally so it runs even if clearing
        /// throws.
        /// </summary>
        protected override void Dispose( bool fDisposing ) {
            if( fDisposing ) {
                try {
                    PreType = null;
                    BufferSize = null;
                    PrePulseLow = null;
                } finally {
                    base.Dispose( true );
                }
            }else
                base.Dispose( false );
        }
    }

    /// <summary>
    /// Holds the initial level of the pulse prefill as 0 or 1, with default "0". It is enabled only
    /// for the "Pulse" prefill type.
    /// </summary>
    public class OOPrePulseInit : OOValue {
        OOPreType PreType;

        /// <summary>
        /// On failure the base is disposed and the exception rethrown, the same pattern as the
        /// pulse length class.
        /// </summary>
        public OOPrePulseInit( OOPreType PreType ) : base(Instrumentation.TValueStyle.Full, Instrumentation.TPresetStep.Step125, "", "pat.prefill.pulse.init", "0" ) {
            try {
                this.PreType = PreType;
                Name = "Init";

                MinMax(0, 1, 1.0, 1.0);

                PreType.Event += new SimpleEvent(OnConfig);

                // Sets Enabled from the current prefill type right away.
                OnConfig();
            } catch {
                base.Dispose( true );
                throw;
            }
        }
        void OnConfig() {
            Enabled = ( PreType.Text == "Pulse" );
        }
        protected override void Dispose( bool fDisposing ) {
            if( fDisposing ) {
                try {
                    PreType = null;
                } finally {
                    base.Dispose( true );
                }
            }else
                base.Dispose( false );
        }
    }

    public partial class OOPatChannel : OODigChannel {
        /// <summary>
        /// PatType is created first in the constructor because Output, Idle, Freq, WalkDir and
        /// WalkLen all take it.
        /// </summary>
        public OOPatType       PatType;
        public OOPatOutput     Output;
        public OOPatIdle       Idle;
        /// <summary>
        /// Four parameter slots that DoPatType fills for the current pattern type. Unused slots
        /// stay null.
        /// </summary>
        public OOValueMinMax[] Param;
        public OOPreType       PreType;
        public OOPreStart      PreStart;
        public OOPreLength     PreLength;
        public OOPreNumber     PreNumber;
        public OOPreRandInit   PreRandInit;
        public OOPreConstant   PreConstant;
        public OOPreOutput     PreOutput;
        public OOPrePulseInit  PrePulseInit;
        public OOPrePulseLowHigh PrePulseLow;
        public OOPrePulseLowHigh PrePulseHigh;
        public OOPreShiftDir   PreShiftDir;
        public OOPatShowStart  ShowStart;
        public OOPatShowLength ShowLength;
        public OOPatFreq       Freq;
        public OOPatDuty       Duty;
        public OOPatPhase      Phase;
        public OOPatValue      PatValue;
        public OOPatNumber     Number;
        public OOPatSize       BufferSize;
        public OOPatWalkDir    WalkDir;
        public OOPatWalkLen    WalkLen;

        unsafe _DATNUM* pdat;
        /// <summary>
        /// Ring of sixteen buffer slots indexed through fCustom, cCustom and uCustom. The current
        /// slot is (fCustom + cCustom - uCustom) % 16.
        /// </summary>
        public uint[][] rgCustom;
        public uint[][] rgCustomZ;    // only used for TS outputs
        /// <summary>
        /// Number of steps undone since the last snapshot. It stays between 0 and cCustom, which
        /// CanUndo and CanRedo enforce.
        /// </summary>
        public int uCustom;
        /// <summary>
        /// Number of saved snapshots before the current one, at most rgCustom.Length - 1.
        /// </summary>
        public int cCustom;
        /// <summary>
        /// Ring slot of the oldest snapshot. It advances only once the ring is full.
        /// </summary>
        public int fCustom;

        public System.Windows.Forms.Control pParamEditor;

        /// <summary>
        /// Succeeded stays false until the last step, so the finally block disposes the base when
        /// any step throws, and the exception still propagates.
        /// </summary>
        public OOPatChannel( OOBatWrk wrk ) : base( wrk ) {
            bool Succeeded = false;

            try
            {
                EditData = true;
            
                PatType    = new OOPatType();
                Output     = new OOPatOutput( PatType );
                Idle       = new OOPatIdle( PatType );
                Param      = new OOValueMinMax[4];
                PatValue   = new OOPatValue( Output );
                Number     = new OOPatNumber( Bus );
                Freq       = new OOPatFreq( PatType );
                // Duty and Phase depend on Freq, so Freq must already exist.
                Duty       = new OOPatDuty( Freq );
                Phase      = new OOPatPhase( Freq );
                WalkDir    = new OOPatWalkDir( PatType );
                WalkLen    = new OOPatWalkLen( PatType );
                BufferSize = new OOPatSize();

                PreType          = new OOPreType();
                PreNumber        = new OOPreNumber( Bus, PreType );
                PreRandInit      = new OOPreRandInit();
                PreOutput        = new OOPreOutput( Output, PreType );
                PreConstant      = new OOPreConstant( Output );
                // BufferSize must exist before the prefill start, length, pulse and show values,
                // which all take it.
                PreStart         = new OOPreStart( BufferSize );
                PreLength        = new OOPreLength( BufferSize, PreStart );
                PrePulseInit     = new OOPrePulseInit( PreType );
                PrePulseLow      = new OOPrePulseLowHigh( PreType, BufferSize, null,     "Low" );
                // High gets Low as its partner so each can reduce the other to keep their sum
                // within range.
                PrePulseHigh     = new OOPrePulseLowHigh( PreType, BufferSize, PrePulseLow, "High" );
                PreShiftDir      = new OOPreShiftDir( PreType );
                ShowStart        = new OOPatShowStart( BufferSize );
                ShowLength       = new OOPatShowLength( BufferSize );

                // Only the outer arrays are created here; the sixteen slots start out null.
                rgCustom = new uint[16][];
                rgCustomZ = new uint[16][];

                Freq.Event       += new SimpleEvent( this.pEventConfig );
                PatValue.Event   += new SimpleEvent( this.pEventConfig );
                Number.Event     += new SimpleEvent( this.pEventConfig );
                Duty.Event       += new SimpleEvent( this.pEventConfig );
                Phase.Event      += new SimpleEvent( this.pEventConfig );
                WalkDir.Event    += new SimpleEvent(this.pEventConfig);
                WalkLen.Event    += new SimpleEvent(this.pEventConfig);
                // An output change goes to DoPatOutput because the custom buffer size depends on
                // the output kind.
                Output.Event     += new SimpleEvent( DoPatOutput );
                Idle.Event       += new SimpleEvent( this.pEventConfig );
                PreType.Event    += new SimpleEvent( this.pEventConfig );
                PreNumber.Event  += new SimpleEvent( this.pEventConfig );
                PreRandInit.Event += new SimpleEvent( this.pEventConfig );
                PreOutput.Event  += new SimpleEvent( this.pEventConfig );
                PreStart.Event   += new SimpleEvent( this.pEventConfig );
                PreLength.Event  += new SimpleEvent( this.pEventConfig );
                PrePulseInit.Event += new SimpleEvent( this.pEventConfig );
                PrePulseLow.Event += new SimpleEvent(this.pEventConfig);
                PrePulseHigh.Event += new SimpleEvent(this.pEventConfig);
                PreShiftDir.Event += new SimpleEvent(this.pEventConfig);
                ShowStart.Event  += new SimpleEvent( this.pEventConfig );
                ShowLength.Event += new SimpleEvent( this.pEventConfig );
                // A type change goes to DoPatType, which rebuilds Param and the enabled flags
                // before raising config.
                PatType.Event    += new SimpleEvent( DoPatType );

                BAdd( PatType );
                BAdd( Output );
                BAdd( Idle );
                BAdd( Freq );
                BAdd( PatValue );
                BAdd( Duty );
                BAdd( Phase );
                BAdd( BufferSize );

                // Signatures of the functions the channel offers. Arguments marked with * appear
                // to be optional.
                BFunction = new string[] {
                    "Open( file_path , column_index , first_sample , sample_count )",
                    "Write( *first_sample )",
                    "Read( *first_sample,*sample_count )",
                };

                EventDevice();
                // Runs DoPatType once so Param and the Enabled flags match the initial type before
                // the channel is used.
                DoPatType();
                DoPinNames();

                Succeeded = true;
            } finally
            {
                if( !Succeeded )
                    base.Dispose( true );
            }
        }

        /// <summary>
        /// Turns a single-signal channel into a bus. The body runs only when IntType is not Bus
        /// yet, so a second call changes nothing.
        /// </summary>
        public override void MakeBus() {
            if( IntType != TIntType.Bus )
            {
                BAdd(Number);
                BAdd(WalkDir);
                BAdd(WalkLen);
                PatType.MakeBus();
                PreType.MakeBus();

                // The new pin list replaces Pin0 and is placed as the first child.
                Pins = new OODigPins();
                BRem( Pin0 );
                Child.Insert( 0, (OOBat)Pins );

                // With a worker present, 32 entries are inserted through Insert(-1, -1).
                if( wrk != null )
                    for( int i = 0; i < 32; i++)
                        Insert( -1,-1);
            }
            IntType = TIntType.Bus;
        }

        /// <summary>
        /// p must not be null, since Disposed is subscribed at once. The handler clears the field
        /// again when the editor control is disposed.
        /// </summary>
        public void SetParamEditor( System.Windows.Forms.Control p ) {
            pParamEditor = p;
            pParamEditor.Disposed += new System.EventHandler( OnParamEditorClose );
        }
        void OnParamEditorClose(Object o, System.EventArgs e ) {
            pParamEditor = null;
        }

        /// <summary>
        /// True when the channel or any of its pins is selected for editing. Without pins, only the
        /// channel's own flag counts.
        /// </summary>
        public bool AnyEditSelected {
            get {
                if( EditSelected ) return true;
                for( int i = 0; Pins != null && i < Pins.Count; i++ )
                    if( Pins[i].EditSelected )
                        return true;
                return false;
            }
        }
        /// <summary>
        /// Clears all four Param slots to null, then fills them by exact type text; "Walking"
        /// matches any text that starts with it. An unknown type leaves every slot null. Each value
        /// is then enabled only if it appears in Param. For "Clock", Freq, Duty and Phase are
        /// enabled, while Number, PatValue, WalkDir and WalkLen are disabled.
        /// </summary>
        void DoPatType() {
            Array.Clear( Param, 0, Param.Length );
            if( PatType.Text == "Constant" )
                Param[0] = PatValue;
            else if( PatType.Text == "Constant Number" )
                Param[0] = Number;
            else if( PatType.Text == "Custom" )
                Param[0] = Freq;
            else if( PatType.Text == "Random" )
                Param[0] = Freq;
            else if( PatType.Text == "Clock" ) {
                Param[0] = Freq;
                Param[1] = Duty;
                Param[2] = Phase;
            }
            else if( PatType.Text == "Binary Counter" ) {
                Param[0] = Freq;
                Param[1] = Number;
            }
            else if( PatType.Text == "Gray Counter" ) {
                Param[0] = Freq;
                Param[1] = Number;
            }
            else if( PatType.Text == "Johnson Counter" ) {
                Param[0] = Freq;
            }
            else if( PatType.Text.StartsWith( "Walking" ) ) {
                Param[0] = Freq;
                Param[1] = WalkDir;
                Param[2] = WalkLen;
            }
            Freq.Enabled = ( Array.IndexOf( Param, Freq ) >= 0 );
            PatValue.Enabled = ( Array.IndexOf( Param, PatValue ) >= 0 );
            Duty.Enabled = ( Array.IndexOf( Param, Duty ) >= 0 );
            Phase.Enabled = ( Array.IndexOf( Param, Phase ) >= 0 );
            // BufferSize is never placed in Param, so it is enabled directly for the "Custom" type
            // only.
            BufferSize.Enabled = ( PatType.Text == "Custom" );
            Number.Enabled = ( Array.IndexOf( Param, Number ) >= 0 );
            WalkDir.Enabled = ( Array.IndexOf( Param, WalkDir ) >= 0 );
            WalkLen.Enabled = ( Array.IndexOf( Param, WalkLen ) >= 0 );
            DoEventConfig();
        }
        /// <summary>
        /// Copies the output choice into the bus, then sets the buffer size range to 1..CustomSize.
        /// A size that sat at the old maximum follows the new one. For example, Index 2048 with Max
        /// 2048 becomes 1024 when CustomSize drops to 1024.
        /// </summary>
        void DoPatOutput() {
            int Custom_size = CustomSize;
            Bus.Output = (TPatOutput)Output.Index;
            // Checked before MinMax changes Max, so this records whether the size was at the old
            // maximum.
            bool fMax = ( BufferSize.Index == BufferSize.Max );
            BufferSize.MinMax( 1, Custom_size, 1.0 );
            if( fMax )
                BufferSize.Index = Custom_size;
            DoEventConfig();
        }

        public void DoEventConfig() {
            raise_EventConfig();
        }
        public void DoEventView() {
            raise_EventView();
        }

        /// <summary>
        /// Formats using the current data mask and output kind.
        /// </summary>
        public override String Data2Text( uint v1, uint z1 ) {
            return ToText( v1, z1, dwMskData, (TPatOutput)Output.Index );
        }
        /// <summary>
        /// The pin count passed on is 0 when the channel has no pins.
        /// </summary>
        public String ToText( uint v1, uint z1, uint m1, TPatOutput ot ) {
            return OODigBus.ToText( v1, z1, m1, ot, Bus.Format, Pins != null ? Pins.Count : 0
                    , Bus.Endianness, Bus.LSB );
        }

        /// <summary>
        /// Rebuilds pin names and the two masks. Pins are named by bit position plus Bus.LSB.
        /// Without a worker, names are bracketed and the two ends are tagged. With four pins, LSB 0
        /// and Endianness 0, the names are "[0] LSB", "[1]", "[2]" and "[3] MSB".
        /// </summary>
        public override void DoPinNames() {
            if( Pins != null ) {
                dwMskPin = 0;
                dwMskData = 0; ;
                Bus.PinsCount = Pins.Count;
                for( int i = 0; i < Bus.PinsCount; i++ ) {
                    if( wrk != null )
                        Pins[i].Name = "" + ( i + Bus.LSB );
                    else
                        Pins[i].Name = "[" + ( i + Bus.LSB ) + "]";
                    // Only pins with a non-negative Pin index add a bit to dwMskPin.
                    if( Pins[i].Pin >= 0 )
                        dwMskPin |= (uint)1 << Pins[i].Pin;
                }
                if( wrk == null ) {
                    if( Bus.PinsCount > 0 )
                        Pins[Bus.PinsCount-1].Name += (Bus.Endianness != 0 ) ? " LSB" : " MSB";
                    // This requires more than one pin. With a single pin, that pin gets only the
                    // last-pin tag.
                    if( Bus.PinsCount > 1 )
                        Pins[0].Name += (Bus.Endianness != 0 ) ? " MSB" : " LSB";
                }
                // A mask of the low PinsCount bits, so 4 pins give 15. 32 pins give 2^32 - 1,
                // which still fits in a uint.
                dwMskData = (uint)( Math.Pow( 2, Bus.PinsCount ) - 1 );
                // A walk can span from 0 up to every pin on the bus.
                WalkLen.MinMax(0.0, (double)Bus.PinsCount, 1.0);
            } else {
                // Without a pin list, every bit counts as both data and pin.
                dwMskData = 0xFFFFFFFF;
                dwMskPin  = 0xFFFFFFFF;
            }
            DoEventView();
        }

        public void CustomUndo() {
        }
        // Custom buffer access
        public uint[] Custom {
            // Returns the slot for the current undo position. With fCustom 0, cCustom 3 and
            // uCustom 1, that is slot 2.
            get {
                return rgCustom[ ( 0
                                    + fCustom
                                    + cCustom
                                    - uCustom
                                  ) % rgCustom.Length ];
            }
        }
        // Custom buffer of Z bits
        public uint[] CustomZ {
            // Uses the same ring index as Custom, so values and Z bits always come from the
            // matching snapshot.
            get {
                return rgCustomZ[ ( 0
                                    + fCustom
                                    + cCustom
                                    - uCustom
                                  ) % rgCustomZ.Length ];
            }
        }
        /// <summary>
        /// Returns "?" outside 0..BufferSize.Value-1. Otherwise it formats entry idx as binary with
        /// TS output, endianness 0 and LSB 0, whatever the bus settings are.
        /// </summary>
        public String get_CustomBusFile( int idx )
        {
            if( idx < 0 || idx >= BufferSize.Value )
                return "?";
            else
            {
                uint v = Custom[ idx ];
                uint z = 0;
                // Z bits are read only when Output.Index is 3; otherwise z stays 0.
                if( Output.Index == 3 )
                    z = CustomZ[ idx ];
                return OODigBus.ToText(v,z,dwMskData,TPatOutput.TS,TPatFormat.Binary,Pins != null ? Pins.Count:0,0,0);
            }
        }
        /// <summary>
        /// Same range check and Z handling as get_CustomBusFile, but it uses the bus's own format
        /// and endianness with PP output.
        /// </summary>
        public String get_CustomBus( int idx )
        {
            if( idx < 0 || idx >= BufferSize.Value )
                return "?";
            else
            {
                uint v = Custom[ idx ];
                uint z = 0;
                if( Output.Index == 3 )
                    z = CustomZ[ idx ];
                return ToText( v, z, dwMskData, TPatOutput.PP );
            }
        }
        /// <summary>
        /// Reads or writes bit p of buffer entry idx as "0", "1" or "Z".
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName( "CustomPin" )]
        public String this[ int idx, int p ] {
            get {
                if( idx < 0 || idx >= BufferSize.Value )
                    return "?";
                else
                {
                    // Z is reported when the TS Z bit is set, when an OD bit is 1, or when an OS
                    // bit is 0. Otherwise the plain bit value is returned.
                    uint v = ( Custom[ idx ] >> p ) & 1;
                    if( Bus.Output == TPatOutput.TS && ( ( CustomZ[ idx ] >>p ) & 1 ) != 0 )
                        return "Z";
                    else if( Bus.Output == TPatOutput.OD && v == 1 )
                        return "Z";
                    else if( Bus.Output == TPatOutput.OS && v == 0 )
                        return "Z";
                    return ( v != 0 ) ? "1" : "0";
                }
            }
            // Any text other than "Z", "0" or "1" is ignored.
            set {
                bool z = false;
                bool v = false;

                if(      value == "Z" ) z = true;
                else if( value == "0" ) { }
                else if( value == "1" ) v = true;
                else return;

                // OD and OS have no separate Z bit, so "Z" is stored as 1 for OD and as 0 for OS.
                // Writing "Z" on OD therefore sets the bit.
                if( Bus.Output == TPatOutput.OD ) {
                    if( z ) v = true;
                    z = false;
                } else if( Bus.Output == TPatOutput.OS ) {
                    if( z ) v = false;
                    z = false;
                }
                // Only TS keeps Z in CustomZ. The value bit below is still written, and it is
                // cleared when Z is chosen.
                if( Bus.Output == TPatOutput.TS ) {
                    CustomZ[ idx ] &= ~((uint)1<<p);
                    if( z ) CustomZ[idx] |= (uint)1<<p;
                }
                Custom[ idx ] &= ~((uint)1<<p);
                if( v ) Custom[idx] |= (uint)1<<p;
            }
        }

        /// <summary>
        /// Reads an int at a fixed byte offset from OOControl.instinfo. The result is halved when
        /// Output.Index is 3, the same index for which CustomZ is used.
        /// </summary>
        public unsafe int CustomSize {
            get {
                int Custom_size;

                unsafe {
                    Custom_size = *(int*)((byte*)OOControl.instinfo + 22244);
                }

                if( Output.Index == 3 )
                    Custom_size /= 2;

                return Custom_size;
            }
        }

        /// <summary>
        /// Discards any redo steps, then copies the current slot into the next one, which becomes
        /// the new current slot. With fCustom 0 and cCustom 15, slot 15 is copied into slot 0 and
        /// fCustom becomes 1. The current index (1 + 15) % 16 is then 0, and the oldest snapshot is
        /// overwritten.
        /// </summary>
        public void UndoSave() {
            // Folding uCustom into cCustom drops the undone steps, so Redo has nothing left after
            // a new save.
            cCustom -= uCustom;
            uCustom = 0;

            rgCustom[ ( 0
                        + fCustom
                        + cCustom
                      ) % rgCustom.Length ].CopyTo(
                rgCustom[ ( 0
                            + fCustom
                            + cCustom
                            + 1
                          ) % rgCustom.Length ],
                0
                );

            rgCustomZ[ ( 0
                        + fCustom
                        + cCustom
                      ) % rgCustomZ.Length ].CopyTo(
                rgCustomZ[ ( 0
                            + fCustom
                            + cCustom
                            + 1
                          ) % rgCustomZ.Length ],
                0
                );

            // The count grows until the ring is full. After that the start moves forward instead,
            // keeping at most 15 steps to undo.
            if( cCustom < ( rgCustom.Length - 1 ) )
                cCustom ++;
            else {
                fCustom ++;
                fCustom %= rgCustom.Length;
            }
        }
        /// <summary>
        /// Undo is possible while fewer steps are undone than there are snapshots.
        /// </summary>
        public bool CanUndo() {
            return uCustom < cCustom;
        }
        public bool CanRedo() {
            return uCustom > 0;
        }
        /// <summary>
        /// Moving uCustom changes which slot Custom returns. The config event then tells listeners
        /// that the data changed.
        /// </summary>
        public void Undo() {
            if( !CanUndo() ) return;
            uCustom ++;
            DoEventConfig();
        }
        public void Redo() {
            if( !CanRedo() ) return;
            uCustom --;
            DoEventConfig();
        }

        /// <summary>
        /// The pattern of p: type, output, idle, the parameters, the prefill settings and the
        /// custom buffer with its undo steps.
        /// </summary>
        void CopyPattern( OOPatChannel p ) {
            PatType.Value = p.PatType.Value;
            Output.Value = p.Output.Value;
            Idle.Value = p.Idle.Value;
            Freq.Clone( p.Freq );
            Duty.Clone( p.Duty );
            Phase.Clone( p.Phase );
            PatValue.Clone( p.PatValue );
            WalkDir.Clone( p.WalkDir );
            WalkLen.Clone( p.WalkLen );
            Number.Clone( p.Number );
            BufferSize.Clone( p.BufferSize );
            PreType.Value = p.PreType.Value;
            PreStart.Value = p.PreStart.Value;
            PreLength.Value = p.PreLength.Value;
            PreNumber.Value = p.PreNumber.Value;
            PreRandInit.Value = p.PreRandInit.Value;
            PreConstant.Value = p.PreConstant.Value;
            PreOutput.Value = p.PreOutput.Value;
            PrePulseInit.Value = p.PrePulseInit.Value;
            PrePulseLow.Value = p.PrePulseLow.Value;
            PrePulseHigh.Value = p.PrePulseHigh.Value;
            PreShiftDir.Value = p.PreShiftDir.Value;
            // Copies only as many entries as the shorter of the two buffers, so different buffer
            // sizes cannot overrun. Each slot on both sides must already be allocated.
            for( int i = 0; i < rgCustom.Length; i++ ) {
                Array.Copy( p.rgCustom[i],  rgCustom[i],  Math.Min( p.rgCustom[i].Length, rgCustom[i].Length ) );
                Array.Copy( p.rgCustomZ[i], rgCustomZ[i], Math.Min( p.rgCustomZ[i].Length, rgCustomZ[i].Length ) );
            }
            // The counters are copied too, so the same ring slot is current as in the source.
            uCustom = p.uCustom;
            cCustom = p.cCustom;
            fCustom = p.fCustom;
        }

        /// <summary>
        /// Calls the base with fStatic forced to true. Everything else is copied only when chd is
        /// an OOPatChannel.
        /// </summary>
        public override void DoClone( OODigPin chd, bool fStatic ) {
            OOPatChannel p = null;
            base.DoClone( chd, true );
            if( typeof( OOPatChannel ).IsAssignableFrom( chd.GetType() ) ) {
                p = (OOPatChannel)chd;
                // A Signal source stays Signal; any other kind becomes Bus.
                IntType = ( p.IntType == TIntType.Signal ) ? TIntType.Signal
                                                            : TIntType.Bus;

                AnalogHeight   = p.AnalogHeight;
                AnalogSelected = p.AnalogSelected;
                AnalogShow     = p.AnalogShow;

                Bus.Format     = p.Bus.Format;
                Bus.Endianness = p.Bus.Endianness;
                Bus.LSB        = p.Bus.LSB;

                // New pins are inserted first so that each Pins[i] exists before it clones its
                // counterpart.
                if( p.Pins != null ) {
                    for( int i = 0; i < p.Pins.Count; i++ )
                        Insert( -1, new OODigPin() );

                    for( int i = 0; i < p.Pins.Count; i++ )
                        Pins[i].DoClone( p.Pins[i], true );
                }
                CopyPattern( p );
                // The show range is copied here because CopyPattern leaves it out.
                ShowStart.Value = p.ShowStart.Value;
                ShowLength.Value = p.ShowLength.Value;
                // Recomputes names and masks for the cloned pin list.
                DoPinNames();
            }
        }
        /// <summary>
        /// Writes the pin count first so LoadSettings knows how many pins to rebuild.
        /// </summary>
        public override void SaveSettings( AppSettings cfg, string szKey ) {
            base.SaveSettings( cfg, szKey );

            if( Pins != null ) {
                cfg.Set( szKey + ".pincount", Pins.Count );
                for( int i = 0; i < Pins.Count; i++ )
                    Pins[i].SaveSettings( cfg, szKey + ".pin" + i );
            }

            
            PatType.SaveSettings( cfg, szKey + ".type" );
            Output.SaveSettings( cfg, szKey + ".output" );
            Idle.SaveSettings( cfg, szKey + ".idle" );
            Number.SaveSettings( cfg, szKey + ".number" );
            BufferSize.SaveSettings( cfg, szKey + ".buffersize" );
            Freq.SaveSettings( cfg, szKey + ".freq" );
            Duty.SaveSettings( cfg, szKey + ".duty" );
            Phase.SaveSettings( cfg, szKey + ".phase" );
            PatValue.SaveSettings( cfg, szKey + ".patvalue" );
            WalkDir.SaveSettings(cfg, szKey + ".walk.dir");
            WalkLen.SaveSettings(cfg, szKey + ".walk.len");

            PreType.SaveSettings( cfg, szKey + ".prefill.type" );
            PreNumber.SaveSettings( cfg, szKey + ".prefill.number" );
            PreRandInit.SaveSettings( cfg, szKey + ".prefill.random.init" );
            PreConstant.SaveSettings( cfg, szKey + ".prefill.constant" );
            PreOutput.SaveSettings( cfg, szKey + ".prefill.output" );
            PreStart.SaveSettings( cfg, szKey + ".prefill.start" );
            PreLength.SaveSettings( cfg, szKey + ".prefill.length" );
            PrePulseInit.SaveSettings( cfg, szKey + ".prefill.pulse.init" );
            PrePulseLow.SaveSettings( cfg, szKey + ".prefill.pulse.low" );
            PrePulseHigh.SaveSettings( cfg, szKey + ".prefill.pulse.high" );
            PreShiftDir.SaveSettings( cfg, szKey + ".prefill.shift.dir" );
            ShowStart.SaveSettings( cfg, szKey + ".show.start" );
            ShowLength.SaveSettings( cfg, szKey + ".show.length" );
            // Buffer data is written only for the "Custom" type and when cfg.SaveData is nonzero;
            // otherwise null is passed for both keys.
            cfg.SetBin( szKey + ".custom.data", ( ( PatType.Text == "Custom" ) && ( cfg.SaveData != 0 ) ) ? Custom : null );
            cfg.SetBin( szKey + ".custom.zet",  ( ( PatType.Text == "Custom" ) && ( cfg.SaveData != 0 ) ) ? CustomZ : null );
        }
        /// <summary>
        /// Rebuilds the pins from the saved count, then loads each value under the same keys that
        /// SaveSettings writes.
        /// </summary>
        public override void LoadSettings( AppSettings cfg, string szKey, AppSettings cfgStyle ) {
            base.LoadSettings( cfg, szKey, cfgStyle );

            if( Pins != null ) {
                // A missing count gives 0, so no pins are added.
                int c = cfg.Get( szKey + ".pincount", 0 );
                for( int i = 0; i < c; i++ ) {
                    OODigPin p = new OODigPin();
                    p.LoadSettings( cfg, szKey + ".pin" + i );
                    Insert( -1, p );
                }
            }
			// Edit mode defaults to true when the key is absent.
			EditData		= cfg.Get( szKey + ".edit.data", true );
			PatType			.LoadSettings( cfg, szKey + ".type" );
			Output			.LoadSettings( cfg, szKey + ".output" );
			Idle			.LoadSettings( cfg, szKey + ".idle" );
			Number			.LoadSettings( cfg, szKey + ".number" );
			BufferSize		.LoadSettings( cfg, szKey + ".buffersize" );
			Freq			.LoadSettings( cfg, szKey + ".freq" );
			Duty			.LoadSettings( cfg, szKey + ".duty" );
			Phase			.LoadSettings( cfg, szKey + ".phase" );
			PatValue		.LoadSettings( cfg, szKey + ".patvalue" );
			WalkDir			.LoadSettings( cfg, szKey + ".walk.dir" );
			WalkLen			.LoadSettings( cfg, szKey + ".walk.len" );

			PreType			.LoadSettings( cfg, szKey + ".prefill.type" );
			PreNumber		.LoadSettings( cfg, szKey + ".prefill.number" );
			PreRandInit		.LoadSettings( cfg, szKey + ".prefill.random.init" );
			PreConstant		.LoadSettings( cfg, szKey + ".prefill.constant" );
			PreOutput		.LoadSettings( cfg, szKey + ".prefill.output" );
			PreStart		.LoadSettings( cfg, szKey + ".prefill.start" );
			PreLength		.LoadSettings( cfg, szKey + ".prefill.length" );
			PrePulseInit    .LoadSettings( cfg, szKey + ".prefill.pulse.init" );
			PrePulseLow     .LoadSettings( cfg, szKey + ".prefill.pulse.low" );
			PrePulseHigh    .LoadSettings( cfg, szKey + ".prefill.pulse.high" );
			PreShiftDir     .LoadSettings( cfg, szKey + ".prefill.shift.dir" );
			ShowStart		.LoadSettings( cfg, szKey + ".show.start" );
			ShowLength		.LoadSettings( cfg, szKey + ".show.length" );

            // Resetting the counters makes Custom and CustomZ refer to slot 0, so the loaded data
            // goes there, and any undo history from before is dropped.
            fCustom  = 0;
            cCustom  = 0;
            uCustom  = 0;
            // The buffer data is read from the settings chosen by Utils.WhichSettings for
            // "pat.load.data", which may differ from cfg.
            AppSettings c_style = Utils.WhichSettings(cfg, "pat.load.data", true);            
            c_style.GetBin( szKey + ".custom.data", Custom );
            c_style.GetBin( szKey + ".custom.zet",  CustomZ );
        }
        /// <summary>
        /// Uses cfg as its own style source.
        /// </summary>
        public override void LoadSettings( AppSettings cfg, string szKey ) {
            LoadSettings( cfg, szKey, cfg );
        }
        /// <summary>
        /// Drops every value reference and releases the native data through FreeData. The base
        /// dispose sits in finally so it runs even if a step throws.
        /// </summary>
        protected override void Dispose(bool fDisposing) {
            if( fDisposing ) {
                try {
                    PatType = null;
                    Output = null;
                    Idle = null;
                    Param = null;
                    PreType = null;
                    PreStart = null;
                    PreNumber = null;
                    PreRandInit = null;
                    PreOutput = null;
                    PreConstant = null;
                    
                    PrePulseInit = null;
                    PrePulseLow = null;
                    PrePulseHigh = null;
                    PreShiftDir = null;

                    ShowStart = null;
                    ShowLength = null;
                    PatValue = null;
                    Number = null;
                    BufferSize = null;
                    Freq = null;
                    Duty = null;
                    Phase = null;
                    WalkDir = null;
                    WalkLen = null;
                    unsafe {
                        FreeData();
                        pdat = null;
                    }
                    rgCustom = null;
                    rgCustomZ = null;
                } finally {
                    base.Dispose( true );
                }
            }else
                base.Dispose( false );
        }
    }
} // namespace
