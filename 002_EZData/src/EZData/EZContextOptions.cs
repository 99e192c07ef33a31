using System;

using UnityEngine;

namespace EZData
{
	/// <summary>
	/// Delegate defining a selection changed notifier handler.
	/// </summary>
	public delegate void SelectionChangeDelegate();
	/// <summary>
	/// Delegate defining a property changed notifier handler.
	/// </summary>
	public delegate void NotifyPropertyChanged();
	/// <summary>
	/// Delegate defining a variable context change handler.
	/// </summary>
	public delegate void VariableContextChangeDelegate();

	/// <summary>
	/// A parameterless handler invoked when a bound command fires.
	/// </summary>
	public delegate void Command();
}
