/*
 * Formats integer cent amounts for display, either as an en-US currency string or spelled out in
 * English words by splitting the dollar part into three-digit groups.
 */
using System;
using System.Globalization;

namespace com.telbeno.common.utils
{

	public class MoneyUtils
	{
		private static CultureInfo cultureInfo = new CultureInfo("en-US");
		public static string centsToDollarString(long centsValue)
		{
			// Pattern 2 puts the sign after the symbol: -1234 cents give "$-12.34" and 123456 give
			// "$1,234.56"; each call sets it on the shared static culture.
			cultureInfo.NumberFormat.CurrencyNegativePattern = 2;
			return string.Format(cultureInfo, "{0:C2}", centsValue / 100.0);
		}

		public static string centsToDollarWords(int centsValue)
		{
			string cents = "";
			// Division goes through a double and the current culture's ToString, and the Replace
			// turns a comma decimal separator into '.'. For example, 5 cents give "0.05", which
			// becomes "Zero Dollars and Five Cents".
			string dollars = ((centsValue / 100.0)).ToString().Replace(",", ".");

			// separate decimal part
			if (dollars.Contains("."))
			{
				// 150 cents give "1.5", so the single cents digit is padded to "50".
				cents = dollars.Substring(dollars.IndexOf(".") + 1);
				// right pad to use it properly
				cents = cents.PadRight(2, '0');
				// remove decimal
				dollars = dollars.Remove(dollars.IndexOf("."));
			}

			// write integer part
			string result = GetWords(dollars);
			// GetWords returns "" for a zero dollar part, which is why that case becomes "Zero
			// Dollars".
			result += result == "" ? "Zero Dollars" : " Dollars";

			// write decimal part
			if (cents.Length > 0)
			{
				result += " and " + GetWords(cents) + " Cents";
			}

			return result;
		}

		private static string GetWords(string input)
		{
			// Groups of three digits are taken from the right, so "1234567" splits into 567, 234
			// and 1 and gives "One Million Two Hundred Thirty Four Thousand Five Hundred Sixty
			// Seven"; a zero group adds no scale word.
			string[] PowersOfTen = new[] {"", " Thousand ", " Million ", " Billion "};

			int powerOfTenSelector = 0;
			string result = "";

			while (input.Length > 0)
			{
				// extract chunks of 3 numbers (thousands, millons, billions)
				string inputPart = input.Length < 3 ? input : input.Substring(input.Length - 3);
				input = input.Length < 3 ? "" : input.Remove(input.Length - 3);

				// convert largest part to int
				int partAmount = int.Parse(inputPart);

				// convert part to words
				inputPart = GetWord(partAmount);

				// add word for positional value
				if (partAmount > 0)
					inputPart += PowersOfTen[powerOfTenSelector];

				// add to the result
				result = inputPart + result;
				powerOfTenSelector++;
			}

			return result;
		}

		private static string GetWord(int no)
		{
			string[] UnitsMap = new String[]
				{"One", "Two", "Three", "Four", "Five", "Six", "Seven", "Eight", "Nine", "Ten", "Eleven", "Twelve", "Thirteen", "Fourteen", "Fifteen", "Sixteen", "Seventeen", "Eighteen", "Nineteen"};
			string[] TensMap = new String[]
				{"Ten", "Twenty", "Thirty", "Forty", "Fifty", "Sixty", "Seventy", "Eighty", "Ninety"};

			string result = "";
			// Handles 0 to 999, and 0 yields "". For 123 it builds "One Hundred " + "Twenty " +
			// "Three", while 10 to 19 come from UnitsMap, not TensMap.
			if (no > 99 && no < 1000)
			{
				int hundreds = no / 100;
				result += UnitsMap[hundreds - 1] + " Hundred ";
				no %= 100;
			}

			if (no > 19 && no < 100)
			{
				int tens = no / 10;
				result += TensMap[tens - 1] + " ";
				no %= 10;
			}

			if (no > 0 && no < 20)
			{
				result += UnitsMap[no - 1];
			}

			return result;
		}
	}
}
