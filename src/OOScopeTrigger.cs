/*
 * Groups the trigger's value objects under one named container and builds a one-line summary of
 * them. The fields are assigned from outside, and Init must run afterwards, because it registers
 * whatever the fields hold at that moment. Text then lists each enabled registered value in the
 * order Init added them.
 */
using System;

namespace Instrumentation
{
    public class OOScopeTrigger : OOBat
    {
        public OOScopeValueTriggerLevel Level = null;
        public OOScopeValueTriggerChannel Channel = null;
        public OOScopeValueTriggerFilter Filter = null;
        public OOScopeValueTriggerType Type = null;
        public OOScopeValueTriggerHoldOff HoldOff = null;
        public OOScopeValueTriggerCond Cond = null;
        public OOScopeValueTriggerHyst Hyst = null;
        public OOScopeValueTriggerCond2 Cond2 = null;
        public OOScopeValueTriggerLength Length = null;
        public OOScopeValueTriggerMode Mode = null;
        /// <summary>
        /// Init does not register AcqMode, so it never appears in Text.
        /// </summary>
        public OOScopeValueAcqMode AcqMode = null;

        public OOScopeTrigger()
        {
            Name = "Trigger";
            LName = Name;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    // Only the references are cleared; the value objects are not disposed here.
                    Level = null;
                    Channel = null;
                    Filter = null;
                    Type = null;
                    HoldOff = null;
                    Cond = null;
                    Hyst = null;
                    Cond2 = null;
                    Length = null;
                    Mode = null;
                    AcqMode = null;
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// This order is the order of Text, from Mode first to Length last.
        /// </summary>
        public void Init()
        {
            BAdd(Mode);
            BAdd(Type);
            BAdd(Channel);
            BAdd(Filter);
            BAdd(Level);
            BAdd(Hyst);
            BAdd(HoldOff);
            BAdd(Cond);
            BAdd(Cond2);
            BAdd(Length);
        }

        public override string Text
        {
            get
            {
                string v;
                v = "" + NiceName + ":  ";
                for (int i = 0; i < BCount; i++)
                {
                    // Disabled values are skipped, so the summary shows only settings that
                    // currently apply.
                    if (((OOValue)get_B(i)).Enabled)
                    {
                        v = v + get_B(i).LName + ": " + ((OOValue)get_B(i)).Text + ", ";
                    }

                }
                // Removes the trailing ", ", so "…Level: 0.5 V, " ends as "…Level: 0.5 V". With
                // nothing enabled, it removes the two spaces after the colon instead.
                v = v.Substring(0, v.Length - 2);
                return v;
            }
        }
    }
}
