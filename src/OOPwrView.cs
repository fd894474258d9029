/*
 * Groups power channels for one plot, stored in a BindingList, and ties them to an acquisition
 * object. Init subscribes to the acquisition's EventAcq and EventConfig. For non-main views it
 * also creates an archive-time setting seeded from the acquisition. The AutoScale property pushes
 * its value into every channel and raises EventChannels so listeners can redraw.
 */
using System;
using System.ComponentModel;

namespace Instrumentation
{
    public partial class OOPwrView : IDisposable
    {
        public event SimpleEvent EventChannels;
        protected void raise_EventChannels()
        {
            var value_ = EventChannels;
            if (value_ == null) return;
            value_();
        }

        public OOLogic Run;
        public string Name;

        public OOValue ArchiveTime;

        bool iAutoScale = false;

        public OOPwrView(OOPwrAcq pAcq, string Name, Boolean fMain)
        {
            Init(pAcq, Name, fMain);
        }
        public OOPwrView(OOPwrAcq pAcq, string Name)
        {
            Init(pAcq, Name, false);
        }

        private void Init(OOPwrAcq pAcq, string Name, Boolean fMain)
        {
            this.pAcq = pAcq;
            this.Name = Name;

            Run = new OOLogic("pwr.plot.run", true);

            // Only non-main views get their own ArchiveTime; for the main view it stays null.
            if(!fMain)
            { 
                ArchiveTime = new OOValue(TValueStyle.Full, "s");
                // Limited to 10-3600 seconds and starts from the acquisition's current archive
                // time.
                ArchiveTime.MinMax(10, 3600, 10);
                ArchiveTime.Value = 60;
                ArchiveTime.Value = pAcq.ArchiveTime;
                ArchiveTime.Event += new SimpleEvent(OnEventTime);
            } 

            pEventAcq = new SimpleEvent(OnEventAcq);
            pAcq.EventAcq += pEventAcq;

            // Configuration changes and archive-time edits share the OnEventTime handler.
            pEventConfig = new SimpleEvent(OnEventTime);
            pAcq.EventConfig += pEventConfig;

            rgChannel = new System.ComponentModel.BindingList<OOPwrChannel>();
        }

        public void DoEventChannels()
        {
            raise_EventChannels();
        }

        private void OnEventAcq()
        {
        }
 
        public void Add(int idxChannel, int idxNode)
        {
            // The -1 indexes and null units mean a single-node channel with no second operand.
            Add(idxChannel, idxNode, -1, -1, -1, null);
        }

        public void Remove(int i)
        {
            Remove(this[i]);
        }

        public Boolean AutoScale
        {
            get { return iAutoScale; }
            set
            {
                iAutoScale = value;
                // The new value is copied to every channel before EventChannels fires, so
                // listeners see consistent settings.
                for (int i = 0; i < Count; i++) this[i].AutoScale = value;
                raise_EventChannels();
            }
        }
        private OOPwrAcq pAcq;
        private SimpleEvent pEventAcq;
        private BindingList<OOPwrChannel> rgChannel;
        private SimpleEvent pEventConfig;

        protected virtual void Dispose(Boolean fDisposing)
        {
            if (fDisposing)
            {
                DisposeManaged();
            }
        }

        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }
    }
}
