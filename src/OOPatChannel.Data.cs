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
        /// Script function Open( file_path , column_index , first_sample , sample_count ): the
        /// samples of one column of a CSV file (OOPatFile) become the channel's custom pattern. A
        /// file that cannot be read or parsed is refused with a message in the log. Write and Read
        /// go to the base.
        /// </summary>
        public override double BFunc( OOBatWrk wrk, string szCustom, string[] rg ) {
            if( !SzEq( szCustom, "open" ) )
                return base.BFunc( wrk, szCustom, rg );
            OOPatFile f = null;
            try {
                int col = 0, first = 0, count = -1;
                if( rg == null || rg.Length < 1 || rg.Length > 4
                    || ( rg.Length > 1 && !int.TryParse( rg[1], out col ) )
                    || ( rg.Length > 2 && !int.TryParse( rg[2], out first ) )
                    || ( rg.Length > 3 && !int.TryParse( rg[3], out count ) ) )
                    throw new FormatException( "Parameter error. Function usage: " + BFunction[0] );
                f = OOPatFile.Open( rg[0].Trim().Trim( '"' ), null );
                if( col < 0 || col >= f.Columns || first < 0 || first >= f.Datas )
                    throw new FormatException( "Parameter error: the file has " + f.Columns + " columns of " + f.Datas + " samples." );
                if( count < 0 || first + count > f.Datas )
                    count = f.Datas - first;
                count = Math.Min( count, Custom.Length );
                UndoSave();
                for( int i = 0; i < count; i++ ) {
                    Custom[i] = f.Data[col, first + i];
                    CustomZ[i] = f.DataZ[col, first + i];
                }
                BufferSize.Value = count;
                PatType.Text = "Custom";
                DoEventConfig();
                return 1;
            }
            catch( Exception e ) when( e is FormatException || e is System.IO.IOException || e is UnauthorizedAccessException || e is ArgumentException ) {
                if( wrk != null )
                    wrk.LLog( TLog.Error, e.Message );
                return 0;
            }
            finally {
                if( f != null )
                    f.Dispose();
            }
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
