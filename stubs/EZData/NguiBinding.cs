// Stand-in for the EZData data-binding plug-in (not in the repo): the base of the bindings, which bind `Path` in their data context.
using System.Collections.Generic;
using UnityEngine;

public class NguiBinding : MonoBehaviour, EZData.IBinding
{
	public string Path = "";

	public virtual void Awake()
	{
	}

	public virtual void Start()
	{
		UpdateBinding();
	}

	// Looks `Path` up again in the data context and applies its current value.
	public virtual void UpdateBinding()
	{
	}

	public virtual void OnContextChange()
	{
		UpdateBinding();
	}

	public IList<string> ReferencedPaths { get { return new List<string> { Path }; } }

	// The nearest NguiDataContext on this object or its parents.
	public NguiDataContext GetContext(string path)
	{
		return NguiDataContext.Nearest(transform);
	}

	protected virtual void OnDestroy()
	{
	}
}
