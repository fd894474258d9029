using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

using System.Resources;
using System.Runtime.InteropServices;

namespace Instrumentation
{
    partial class UCImgList
    {
        private IContainer components;
        private ImageList imgList32;
        private ImageList imgList128;
        private ImageList imgList48;
        private ImageList imgList16;
        private ImageList imgList256;
        private ImageList imgList24;
        private ImageList imgInst;
        private ImageList imgList2412;
        private Panel pnlAdi;
        private ImageList imgList8;
        private Panel pnlTI;
        private Panel pnlNI;

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(UCImgList));
            this.components = new System.ComponentModel.Container();
            this.imgList32 = new System.Windows.Forms.ImageList(this.components);
            this.imgList128 = new System.Windows.Forms.ImageList(this.components);
            this.imgList48 = new System.Windows.Forms.ImageList(this.components);
            this.imgList16 = new System.Windows.Forms.ImageList(this.components);
            this.imgList256 = new System.Windows.Forms.ImageList(this.components);
            this.imgList24 = new System.Windows.Forms.ImageList(this.components);
            this.imgInst = new System.Windows.Forms.ImageList(this.components);
            this.imgList2412 = new System.Windows.Forms.ImageList(this.components);
            this.pnlAdi = new System.Windows.Forms.Panel();
            this.imgList8 = new System.Windows.Forms.ImageList(this.components);
            this.pnlTI = new System.Windows.Forms.Panel();
            this.pnlNI = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // imgList32
            // 
            this.imgList32.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgList32.ImageStream")));
            this.imgList32.TransparentColor = System.Drawing.Color.Transparent;
            this.imgList32.Images.SetKeyName(0, "zoom in");
            this.imgList32.Images.SetKeyName(1, "zoom out");
            this.imgList32.Images.SetKeyName(2, "up");
            this.imgList32.Images.SetKeyName(3, "down");
            this.imgList32.Images.SetKeyName(4, "right");
            this.imgList32.Images.SetKeyName(5, "left");
            this.imgList32.Images.SetKeyName(6, "up small");
            this.imgList32.Images.SetKeyName(7, "down small");
            this.imgList32.Images.SetKeyName(8, "XT");
            this.imgList32.Images.SetKeyName(9, "noise");
            this.imgList32.Images.SetKeyName(10, "DC");
            this.imgList32.Images.SetKeyName(11, "sine");
            this.imgList32.Images.SetKeyName(12, "ramp-down");
            this.imgList32.Images.SetKeyName(13, "ramp-up");
            this.imgList32.Images.SetKeyName(14, "square");
            this.imgList32.Images.SetKeyName(15, "triangle");
            this.imgList32.Images.SetKeyName(16, "trapezium");
            this.imgList32.Images.SetKeyName(17, "sine-power");
            this.imgList32.Images.SetKeyName(18, "calritor32");
            this.imgList32.Images.SetKeyName(19, "run32");
            this.imgList32.Images.SetKeyName(20, "single32");
            this.imgList32.Images.SetKeyName(21, "stop32");
            this.imgList32.Images.SetKeyName(22, "scope1");
            this.imgList32.Images.SetKeyName(23, "scope2");
            this.imgList32.Images.SetKeyName(24, "scope3");
            this.imgList32.Images.SetKeyName(25, "scope4");
            // 
            // imgList128
            // 
            this.imgList128.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imgList128.ImageSize = new System.Drawing.Size(128, 128);
            this.imgList128.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // imgList48
            // 
            this.imgList48.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imgList48.ImageSize = new System.Drawing.Size(48, 48);
            this.imgList48.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // imgList16
            // 
            this.imgList16.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgList16.ImageStream")));
            this.imgList16.TransparentColor = System.Drawing.Color.Transparent;
            this.imgList16.Images.SetKeyName(0, "copy");
            this.imgList16.Images.SetKeyName(1, "options");
            this.imgList16.Images.SetKeyName(2, "cursor");
            this.imgList16.Images.SetKeyName(3, "print");
            this.imgList16.Images.SetKeyName(4, "zoom");
            this.imgList16.Images.SetKeyName(5, "open");
            this.imgList16.Images.SetKeyName(6, "save");
            this.imgList16.Images.SetKeyName(7, "help");
            this.imgList16.Images.SetKeyName(8, "current");
            this.imgList16.Images.SetKeyName(9, "delete");
            this.imgList16.Images.SetKeyName(10, "export");
            this.imgList16.Images.SetKeyName(11, "math");
            this.imgList16.Images.SetKeyName(12, "plus");
            this.imgList16.Images.SetKeyName(13, "new");
            this.imgList16.Images.SetKeyName(14, "ref");
            this.imgList16.Images.SetKeyName(15, "edittable");
            this.imgList16.Images.SetKeyName(16, "run16");
            this.imgList16.Images.SetKeyName(17, "saveall");
            this.imgList16.Images.SetKeyName(18, "addtab");
            this.imgList16.Images.SetKeyName(19, "wizard");
            this.imgList16.Images.SetKeyName(20, "barcode");
            this.imgList16.Images.SetKeyName(21, "close");
            this.imgList16.Images.SetKeyName(22, "pushpin");
            this.imgList16.Images.SetKeyName(23, "undo");
            this.imgList16.Images.SetKeyName(24, "redo");
            this.imgList16.Images.SetKeyName(25, "home");
            this.imgList16.Images.SetKeyName(26, "navback");
            this.imgList16.Images.SetKeyName(27, "navforward");
            this.imgList16.Images.SetKeyName(28, "question");
            this.imgList16.Images.SetKeyName(29, "calculator");
            this.imgList16.Images.SetKeyName(30, "warning");
            this.imgList16.Images.SetKeyName(31, "attention");
            this.imgList16.Images.SetKeyName(32, "information");
            this.imgList16.Images.SetKeyName(33, "repeat");
            this.imgList16.Images.SetKeyName(34, "1to2");
            this.imgList16.Images.SetKeyName(35, "swap12");
            this.imgList16.Images.SetKeyName(36, "2to1");
            this.imgList16.Images.SetKeyName(37, "record");
            this.imgList16.Images.SetKeyName(38, "audio");
            this.imgList16.Images.SetKeyName(39, "find");
            this.imgList16.Images.SetKeyName(40, "flagred");
            this.imgList16.Images.SetKeyName(41, "3to4");
            this.imgList16.Images.SetKeyName(42, "4to3");
            this.imgList16.Images.SetKeyName(43, "swap34");
            this.imgList16.Images.SetKeyName(44, "copy2");
            this.imgList16.Images.SetKeyName(45, "screen");
            this.imgList16.Images.SetKeyName(46, "runs16");
            this.imgList16.Images.SetKeyName(47, "settings");
            this.imgList16.Images.SetKeyName(48, "led.yellow");
            this.imgList16.Images.SetKeyName(49, "windows");
            this.imgList16.Images.SetKeyName(50, "stop16");
            this.imgList16.Images.SetKeyName(51, "paste");
            this.imgList16.Images.SetKeyName(52, "insert");
            this.imgList16.Images.SetKeyName(53, "stretchvertical");
            this.imgList16.Images.SetKeyName(54, "import");
            this.imgList16.Images.SetKeyName(55, "protect");
            this.imgList16.Images.SetKeyName(56, "opensave");
            this.imgList16.Images.SetKeyName(57, "email");
            this.imgList16.Images.SetKeyName(58, "misc");
            this.imgList16.Images.SetKeyName(59, "pushpin2");
            this.imgList16.Images.SetKeyName(60, "cross");
            this.imgList16.Images.SetKeyName(61, "events");
            this.imgList16.Images.SetKeyName(62, "digital");
            this.imgList16.Images.SetKeyName(63, "addchannel");
            this.imgList16.Images.SetKeyName(64, "editinfo");
            this.imgList16.Images.SetKeyName(65, "cut");
            this.imgList16.Images.SetKeyName(66, "indent");
            this.imgList16.Images.SetKeyName(67, "outdent");
            this.imgList16.Images.SetKeyName(68, "del");
            this.imgList16.Images.SetKeyName(69, "findnext");
            this.imgList16.Images.SetKeyName(70, "alignleft");
            this.imgList16.Images.SetKeyName(71, "alignright");
            this.imgList16.Images.SetKeyName(72, "openproject");
            this.imgList16.Images.SetKeyName(73, "saveproject");
            this.imgList16.Images.SetKeyName(74, "stepinto");
            this.imgList16.Images.SetKeyName(75, "stepover");
            this.imgList16.Images.SetKeyName(76, "pause");
            this.imgList16.Images.SetKeyName(77, "edit");
            this.imgList16.Images.SetKeyName(78, "collapsed");
            this.imgList16.Images.SetKeyName(79, "expanded");
            this.imgList16.Images.SetKeyName(80, "addbus");
            this.imgList16.Images.SetKeyName(81, "addsignal");
            this.imgList16.Images.SetKeyName(82, "wf16");
            this.imgList16.Images.SetKeyName(83, "digx");
            this.imgList16.Images.SetKeyName(84, "dig0");
            this.imgList16.Images.SetKeyName(85, "dig1");
            this.imgList16.Images.SetKeyName(86, "digfall");
            this.imgList16.Images.SetKeyName(87, "digrise");
            this.imgList16.Images.SetKeyName(88, "digany");
            this.imgList16.Images.SetKeyName(89, "color");
            this.imgList16.Images.SetKeyName(90, "checkbox");
            this.imgList16.Images.SetKeyName(91, "addint");
            this.imgList16.Images.SetKeyName(92, "checked");
            this.imgList16.Images.SetKeyName(93, "unchecked");
            this.imgList16.Images.SetKeyName(94, "fft");
            this.imgList16.Images.SetKeyName(95, "histogram");
            this.imgList16.Images.SetKeyName(96, "xy");
            this.imgList16.Images.SetKeyName(97, "persistence");
            this.imgList16.Images.SetKeyName(98, "data");
            this.imgList16.Images.SetKeyName(99, "measure");
            this.imgList16.Images.SetKeyName(100, "menudropdown");
            this.imgList16.Images.SetKeyName(101, "digm");
            this.imgList16.Images.SetKeyName(102, "aup");
            this.imgList16.Images.SetKeyName(103, "adown");
            this.imgList16.Images.SetKeyName(104, "peakleft");
            this.imgList16.Images.SetKeyName(105, "peakright");
            this.imgList16.Images.SetKeyName(106, "peakdown");
            this.imgList16.Images.SetKeyName(107, "peakmax");
            this.imgList16.Images.SetKeyName(108, "peakmin");
            this.imgList16.Images.SetKeyName(109, "peakup");
            this.imgList16.Images.SetKeyName(110, "intermediate");
            this.imgList16.Images.SetKeyName(111, "semgreen");
            this.imgList16.Images.SetKeyName(112, "semnop");
            this.imgList16.Images.SetKeyName(113, "semred");
            this.imgList16.Images.SetKeyName(114, "semyellow");
            // 
            // imgList256
            // 
            this.imgList256.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imgList256.ImageSize = new System.Drawing.Size(256, 256);
            this.imgList256.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // imgList24
            // 
            this.imgList24.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgList24.ImageStream")));
            this.imgList24.TransparentColor = System.Drawing.Color.Transparent;
            this.imgList24.Images.SetKeyName(0, "power.on");
            this.imgList24.Images.SetKeyName(1, "power.off");
            this.imgList24.Images.SetKeyName(2, "run24");
            this.imgList24.Images.SetKeyName(3, "single24");
            this.imgList24.Images.SetKeyName(4, "stop24");
            // 
            // imgInst
            // 
            this.imgInst.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgInst.ImageStream")));
            this.imgInst.TransparentColor = System.Drawing.Color.Transparent;
            this.imgInst.Images.SetKeyName(0, "inst.awg.png");
            this.imgInst.Images.SetKeyName(1, "inst.dsg.png");
            this.imgInst.Images.SetKeyName(2, "inst.lana.png");
            this.imgInst.Images.SetKeyName(3, "inst.osc.png");
            this.imgInst.Images.SetKeyName(4, "inst.pwr.png");
            this.imgInst.Images.SetKeyName(5, "inst.sio.png");
            // 
            // imgList2412
            // 
            this.imgList2412.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgList2412.ImageStream")));
            this.imgList2412.TransparentColor = System.Drawing.Color.Transparent;
            this.imgList2412.Images.SetKeyName(0, "fuse");
            // 
            // pnlAdi
            // 
            this.pnlAdi.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pnlAdi.BackgroundImage")));
            this.pnlAdi.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.pnlAdi.Location = new System.Drawing.Point(54, 44);
            this.pnlAdi.Name = "pnlAdi";
            this.pnlAdi.Size = new System.Drawing.Size(340, 140);
            this.pnlAdi.TabIndex = 0;
            // 
            // imgList8
            // 
            this.imgList8.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgList8.ImageStream")));
            this.imgList8.TransparentColor = System.Drawing.Color.Transparent;
            this.imgList8.Images.SetKeyName(0, "dropdown");
            // 
            // pnlTI
            // 
            this.pnlTI.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pnlTI.BackgroundImage")));
            this.pnlTI.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.pnlTI.Location = new System.Drawing.Point(54, 190);
            this.pnlTI.Name = "pnlTI";
            this.pnlTI.Size = new System.Drawing.Size(600, 250);
            this.pnlTI.TabIndex = 1;
            // 
            // pnlNI
            // 
            this.pnlNI.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pnlNI.BackgroundImage")));
            this.pnlNI.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.pnlNI.Location = new System.Drawing.Point(409, 44);
            this.pnlNI.Name = "pnlNI";
            this.pnlNI.Size = new System.Drawing.Size(340, 140);
            this.pnlNI.TabIndex = 1;
            // 
            // UCImgList
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.Controls.Add(this.pnlNI);
            this.Controls.Add(this.pnlTI);
            this.Controls.Add(this.pnlAdi);
            this.DoubleBuffered = true;
            this.Name = "UCImgList";
            this.Size = new System.Drawing.Size(763, 510);
            this.ResumeLayout(false);

        }

        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool bDisposing) { 
            if(bDisposing) { 
                try { 
                    if(components != null) components.Dispose(); 
                } finally { 
                    base.Dispose(true);
                } 
            } else 
                base.Dispose(false);
        }
    }
}
