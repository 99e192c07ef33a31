using System;

namespace EZData
{
	/// <summary>
	/// Delegate defining a binding handler that is called whenever an item is inserted into a collection
	/// </summary>
	/// <param name="position">The index/position within the collection where the item was inserted.</param>
	/// <param name="insertedItem">The item that was inserted.</param>
	public delegate void ItemInsertDelegate(int position, Context insertedItem);
	/// <summary>
	/// Delegate defining a binding handler that is called whenever an item is removed in a collection.
	/// </summary>
	/// <param name="position">The index/position within the collection where the item was removed.</param>
	public delegate void ItemRemoveDelegate(int position);
	/// <summary>
	/// Delegate defining a binding handler that is called whenever all the items in a collection are cleared (removed).
	/// </summary>
	public delegate void ItemsClearDelegate();
	/// <summary>
	/// Delegate defining a binding handler that is called whenever items in a collection are reordered.
	/// </summary>
	/// <param name="oldPosition">The position where the item was removed.</param>
	/// <param name="newPosition">The position where the item was inserted.</param>
	public delegate void ItemsReorderDelegate(int oldPosition, int newPosition);
}
