// Stand-in for the EZData data-binding plug-in (not in the repo): keeps a numeric view value and the number property at `Path` in step.
using System;

// The model's changes reach the view through OnChange; the view is polled every frame and its changes are written to
// the model. No caller sets the plug-in's bounds, so model and view share the range [0, 1].
public class NguiPollingCustomBoundsNumericBinding : NguiBinding
{
	private EZData.Property m_property;
	private double m_last_view_value;

	public override void UpdateBinding()
	{
		unbind();
		NguiDataContext context = GetContext(Path);
		if (context == null) { return; }
		m_property = context.FindProperty(Path, this);
		if (m_property == null || !is_number(m_property.ValueType)) { m_property = null; return; }
		m_property.OnChange += apply_model;
		apply_model();
	}

	protected virtual double GetValue()
	{
		return 0;
	}

	protected virtual void SetValue(double val)
	{
	}

	protected virtual void Update()
	{
		if (m_property == null) { return; }
		double view = GetValue();
		if (view == m_last_view_value) { return; }
		m_last_view_value = view;
		write_model(view);
	}

	protected override void OnDestroy()
	{
		unbind();
		base.OnDestroy();
	}

	private void apply_model()
	{
		SetValue(Convert.ToDouble(m_property.GetValueObject()));
		m_last_view_value = GetValue();
	}

	private void write_model(double model)
	{
		Type type = m_property.ValueType;
		if (is_integer(type)) { model = Math.Round(model); }
		m_property.SetValueObject(Convert.ChangeType(model, type));
	}

	private void unbind()
	{
		if (m_property != null) { m_property.OnChange -= apply_model; }
		m_property = null;
	}

	private static bool is_integer(Type type)
	{
		return type == typeof(int) || type == typeof(long) || type == typeof(short) || type == typeof(byte);
	}

	private static bool is_number(Type type)
	{
		return is_integer(type) || type == typeof(float) || type == typeof(double);
	}
}
