/*
 * Divides by 1000 until the value is below 1000, counting the steps, and appends that step's unit:
 * "", K, M, B, T, then two letters starting at aa. For example, 1234567 with digits 1 gives 1.2M,
 * and 500 gives 500.
 */
using System;

public static class NumberUtility {

	//1000ごとの単位(Tの次はaa,ab…)
	private static readonly string[] UNITS = { "", "K", "M", "B", "T" };

	//単位付きでdigits桁の小数まで表示する
	//isDecimal:単位のない数(1000未満)も小数で出す(ブーストの倍率用)
	public static string FormatUnit(double value, int digits = 0, bool isDecimal = false){
		int n = 0;
		while (value >= 1000){
			value /= 1000;
			n++;
		}
		if (n == 0 && !isDecimal){
			return Math.Floor(value).ToString("0");
		}
		return value.ToString("F" + digits) + Unit(n);
	}

	static string Unit(int n){
		if (n < UNITS.Length){
			return UNITS[n];
		}
		n -= UNITS.Length;
		return "" + (char)('a' + n / 26) + (char)('a' + n % 26);
	}
}
