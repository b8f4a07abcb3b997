/*
 * Exception carrying the SQLite result code beside the message; the constructor is protected, so
 * other code creates instances through New.
 */
using System;
using SQLite;

namespace SQLite4Unity3d
{
	public class SQLiteException : System.Exception
	{
		public SQLite3.Result Result { get; private set; }

		protected SQLiteException (SQLite3.Result r,string message) : base(message)
		{
			Result = r;
		}

		public static SQLiteException New (SQLite3.Result r, string message)
		{
			return new SQLiteException (r, message);
		}
	}
}
