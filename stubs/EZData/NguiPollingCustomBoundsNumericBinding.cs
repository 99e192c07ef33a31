// Stand-in for the EZData data-binding plug-in (not in the repo): keeps a numeric view value and the number property at `Path` in step.
using System;

// The model range [Min, Max] maps linearly onto the view's [0, 1]. The model's changes reach the view through OnChange;
// the view is polled every frame and its changes are written to the model. Direction and InitialValue are the
// project's own enums.
public class NguiPollingCustomBoundsNumericBinding : NguiBinding
{
	public NguiBindingDirection Direction = NguiBindingDirection.TwoWay;
	public NguiBindingInitialValue InitialValue = NguiBindingInitialValue.TakeFromModel;
	public double Min = 0;
	public double Max = 1;

	private EZData.Property m_property;
	private double m_last_view_value;

	public override void Awake()
	{
		base.Awake();
	}

	public override void UpdateBinding()
	{
		unbind();
		NguiDataContext context = GetContext(Path);
		if (context == null) { return; }
		m_property = context.FindProperty(Path, this);
		if (m_property == null || !is_number(m_property.ValueType)) { m_property = null; return; }
		m_property.OnChange += on_model_change;
		if (InitialValue == NguiBindingInitialValue.TakeFromView && Direction != NguiBindingDirection.ModelToViewOnly)
		{
			m_last_view_value = GetValue();
			write_model(m_last_view_value);
		}
		else
		{
			apply_model();
		}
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
		if (m_property == null || Direction == NguiBindingDirection.ModelToViewOnly) { return; }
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

	private void on_model_change()
	{
		if (Direction != NguiBindingDirection.ViewToModelOnly) { apply_model(); }
	}

	private void apply_model()
	{
		double model = Convert.ToDouble(m_property.GetValueObject());
		double range = Max - Min;
		SetValue(range == 0 ? 0 : (model - Min) / range);
		m_last_view_value = GetValue();
	}

	private void write_model(double view)
	{
		double model = Min + view * (Max - Min);
		Type type = m_property.ValueType;
		if (type == typeof(int) || type == typeof(long) || type == typeof(short) || type == typeof(byte)) { model = Math.Round(model); }
		m_property.SetValueObject(Convert.ChangeType(model, type));
	}

	private void unbind()
	{
		if (m_property != null) { m_property.OnChange -= on_model_change; }
		m_property = null;
	}

	private static bool is_number(Type type)
	{
		return type == typeof(int) || type == typeof(long) || type == typeof(short) || type == typeof(byte) || type == typeof(float) || type == typeof(double);
	}
}
