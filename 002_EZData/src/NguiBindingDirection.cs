/*
 * Chooses which way a binding copies values: both ways, model to view only, or view to model only.
 */
using UnityEngine;

public enum NguiBindingDirection
{
	TwoWay,
	ModelToViewOnly,
	ViewToModelOnly,
}
