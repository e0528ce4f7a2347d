using System;

namespace Dbasic
{
	/// <summary>
	/// The sub types of htSubs, by their number of arguments.
	/// </summary>
	public delegate string del0();
	public delegate string del1(string arg1);
	public delegate string del2(string arg1, string arg2);

	/// <summary>
	/// An open file of the program, closed by CloseProgram.
	/// </summary>
	public interface IStream
	{
		void Close();
	}

	/// <summary>
	/// The type of b4p.numbersCompare.
	/// </summary>
	public class CCompareNumbers
	{
	}

	/// <summary>
	/// Text and date helpers of the program.
	/// </summary>
	public class Other
	{
		public Other(b4p program)
		{
		}

		/// <summary>
		/// The tick count of the text read with exactly this format in b4p.cul. A time alone gives
		/// that time today.
		/// </summary>
		public long DateTimeParse(string text, string format)
		{
			return DateTime.ParseExact(text, format, b4p.cul).Ticks;
		}

		public string SubString(string text, int start, int count)
		{
			return text.Substring(start, count);
		}

		/// <summary>
		/// "" for null, else the object's text.
		/// </summary>
		public string GetStringFromObject(object value)
		{
			return value == null ? "" : value.ToString();
		}
	}
}
