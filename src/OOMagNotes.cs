/*
 * Provides a notes panel docked at the top of the view. Show builds the panel. The notes text
 * itself is held in the view's channel set, so it can be saved and loaded whether or not the panel
 * exists.
 */
using System.Windows.Forms;

namespace Instrumentation
{
  public class OOMagNotes : OOMag
  {
    #region Creators & Destructors

    public OOMagNotes(UCDockManager dockmanager, ToolStripMenuItem mnuWindow, OOScopeView pView, 
      ToolStripMenuItem mnu, ToolStripButton btn)
      : base(dockmanager, mnuWindow, pView, mnu, btn)
    {
      // Key segment inserted into the settings key built in SaveSettings and LoadSettings.
      szCfgMag = "notes";
      dockStyle = DockStyle.Top;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        try
        {
        }
        finally
        {
          base.Dispose(true);
        }
      }
      else
        base.Dispose(false);
    }

    #endregion

    protected override void Show()
    {
      mnuW.Text = "&Notes";
      ucDock = new OONotes(pView,mnuW);
    }

    protected override void Hide()
    {

    }

    #region Save/Load

    public override void SaveSettings(AppSettings cfg, string szKey)
    {
      base.SaveSettings(cfg, szKey);

      // Key example: szKey "cfg" with menu name "mnuA" gives "cfg.view.mnuA.notes.text".
      cfg.Set(szKey + ".view." + mnuWindow.Name + "." + szCfgMag + ".text", pView.pChannels.SzNotes);
    }

    public override void LoadSettings(AppSettings cfg, string szKey)
    {
      base.LoadSettings(cfg, szKey);

      pView.pChannels.SzNotes = cfg.Get(szKey + ".view." + mnuWindow.Name + "." + szCfgMag + ".text", "Write your notes here...");

      // The panel may not exist yet when settings load. The text is stored in the channel set
      // either way, and the text box is only updated when the panel exists.
      if(ucDock!=null)
        ((OONotes)ucDock).txt.Text = pView.pChannels.SzNotes;
    }
    #endregion


  }
}
