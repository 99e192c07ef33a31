using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace EZData
{
	/// <summary>
	/// Interface to implement for classes that serve as active data binding elements.
	/// </summary>
	public interface IBinding
	{
		/// <summary>
		/// Called when the binding context should be revalidated.
		/// </summary>
		void OnContextChange();

		/// <summary>
		/// The paths referenced by this binding.
		/// </summary>
		IList<string> ReferencedPaths { get; }
	}
}
