/*
 * Static helpers that throw a plain Exception when a number fails to parse, a string is blank or a
 * table is empty.
 */
using System;
using System.Data;
namespace WebPlugIn
{
	public class TToolsOther
	{
		/// <summary>
		/// A null string throws in Trim inside the try and is rethrown as a parse failure.
		/// </summary>
		public static double strToDouble(String s)
		{
			double fResult;
			try
			{
				fResult=Double.Parse(s.Trim());
			}
			catch(Exception e)
			{
				throw new Exception( "无法将字符串转换为数字\n" + e.Message );
			}
			return fResult;
		}
		public static void checkStrNotNull(String srcStr,String title)
		{
			if(srcStr==null || srcStr.Trim()=="")
				throw new Exception( title + "内容为空");
		}
		public static void checkTableNotNull(DataTable tb,String title)
		{
			if( tb==null || tb.Rows.Count<=0 || tb.Columns.Count<=0 )
				throw new Exception( title );
		}
	}
}
