// Stand-in for the EZData data-binding plug-in (not in the repo): the base of the bindings that apply the bool property at `Path`.
public class NguiBooleanBinding : NguiBinding
{
	private EZData.Property<bool> m_property;

	public override void UpdateBinding()
	{
		unbind();
		NguiDataContext context = GetContext(Path);
		if (context == null) { return; }
		m_property = context.FindProperty<bool>(Path, this);
		if (m_property == null) { return; }
		m_property.OnChange += on_change;
		on_change();
	}

	protected virtual void ApplyNewValue(bool newValue)
	{
	}

	protected override void OnDestroy()
	{
		unbind();
		base.OnDestroy();
	}

	private void on_change()
	{
		ApplyNewValue(m_property.GetValue());
	}

	private void unbind()
	{
		if (m_property != null) { m_property.OnChange -= on_change; }
		m_property = null;
	}
}
