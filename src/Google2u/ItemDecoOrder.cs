using System.Collections.Generic;
using UnityEngine;

namespace Google2u
{
	/// <summary>
	/// One row of the deco order table: the deco's sorting order as an offset from its cheeze's.
	/// </summary>
	public class ItemDecoOrderRow
	{
		public int _DecoOrder;

		public ItemDecoOrderRow(int decoOrder)
		{
			_DecoOrder = decoOrder;
		}
	}

	/// <summary>
	/// Deco order table: each cheeze's own deco ("chz_NNN_deco_001") and the shared decos
	/// "deco_002".."deco_004".
	/// </summary>
	public sealed class ItemDecoOrder
	{
		static readonly ItemDecoOrder instance = new ItemDecoOrder();
		public static ItemDecoOrder Instance { get { return instance; } }

		readonly Dictionary<string, ItemDecoOrderRow> rows = new Dictionary<string, ItemDecoOrderRow>
		{
			{ "deco_002", new ItemDecoOrderRow(1) },
			{ "deco_003", new ItemDecoOrderRow(1) },
			{ "deco_004", new ItemDecoOrderRow(1) },
		};

		ItemDecoOrder()
		{
			for (int i = 1; i <= Const.Chz_Count; i++)
				rows.Add(string.Format("chz_{0:D3}_deco_001", i), new ItemDecoOrderRow(1));
		}

		/// <summary>
		/// The row for the key, or null (with an error logged) for an unknown key.
		/// </summary>
		public ItemDecoOrderRow GetRow(string rowId)
		{
			ItemDecoOrderRow row;
			if (rows.TryGetValue(rowId, out row))
				return row;
			Debug.LogError("ItemDecoOrder: no row " + rowId);
			return null;
		}
	}
}
