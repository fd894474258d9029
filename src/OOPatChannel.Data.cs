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
            CopyPattern( p );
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
