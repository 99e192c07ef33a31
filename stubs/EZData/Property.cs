// Stand-in for the EZData data-binding plug-in (not in the repo): a value that raises OnChange when it changes.
using System;
using System.Collections.Generic;

namespace EZData
{
	public abstract class Property
	{
		public event NotifyPropertyChanged OnChange;

		public abstract Type ValueType { get; }

		// Untyped access for the bindings that read and write any property type.
		public abstract object GetValueObject();
		public abstract void SetValueObject(object value);

		protected void RaiseOnChange()
		{
			if (OnChange != null) { OnChange(); }
		}
	}

	public class Property<T> : Property
	{
		private T m_value;

		public Property()
		{
		}

		public Property(T value)
		{
			m_value = value;
		}

		public override Type ValueType { get { return typeof(T); } }

		public T GetValue()
		{
			return m_value;
		}

		public void SetValue(T value)
		{
			if (EqualityComparer<T>.Default.Equals(m_value, value)) { return; }
			m_value = value;
			RaiseOnChange();
		}

		public override object GetValueObject()
		{
			return m_value;
		}

		public override void SetValueObject(object value)
		{
			SetValue((T)value);
		}
	}
}
