/*
 * Computes the game's scaling numbers on request: basket cost and output, area opening cost,
 * output, level-up cost and stack delay, and adventure enemy health. Each growth curve is a Unit
 * built with Unit.Pow, so growth per level or stage is a repeated multiplication of a fixed rate.
 * One lazily created instance holds a single struct of each kind and overwrites it on every call.
 * Because those structs are value types, each caller receives its own copy of the result. Area
 * values come from a table of per-area base numbers chosen by the area index, combined with
 * formulas shared by every area.
 */
using UnityEngine;

public class Data {
	
	/// <summary>
	/// Created on the first read of Instance and then kept and reused for every later call.
	/// </summary>
	private static Data _instance;
	
	/// <summary>
	/// Scratch structs reused by every Get call; each call overwrites the fields it sets before
	/// returning a copy.
	/// </summary>
	private BasketData _basketData;
	private AreaData _areaData;
	private AdventureEnemyData _advEnemyData;
	
	public static Data Instance
	{
		get{
			if(_instance == null)
			{
				_instance = new Data();
			}
			return _instance;
		}
	}
	
	private Data()
	{
		_basketData = new BasketData();
		_areaData = new AreaData();
		_advEnemyData = new AdventureEnemyData();
	}
	
	/// <summary>
	/// Returns a copy of the shared basket struct, filled in for the given level.
	/// </summary>
	public BasketData GetBasketData(int _level)
	{
		// Cost grows 15% and output 14% per level: level 1 gives 50 × 1.15 = 57.5 cost and 10 ×
		// 1.14^0 = 10 output. Unit.Pow multiplies once per step, so a count of 0 or below returns
		// one.
		_basketData.Cost = Unit.Pow(1.15, _level) * 50;
		_basketData.Product = Unit.Pow(1.14, _level - 1) * 10;
        // Every full hundred levels multiplies output by a further 1.5. The division is already
        // integer, so level 250 gives 1.5^2 = 2.25 times the base curve.
        if (_level >= 100)
        {
            // Mathf.Pow works in float, and its result is widened to double when multiplied into
            // the Unit.
            _basketData.Product *= Mathf.Pow(1.5f, Mathf.FloorToInt(_level / 100));
        }

		return _basketData;
	}
	
