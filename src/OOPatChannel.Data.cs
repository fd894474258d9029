using System;

namespace Instrumentation {
    public partial class OOPatChannel {
        /// <summary>
        /// Points the channel at the preview block of the pattern generator (OOPatCtrl): sc
        /// samples, the words at sbData holding the level of every pin and the words at
        /// rgibChannel the pins that are in Z. A bus gets value and mask buffers of the block's
        /// size for DoInt. A null block leaves the channel without data.
        /// </summary>
        public unsafe void SetData( _DATNUM* pdat ) {
            this.pdat = pdat;
            if( pdat == null ) {
                cdwData = 0;
                cdwDataValid = 0;
                rgdwVal = null;
                rgdwZet = null;
                FreeData();
                raise_EventView();
                return;
            }
            cdwData = pdat->sc;
            cdwDataValid = pdat->sc;
            rgdwVal = (uint*)pdat->sbData;
            rgdwZet = (uint*)pdat->rgibChannel;
            int cAlloc = Math.Max( pdat->cchDataAlloc, cdwData );
            if( Pins != null && ( rgdwData == null || cdwDataAlloc < cAlloc ) ) {
                FreeData();
                cdwDataAlloc = cAlloc;
                if( cAlloc > 0 ) {
                    rgdwData = (uint*)Module1.@new( (uint)( cAlloc * 4 ) );
                    rgdwMask = (uint*)Module1.@new( (uint)( cAlloc * 4 ) );
                }
            }
            DoInt();
            raise_EventView();
        }

        unsafe void FreeData() {
            if( rgdwData != null ) { Module1.delete( rgdwData ); rgdwData = null; }
            if( rgdwMask != null ) { Module1.delete( rgdwMask ); rgdwMask = null; }
            cdwDataAlloc = 0;
        }

        /// <summary>
        /// Takes the pattern of p: type, output, idle, the parameters, the prefill settings and
        /// the custom buffer with its undo steps. Name, pins and look stay this channel's own.
        /// </summary>
        public void Clone( OOPatChannel p ) {
            // The type goes first: its event rebuilds Param before the values are copied.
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
            for( int i = 0; i < rgCustom.Length; i++ ) {
                Array.Copy( p.rgCustom[i],  rgCustom[i],  Math.Min( p.rgCustom[i].Length, rgCustom[i].Length ) );
                Array.Copy( p.rgCustomZ[i], rgCustomZ[i], Math.Min( p.rgCustomZ[i].Length, rgCustomZ[i].Length ) );
            }
            uCustom = p.uCustom;
            cCustom = p.cCustom;
            fCustom = p.fCustom;
            DoEventConfig();
        }

        /// <summary>
        /// Follows the connected device: every slot of the custom undo ring holds as many samples
        /// as the device's custom buffer (keeping what fits), and the frequency and buffer size
        /// ranges are rebuilt.
        /// </summary>
        public override void EventDevice() {
            int c;
            unsafe {
                c = *(int*)( (byte*)OOControl.instinfo + 22244 );
            }
            for( int i = 0; i < rgCustom.Length; i++ ) {
                Array.Resize( ref rgCustom[i], c );
                Array.Resize( ref rgCustomZ[i], c );
            }
            Freq.OnConfig();
            DoPatOutput();
        }
    }
} // namespace
