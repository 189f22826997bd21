/*
 * Holds an error's message, numeric code, source and stack trace, filled by hand, from a plain
 * message, or from a caught Exception that it also keeps.
 */
using System;
using System.Text;

namespace Obnevio.Mobile.Core.Model
{
	public class Error
	{
		public string Message;

		public int Code;

		public string CodeString;

		public string StackTrace;

		public ErrorSource Source;

		public Exception Exp;

		public Error()
		{
		}

		public Error(Exception e)
		{
			Message = e.ToString();
			StackTrace = e.StackTrace;
			Source = ErrorSource.App;
			Exp = e;
		}

		public Error(string s)
		{
			this.Message = s;
			this.Source = ErrorSource.App;
		}

		public override string ToString()
		{
			// A stored exception's own text wins; otherwise new Error("x") prints "Error: x", "App
			// 0", "StackTrace: " and an empty line.
			if (Exp != null)
			{
				return Exp.ToString();
			}

			var sb = new StringBuilder();
			sb.Append("Error: ");
			sb.AppendLine(Message);
			sb.Append(Source);
			sb.Append(" ");
			sb.AppendLine(Code.ToString());
			sb.AppendLine("StackTrace: ");
			sb.AppendLine(StackTrace);
			return sb.ToString();
		}
	}
}
