using System.Collections.Generic;
using UnityEngine;

namespace Google2u
{
	/// <summary>
	/// One row of the item table. Premium items are paid in gems, the others in coins; a unique
	/// item is each cheeze's own (code 1 of nametag, house, floor and deco); _Bonus is the
	/// production bonus in percent that Area.GetItemBonus gives for it.
	/// </summary>
	public class ItemDataRow
	{
		public int _Price;
		public bool _IsPremium;
		public bool _IsUnique;
		public int _Bonus;

		public ItemDataRow(int price, bool isPremium, bool isUnique, int bonus)
		{
			_Price = price;
			_IsPremium = isPremium;
			_IsUnique = isUnique;
			_Bonus = bonus;
		}
	}

	/// <summary>
	/// Item table, one row a "{part}_{code:D3}" key: costume 1..5 and nametag, house, floor, deco 1..4.
	/// </summary>
	public sealed class ItemData
	{
		static readonly ItemData instance = new ItemData();
		public static ItemData Instance { get { return instance; } }

		readonly Dictionary<string, ItemDataRow> rows = new Dictionary<string, ItemDataRow>
		{
			{ "costume_001", new ItemDataRow(0, false, false, 0) },
			{ "costume_002", new ItemDataRow(300, false, false, 0) },
			{ "costume_003", new ItemDataRow(600, false, false, 0) },
			{ "costume_004", new ItemDataRow(30, true, false, 10) },
			{ "costume_005", new ItemDataRow(50, true, false, 0) },
			{ "nametag_001", new ItemDataRow(0, false, true, 0) },
			{ "nametag_002", new ItemDataRow(200, false, false, 0) },
			{ "nametag_003", new ItemDataRow(400, false, false, 0) },
			{ "nametag_004", new ItemDataRow(20, true, false, 10) },
			{ "house_001", new ItemDataRow(0, false, true, 0) },
			{ "house_002", new ItemDataRow(200, false, false, 0) },
			{ "house_003", new ItemDataRow(400, false, false, 0) },
			{ "house_004", new ItemDataRow(20, true, false, 10) },
			{ "floor_001", new ItemDataRow(0, false, true, 0) },
			{ "floor_002", new ItemDataRow(200, false, false, 0) },
			{ "floor_003", new ItemDataRow(400, false, false, 0) },
			{ "floor_004", new ItemDataRow(20, true, false, 10) },
			{ "deco_001", new ItemDataRow(0, false, true, 0) },
			{ "deco_002", new ItemDataRow(200, false, false, 0) },
			{ "deco_003", new ItemDataRow(400, false, false, 0) },
			{ "deco_004", new ItemDataRow(20, true, false, 10) },
		};

		/// <summary>
		/// The row for the key, or null (with an error logged) for an unknown key.
		/// </summary>
		public ItemDataRow GetRow(string rowId)
		{
			ItemDataRow row;
			if (rows.TryGetValue(rowId, out row))
				return row;
			Debug.LogError("ItemData: no row " + rowId);
			return null;
		}
	}
}
