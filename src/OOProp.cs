/*
 * Wraps one stored value as a PropertyDescriptor named szName, so a property grid can show and
 * edit it; reads and writes ignore the component argument and use the obj field.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;

namespace Instrumentation
{
    public class OOProp : PropertyDescriptor
    {
        public Object obj;
        public String szName;

        public OOProp(string szName, Object obj) : base(szName, null)
        {
            this.szName = szName;
            this.obj = obj;
        }

        public override Type ComponentType
        {
			get
			{
				// Returns this descriptor's own type, not the type of any component.
				Type componentType = GetType();
				return componentType;
			}
        }

        public override bool IsReadOnly
        {
            get
			{
				bool readOnly = false;
				return readOnly;
			}
        }

        public override Type PropertyType
        {
			get
			{
				// Taken from the stored value at run time, so a null obj throws here.
				Type propertyType = obj.GetType();
				return propertyType;
			}
        }

        public override object GetEditor(Type editorBaseType)
        {
			object editor = base.GetEditor(editorBaseType);
            return editor;
        }

        public override object GetValue(Object o)
        {
			// The component argument o is ignored.
			object value = obj;
			return value;
        }

        public override void SetValue(Object o, Object value)
        {
            // Replacing obj also changes what PropertyType reports next.
            obj = value;
        }

        public override void ResetValue(Object o)
        {
        }

        public override bool CanResetValue(Object o)
        {
			bool canReset = false;
            return canReset;
        }

        public override bool ShouldSerializeValue(Object o)
        {
			bool shouldSerialize = false;
            return shouldSerialize;
        }
    }
}