	/// <summary>
	/// Each case only picks the area's opening cost and starting output; the formulas inside every
	/// case are the same for all indexes 0 to 38. An index outside that range matches no case, so
	/// those four fields keep the values from the previous call, while stack delay and the
	/// hundred-level bonus are still applied.
	/// </summary>
	public AreaData GetAreaData(Area _area, int _level)
	{
		switch(_area.areaIndex)
		{
		// Area 0 at level 1 gives output 10 × 1.14^0 = 10 and level-up cost 100 × (1 + 1 × 0.01) ×
		// 1.15 = 116.15.
		case 0:
			_areaData.OpenCost = Unit.Parse(100);
			_areaData.StartProduct = Unit.Parse(10);
			_areaData.Product = Unit.Pow(1.14, _level - 1) * _areaData.StartProduct;

			// The level-up multiplier adds 1% per area index on top of the opening cost. Area 0
			// pays 1.01 times and area 38 pays 1.39 times its opening cost, before the 1.15^level
			// growth.
			_areaData.LvUpCost = _areaData.OpenCost * ((_area.areaIndex + 1) * 0.01 + 1) * Unit.Pow(1.15, _level);
			break;
		case 1:
			_areaData.OpenCost = Unit.Parse(822);
			_areaData.StartProduct = Unit.Parse(79);
			// Output for any area follows the same 14% per level curve scaled by that area's
			// starting output, so area 1 at level 2 gives 79 × 1.14 = 90.06.
			_areaData.Product = Unit.Pow(1.14, _level - 1) * _areaData.StartProduct;
			
			_areaData.LvUpCost = _areaData.OpenCost * ((_area.areaIndex + 1) * 0.01 + 1) * Unit.Pow(1.15, _level);
			break;
		case 2:
			_areaData.OpenCost = Unit.Parse(13700);
			_areaData.StartProduct = Unit.Parse(1290);
			_areaData.Product = Unit.Pow(1.14, _level - 1) * _areaData.StartProduct;
			
			_areaData.LvUpCost = _areaData.OpenCost * ((_area.areaIndex + 1) * 0.01 + 1) * Unit.Pow(1.15, _level);
			break;
		case 3:
			_areaData.OpenCost = Unit.Parse(464000);
			_areaData.StartProduct = Unit.Parse(42700);
			_areaData.Product = Unit.Pow(1.14, _level - 1) * _areaData.StartProduct;
			
			_areaData.LvUpCost = _areaData.OpenCost * ((_area.areaIndex + 1) * 0.01 + 1) * Unit.Pow(1.15, _level);
			break;
		case 4:
			_areaData.OpenCost = Unit.Parse(31800000);
			_areaData.StartProduct = Unit.Parse(2860000);
			_areaData.Product = Unit.Pow(1.14, _level - 1) * _areaData.StartProduct;
			
			_areaData.LvUpCost = _areaData.OpenCost * ((_area.areaIndex + 1) * 0.01 + 1) * Unit.Pow(1.15, _level);
			break;
		case 5:
			_areaData.OpenCost = Unit.Parse(4430000000);
			_areaData.StartProduct = Unit.Parse(551000000);
			_areaData.Product = Unit.Pow(1.14, _level - 1) * _areaData.StartProduct;
			
			_areaData.LvUpCost = _areaData.OpenCost * ((_area.areaIndex + 1) * 0.01 + 1) * Unit.Pow(1.15, _level);
			break;
		case 6:
			// Unit.Parse normalizes each large literal into a mantissa below 1000 with a thousands
			// exponent, so 1250000000000 becomes 1.25 at exponent 4.
			_areaData.OpenCost = Unit.Parse(1250000000000.0);
			_areaData.StartProduct = Unit.Parse(152000000000.0);
			_areaData.Product = Unit.Pow(1.14, _level - 1) * _areaData.StartProduct;
			
			_areaData.LvUpCost = _areaData.OpenCost * ((_area.areaIndex + 1) * 0.01 + 1) * Unit.Pow(1.15, _level);
			break;
		case 7:
			_areaData.OpenCost = Unit.Parse(714000000000000.0);
			_areaData.StartProduct = Unit.Parse(84900000000000.0);
			_areaData.Product = Unit.Pow(1.14, _level - 1) * _areaData.StartProduct;
			
			_areaData.LvUpCost = _areaData.OpenCost * ((_area.areaIndex + 1) * 0.01 + 1) * Unit.Pow(1.15, _level);
			break;
		case 8:
			// The base values from here on are written in scientific notation; 1.17E+18 becomes
			// 1.17 at exponent 6 after Unit.Parse.
			_areaData.OpenCost = Unit.Parse(1.17E+18);
			_areaData.StartProduct = Unit.Parse(1.36E+17);
			_areaData.Product = Unit.Pow(1.14, _level - 1) * _areaData.StartProduct;
			
			_areaData.LvUpCost = _areaData.OpenCost * ((_area.areaIndex + 1) * 0.01 + 1) * Unit.Pow(1.15, _level);
			break;
		case 9:
			_areaData.OpenCost = Unit.Parse(2.76E+21);
			_areaData.StartProduct = Unit.Parse(3.12E+20);
			_areaData.Product = Unit.Pow(1.14, _level - 1) * _areaData.StartProduct;
			
			_areaData.LvUpCost = _areaData.OpenCost * ((_area.areaIndex + 1) * 0.01 + 1) * Unit.Pow(1.15, _level);
			break;
		case 10:
			_areaData.OpenCost = Unit.Parse(1.32E+25);
			_areaData.StartProduct = Unit.Parse(1.45E+24);
			_areaData.Product = Unit.Pow(1.14, _level - 1) * _areaData.StartProduct;
			
			_areaData.LvUpCost = _areaData.OpenCost * ((_area.areaIndex + 1) * 0.01 + 1) * Unit.Pow(1.15, _level);
			break;
		case 11:
			_areaData.OpenCost = Unit.Parse(1.8E+29);
			_areaData.StartProduct = Unit.Parse(1.93E+28);
			_areaData.Product = Unit.Pow(1.14, _level - 1) * _areaData.StartProduct;
			
			_areaData.LvUpCost = _areaData.OpenCost * ((_area.areaIndex + 1) * 0.01 + 1) * Unit.Pow(1.15, _level);
			break;
		case 12:
			_areaData.OpenCost = Unit.Parse(3.53E+33);
			_areaData.StartProduct = Unit.Parse(3.70E+32);
			_areaData.Product = Unit.Pow(1.14, _level - 1) * _areaData.StartProduct;
			
			_areaData.LvUpCost = _areaData.OpenCost * ((_area.areaIndex + 1) * 0.01 + 1) * Unit.Pow(1.15, _level);
			break;
		case 13:
			_areaData.OpenCost = Unit.Parse(1.41E+38);
			_areaData.StartProduct = Unit.Parse(1.43E+37);
			_areaData.Product = Unit.Pow(1.14, _level - 1) * _areaData.StartProduct;
			
			_areaData.LvUpCost = _areaData.OpenCost * ((_area.areaIndex + 1) * 0.01 + 1) * Unit.Pow(1.15, _level);
			break;
		case 14:
			_areaData.OpenCost = Unit.Parse(1.6E+43);
			_areaData.StartProduct = Unit.Parse(1.59E+42);
			_areaData.Product = Unit.Pow(1.14, _level - 1) * _areaData.StartProduct;
			
			_areaData.LvUpCost = _areaData.OpenCost * ((_area.areaIndex + 1) * 0.01 + 1) * Unit.Pow(1.15, _level);
			break;
		case 15:
			_areaData.OpenCost = Unit.Parse(2.62E+48);
			_areaData.StartProduct = Unit.Parse(2.52E+47);
			_areaData.Product = Unit.Pow(1.14, _level - 1) * _areaData.StartProduct;
			
			_areaData.LvUpCost = _areaData.OpenCost * ((_area.areaIndex + 1) * 0.01 + 1) * Unit.Pow(1.15, _level);
			break;
		case 16:
			_areaData.OpenCost = Unit.Parse(8.70E+53);
			_areaData.StartProduct = Unit.Parse(8.12E+52);
			_areaData.Product = Unit.Pow(1.14, _level - 1) * _areaData.StartProduct;
			
			_areaData.LvUpCost = _areaData.OpenCost * ((_area.areaIndex + 1) * 0.01 + 1) * Unit.Pow(1.15, _level);
			break;
		case 17:
			_areaData.OpenCost = Unit.Parse(8.28E+59);
			_areaData.StartProduct = Unit.Parse(7.50E+58);
			_areaData.Product = Unit.Pow(1.14, _level - 1) * _areaData.StartProduct;
			
			_areaData.LvUpCost = _areaData.OpenCost * ((_area.areaIndex + 1) * 0.01 + 1) * Unit.Pow(1.15, _level);
			break;
		case 18:
			_areaData.OpenCost = Unit.Parse(1.13E+66);
			_areaData.StartProduct = Unit.Parse(9.91E+64);
			_areaData.Product = Unit.Pow(1.14, _level - 1) * _areaData.StartProduct;
			
			_areaData.LvUpCost = _areaData.OpenCost * ((_area.areaIndex + 1) * 0.01 + 1) * Unit.Pow(1.15, _level);
			break;
		case 19:
			_areaData.OpenCost = Unit.Parse(1.56E+72);
			_areaData.StartProduct = Unit.Parse(1.33E+71);
			_areaData.Product = Unit.Pow(1.14, _level - 1) * _areaData.StartProduct;
			
			_areaData.LvUpCost = _areaData.OpenCost * ((_area.areaIndex + 1) * 0.01 + 1) * Unit.Pow(1.15, _level);
			break;
		case 20:
			_areaData.OpenCost = Unit.Parse(3.06E+78);
			_areaData.StartProduct = Unit.Parse(2.51E+77);
			_areaData.Product = Unit.Pow(1.14, _level - 1) * _areaData.StartProduct;
			
			_areaData.LvUpCost = _areaData.OpenCost * ((_area.areaIndex + 1) * 0.01 + 1) * Unit.Pow(1.15, _level);
			break;
		case 21:
			_areaData.OpenCost = Unit.Parse(4.23E+84);
			_areaData.StartProduct = Unit.Parse(3.35E+83);
			_areaData.Product = Unit.Pow(1.14, _level - 1) * _areaData.StartProduct;
			
			_areaData.LvUpCost = _areaData.OpenCost * ((_area.areaIndex + 1) * 0.01 + 1) * Unit.Pow(1.15, _level);
			break;
		case 22:
			_areaData.OpenCost = Unit.Parse(5.86E+90);
			_areaData.StartProduct = Unit.Parse(4.47E+89);
			_areaData.Product = Unit.Pow(1.14, _level - 1) * _areaData.StartProduct;
			
			_areaData.LvUpCost = _areaData.OpenCost * ((_area.areaIndex + 1) * 0.01 + 1) * Unit.Pow(1.15, _level);
			break;
		case 23:
			_areaData.OpenCost = Unit.Parse(1.15E+97);
			_areaData.StartProduct = Unit.Parse(8.43E+95);
			_areaData.Product = Unit.Pow(1.14, _level - 1) * _areaData.StartProduct;
			
			_areaData.LvUpCost = _areaData.OpenCost * ((_area.areaIndex + 1) * 0.01 + 1) * Unit.Pow(1.15, _level);
			break;
		case 24:
			_areaData.OpenCost = Unit.Parse(1.59E+103);
			_areaData.StartProduct = Unit.Parse(1.12E+102);
			_areaData.Product = Unit.Pow(1.14, _level - 1) * _areaData.StartProduct;
			
			_areaData.LvUpCost = _areaData.OpenCost * ((_area.areaIndex + 1) * 0.01 + 1) * Unit.Pow(1.15, _level);
			break;
		case 25:
			_areaData.OpenCost = Unit.Parse(2.19E+109);
			_areaData.StartProduct = Unit.Parse(1.49E+108);
			_areaData.Product = Unit.Pow(1.14, _level - 1) * _areaData.StartProduct;
			
			_areaData.LvUpCost = _areaData.OpenCost * ((_area.areaIndex + 1) * 0.01 + 1) * Unit.Pow(1.15, _level);
			break;
		case 26:
			_areaData.OpenCost = Unit.Parse(4.29E+115);
			_areaData.StartProduct = Unit.Parse(2.79E+114);
			_areaData.Product = Unit.Pow(1.14, _level - 1) * _areaData.StartProduct;
			
			_areaData.LvUpCost = _areaData.OpenCost * ((_area.areaIndex + 1) * 0.01 + 1) * Unit.Pow(1.15, _level);
			break;
		case 27:
			_areaData.OpenCost = Unit.Parse(5.94E+121);
			_areaData.StartProduct = Unit.Parse(3.70E+120);
			_areaData.Product = Unit.Pow(1.14, _level - 1) * _areaData.StartProduct;
			
			_areaData.LvUpCost = _areaData.OpenCost * ((_area.areaIndex + 1) * 0.01 + 1) * Unit.Pow(1.15, _level);
			break;
		case 28:
			_areaData.OpenCost = Unit.Parse(8.22E+127);
			_areaData.StartProduct = Unit.Parse(4.88E+126);
			_areaData.Product = Unit.Pow(1.14, _level - 1) * _areaData.StartProduct;
			
			_areaData.LvUpCost = _areaData.OpenCost * ((_area.areaIndex + 1) * 0.01 + 1) * Unit.Pow(1.15, _level);
			break;
		case 29:
			_areaData.OpenCost = Unit.Parse(1.61E+134);
			_areaData.StartProduct = Unit.Parse(9.10E+132);
			_areaData.Product = Unit.Pow(1.14, _level - 1) * _areaData.StartProduct;
			
			_areaData.LvUpCost = _areaData.OpenCost * ((_area.areaIndex + 1) * 0.01 + 1) * Unit.Pow(1.15, _level);
			break;
		case 30:
			_areaData.OpenCost = Unit.Parse(2.23E+140);
			_areaData.StartProduct = Unit.Parse(1.20E+139);
			_areaData.Product = Unit.Pow(1.14, _level - 1) * _areaData.StartProduct;
			
			_areaData.LvUpCost = _areaData.OpenCost * ((_area.areaIndex + 1) * 0.01 + 1) * Unit.Pow(1.15, _level);
			break;
		case 31:
			_areaData.OpenCost = Unit.Parse(3.08E+146);
			_areaData.StartProduct = Unit.Parse(1.57E+145);
			_areaData.Product = Unit.Pow(1.14, _level - 1) * _areaData.StartProduct;
			
			_areaData.LvUpCost = _areaData.OpenCost * ((_area.areaIndex + 1) * 0.01 + 1) * Unit.Pow(1.15, _level);
			break;
		case 32:
			_areaData.OpenCost = Unit.Parse(6.02E+152);
			_areaData.StartProduct = Unit.Parse(2.90E+151);
			_areaData.Product = Unit.Pow(1.14, _level - 1) * _areaData.StartProduct;
			
			_areaData.LvUpCost = _areaData.OpenCost * ((_area.areaIndex + 1) * 0.01 + 1) * Unit.Pow(1.15, _level);
			break;
		case 33:
			_areaData.OpenCost = Unit.Parse(8.34E+158);
			_areaData.StartProduct = Unit.Parse(3.77E+157);
			_areaData.Product = Unit.Pow(1.14, _level - 1) * _areaData.StartProduct;
			
			_areaData.LvUpCost = _areaData.OpenCost * ((_area.areaIndex + 1) * 0.01 + 1) * Unit.Pow(1.15, _level);
			break;
		case 34:
			_areaData.OpenCost = Unit.Parse(1.15E+165);
			_areaData.StartProduct = Unit.Parse(4.89E+163);
			_areaData.Product = Unit.Pow(1.14, _level - 1) * _areaData.StartProduct;
			
			_areaData.LvUpCost = _areaData.OpenCost * ((_area.areaIndex + 1) * 0.01 + 1) * Unit.Pow(1.15, _level);
			break;
		case 35:
			_areaData.OpenCost = Unit.Parse(2.26E+171);
			_areaData.StartProduct = Unit.Parse(8.94E+169);
			_areaData.Product = Unit.Pow(1.14, _level - 1) * _areaData.StartProduct;
			
			_areaData.LvUpCost = _areaData.OpenCost * ((_area.areaIndex + 1) * 0.01 + 1) * Unit.Pow(1.15, _level);
			break;
		case 36:
			_areaData.OpenCost = Unit.Parse(3.12E+177);
			_areaData.StartProduct = Unit.Parse(1.15E+176);
			_areaData.Product = Unit.Pow(1.14, _level - 1) * _areaData.StartProduct;
			
			_areaData.LvUpCost = _areaData.OpenCost * ((_area.areaIndex + 1) * 0.01 + 1) * Unit.Pow(1.15, _level);
			break;
		case 37:
			_areaData.OpenCost = Unit.Parse(4.32E+183);
			_areaData.StartProduct = Unit.Parse(1.47E+182);
			_areaData.Product = Unit.Pow(1.14, _level - 1) * _areaData.StartProduct;
			
			_areaData.LvUpCost = _areaData.OpenCost * ((_area.areaIndex + 1) * 0.01 + 1) * Unit.Pow(1.15, _level);
			break;
		case 38:
			_areaData.OpenCost = Unit.Parse(8.45E+189);
			_areaData.StartProduct = Unit.Parse(2.63E+188);
			_areaData.Product = Unit.Pow(1.14, _level - 1) * _areaData.StartProduct;
			
			_areaData.LvUpCost = _areaData.OpenCost * ((_area.areaIndex + 1) * 0.01 + 1) * Unit.Pow(1.15, _level);
			break;
		}
        // Stack delay starts at 60 and adds 40 per level, so level 1 gives 60 and level 10 gives
        // 420.
        _areaData.StackDelay = (_level - 1) * 40f + 60f;
        // Past 36000, the delay is set to 36000 plus 20 per level beyond 901. Level 1000 gives 999
        // × 40 + 60 = 40020, which becomes 36000 + 99 × 20 = 37980.
        if (_areaData.StackDelay > 36000)
        {
            _areaData.StackDelay = 36000;
            _areaData.StackDelay += (_level - 901) * 20f;
        }

        // The same hundred-level bonus used for basket output applies to area output, but not to
        // opening cost or level-up cost.
        if (_level >= 100)
        {
			_areaData.Product *= Mathf.Pow(1.5f, Mathf.FloorToInt(_level / 100));
        }
		return _areaData;
	}

	/// <summary>
	/// Returns a copy of the shared enemy struct for the given stage.
	/// </summary>
	public AdventureEnemyData GetAdventureEnemyData(int _stage)
	{
		// Enemy health grows 14% per stage from 20, so stage 0 gives 20 and stage 1 gives 22.8.
		_advEnemyData.Hp = Unit.Pow(1.14, _stage) * 20 ;
		return _advEnemyData;
	}

	/// <summary>
	/// Returned by GetBasketData; both fields are recomputed on every call.
	/// </summary>
	public struct BasketData
	{
		public Unit Cost;
		public Unit Product;
	}
	
	/// <summary>
	/// OpenCost and StartProduct are fixed for each area index, while Product, LvUpCost and
	/// StackDelay depend on the level passed in.
	/// </summary>
	public struct AreaData
	{
		public Unit OpenCost;
		public Unit Product;
		/// <summary>
		/// A float rather than a Unit; its per-level formula is at the end of GetAreaData.
		/// </summary>
		public float StackDelay;
		public Unit LvUpCost;
		public Unit StartProduct;
	}

	public struct AdventureEnemyData
	{
		public Unit Hp;
	}
}
