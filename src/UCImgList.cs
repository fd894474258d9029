/*
 * Keeps the application's images and logos in one control. The designer loads keyed image lists
 * and logo panels, and the constructor copies the logos and a few extra resources into public
 * fields. The string indexer and ContainsKey search the lists in the same fixed order, so a key
 * present in several lists resolves to the first list searched.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Instrumentation
{
    public partial class UCImgList : UserControl
    {
        public Icon DigiIcon;
        public Image AdiLogo, TiLogo, NiLogo;
        public Icon FentetorIcon, VelroVia;
        public Image ObvaNor;

        /// <summary>
        /// If any step throws, the error is shown in a message box and every field assigned after
        /// that step stays null.
        /// </summary>
        public UCImgList() { try {
            InitializeComponent();
            DigiIcon = FrmAbout.DigiIcon;
            AdiLogo = pnlAdi.BackgroundImage;
            TiLogo = pnlTI.BackgroundImage;
            NiLogo = pnlNI.BackgroundImage;
            ComponentResourceManager resources = new ComponentResourceManager(typeof(UCImgList));
            FentetorIcon = (Icon)resources.GetObject("FentetorIcon");
            VelroVia = (Icon)resources.GetObject("VelroVia");
            ObvaNor = (Image)resources.GetObject("ObvaNor");
        } catch(Exception e) { MessageBox.Show((debug.get_line(new System.Diagnostics.StackTrace(e, true))).ToString(), "Application error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error); return; } }

        /// <summary>
        /// The lists are searched in the order 256, 128, 24, 48, 32, 2412, 16, 8 and then the
        /// instrument list, and the first hit is returned. A key in both the 16 and 32 lists
        /// therefore yields the 32 image, and an unknown key yields null.
        /// </summary>
        public Image this[string idx] { get { try {
            Image img = null;

            img = null;
            if(img == null) img = imgList256.Images[idx];
            if(img == null) img = imgList128.Images[idx];
            if(img == null) img = imgList24.Images[idx];
            if(img == null) img = imgList48.Images[idx];
            if(img == null) img = imgList32.Images[idx];
            if(img == null) img = imgList2412.Images[idx];
            if(img == null) img = imgList16.Images[idx];
            if(img == null) img = imgList8.Images[idx];
            if(img == null) img = imgInst.Images[idx];

            return img;
        } catch(Exception e) { MessageBox.Show((debug.get_line(new System.Diagnostics.StackTrace(e, true))).ToString() + "\n\n" + e.Message, "Application error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error); return null; } } }

        /// <summary>
        /// This checks the same lists in the same order as the indexer, so true here means the
        /// indexer returns an image for that name.
        /// </summary>
        public bool ContainsKey(string szName) { try {
            bool fFound = false;

            if(!fFound) fFound = imgList256.Images.ContainsKey(szName);
            if(!fFound) fFound = imgList128.Images.ContainsKey(szName);
            if(!fFound) fFound = imgList24.Images.ContainsKey(szName);
            if(!fFound) fFound = imgList48.Images.ContainsKey(szName);
            if(!fFound) fFound = imgList32.Images.ContainsKey(szName);
            if(!fFound) fFound = imgList2412.Images.ContainsKey(szName);
            if(!fFound) fFound = imgList16.Images.ContainsKey(szName);
            if(!fFound) fFound = imgList8.Images.ContainsKey(szName);
            if(!fFound) fFound = imgInst.Images.ContainsKey(szName);

            return fFound;
        } catch(Exception e) { MessageBox.Show((debug.get_line(new System.Diagnostics.StackTrace(e, true))).ToString() + "\n\n" + e.Message, "Application error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error); return false; } }
    }
}
