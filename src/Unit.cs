/*
 * Represents very large numbers as a mantissa times a power of 1000, so the number is value ×
 * 1000^unit. Validate keeps the mantissa's magnitude below 1000 and, for positive values with a
 * positive exponent, at least 1. Parse, Pow and every arithmetic operator end with Validate.
 * ToUnitString caches its text until the next Validate and writes the exponent as letters.
 * StringData and Parse(string) share a value$unit text form.
 */
using UnityEngine;

public struct Unit {
	public double value;
	private int unit;
	
	private bool isStringReady;
	private string unitString;
	
	public static Unit zero
	{
		get{
			Unit u = new Unit();
			u.value = 0;
			u.unit = 0;
			u.isStringReady = true;
			u.unitString = "0";
			return u;
		}
	}

	public static Unit one
	{
		get{
			Unit u = new Unit();
			u.value = 1;
			u.unit = 0;
			u.isStringReady = true;
			u.unitString = "1";
			return u;
		}
	}

	/// <summary>
	/// Multiplies n times, so an n of 0 or less returns one, and Pow(1.15, 2) gives 1.3225.
	/// </summary>
	public static Unit Pow(double arg, int n)
	{
		Unit result = Unit.one;
		Unit unit = Unit.Parse(arg);

		for(int i = 0; i < n; i++)
		{
			result = result * unit;
		}

		return result.Validate();
	}

	public static Unit Parse(double arg)
	{
		Unit unit = Unit.zero;
		unit.value = arg;
		unit.unit = 0;
		return unit.Validate();
	}
	
	/// <summary>
	/// Reads the value$unit form written by StringData, so 1.5$2 means 1.5 × 1000² = 1,500,000. A
	/// mantissa that fails to parse stays 0, and text without a $ gets exponent 0.
	/// </summary>
	public static Unit Parse(string arg)
	{
		string[] str = arg.Split('$');

		Unit result = new Unit();
        double.TryParse(str[0], out result.value);
		if(str.Length > 1)
		{
			result.unit = int.Parse(str[1]);
		}
		else
		{
			result.unit = 0;
		}

		return result.Validate();
	}

	public string StringData()
	{
		return string.Format("{0}${1}", this.value, this.unit);
	}

	public double ToRawValue()
	{
		return this.value * Mathf.Pow(1000, this.unit);
	}

	/// <summary>
	/// Exponent 1 maps to a, 26 to z and 27 to aa, so 1500 prints as 1.50a. A zero exponent prints
	/// a whole number, and a negative exponent prints the scaled value with two decimals.
	/// </summary>
	public string ToUnitString()
	{
		if(isStringReady){
			return unitString;
		}

		if(this.unit > 0)
		{
			int index = this.unit - 1;
			System.Text.StringBuilder _builder = new System.Text.StringBuilder();
			_builder.Append(this.value.ToString("n2"));
			char[] chars = new char[3];
			if(index > 676)
			{
				chars[2] = (char)('a' - 1 + index / 676);
			}
			if(index > 25)
			{
				chars[1] = (char)('a' - 1 + ((index % 676) / 26));
			}
			chars[0] = (char)('a' + index % 26);
			
			if(chars[2] >= 'a')
			{
				_builder.Append(chars[2]);
			}
			if(chars[1] >= 'a')
			{
				_builder.Append(chars[1]);
			}
			_builder.Append(chars[0]);

			this.unitString = _builder.ToString();
		}
		else if(this.unit < 0)
		{
			this.unitString = (this.value * Mathf.Pow(1000, this.unit)).ToString("n2");
		}
		else
		{
			this.unitString = this.value.ToString("n0");
		}

		isStringReady = true;
		return this.unitString;
	}
	
	/// <summary>
	/// 1500 becomes 1.5 at exponent 1, and 0.5 at exponent 1 becomes 500 at exponent 0. A zero
	/// value always resets the exponent to 0.
	/// </summary>
	public Unit Validate()
	{
		while(System.Math.Abs(this.value) >= 1000)
		{
			this.value *= 0.001;
			this.unit++;
		}
		
		while(this.value < 1 && this.value > 0 && this.unit > 0)
		{
			this.value *= 1000;
			this.unit--;
		}

		if(this.value == 0)
		{
			this.unit = 0;
		}

		isStringReady = false;
		
		return this;
	}
	
	public bool isOverZero()
	{
		return (this.value > 0);
	}
	
	public static Unit operator+(Unit a, Unit b)
	{
		if(a.value == 0)
		{
			return b;
		}
		
		if(b.value == 0)
		{
			return a;
		}
		
		// Operands whose exponents differ by 5 or more, a factor of 10^15, are not added; the
		// operand with the higher exponent is returned. Otherwise the lower one is scaled up to
		// the higher exponent first, so 2 at exponent 1 plus 500 gives 2500, which becomes 2.5 at
		// exponent 1.
		int exp = b.unit - a.unit;
		
		if(Mathf.Abs(exp) >= 5)
		{
			return exp < 0 ? a : b;
		}
		
		if(exp > 0)
		{
            a.value += b.value * Mathf.Pow(1000, exp);
			return a.Validate();
		}
		else
		{
            b.value += a.value * Mathf.Pow(1000, -exp);
			return b.Validate();
		}
	}	
	
	public static Unit operator-(Unit a, Unit b)
	{
		int exp = b.unit - a.unit;
		
		if(Mathf.Abs(exp) >= 5)
		{
			return exp < 0 ? a : b * -1;
		}
		
		if(exp > 0)
		{
            a.value = a.value - b.value * Mathf.Pow(1000, exp);
			return a.Validate();
		}
		else
		{
            b.value = a.value * Mathf.Pow(1000, -exp) - b.value;
			return b.Validate();
		}
	}	

	public static Unit operator*(Unit a, Unit b)
	{
		a.value = a.value * b.value;
		a.unit = a.unit + b.unit;
		return a.Validate();
	}

	public static Unit operator*(Unit a, double b)
	{
		a.value = a.value * b;
		return a.Validate();
	}
	
	public static Unit operator/(Unit a, Unit b)
	{
		a.value = a.value / b.value;
		a.unit = a.unit - b.unit;
		return a.Validate();
	}	
	
	public static Unit operator/(Unit a, int b)
	{
		a.value = a.value / b;
		return a.Validate();
	}
	
	/// <summary>
	/// Compares exponents first and looks at the mantissas only when the exponents match.
	/// </summary>
	public static bool operator<(Unit a, Unit b)
	{
		if(a.unit == b.unit)
		{
			return a.value < b.value;
		}
		return a.unit < b.unit;
	}	
	
	public static bool operator>(Unit a, Unit b)
	{
		if(a.unit == b.unit)
		{
			return a.value > b.value;
		}
		return a.unit > b.unit;
	}	
	
	public static bool operator<=(Unit a, Unit b)
	{
		if(a.unit == b.unit)
		{
			return a.value <= b.value;
		}
		return a.unit < b.unit;
	}	
	
	public static bool operator>=(Unit a, Unit b)
	{
		if(a.unit == b.unit)
		{
			return a.value >= b.value;
		}
		return a.unit > b.unit;
	}
}
