/*
 * Ordered severity levels in which a lower code means more severe, running from FatalError at 0 to
 * Info at 4, with Empty at int.MaxValue ranking below all of them. Levels can be built from
 * descriptive strings and compared with <= and >=.
 */
using System;

namespace Brironix.UISigma.Behaviour
{
	public class SevLevel
	{
		private int m_iSevlevelCode;

		public static SevLevel FatalError = new SevLevel (0);
		public static SevLevel UnexpectedError = new SevLevel (1);
		public static SevLevel LogicError = new SevLevel (2);
		public static SevLevel Warning = new SevLevel (3);
		public static SevLevel Info = new SevLevel (4);
		public static SevLevel Empty = new SevLevel (int.MaxValue);
		/// <summary>
		/// Compares the codes, so FatalError &lt;= Warning holds because 0 &lt;= 3.
		/// </summary>
		public static bool operator <=(SevLevel objFirst, SevLevel objSecond)
		{
			return objFirst.m_iSevlevelCode <= objSecond.m_iSevlevelCode;
		}

		public static bool operator >=(SevLevel objFirst, SevLevel objSecond)
		{
			return objFirst.m_iSevlevelCode >= objSecond.m_iSevlevelCode;
		}

		public SevLevel()
		{
			m_iSevlevelCode = Empty.m_iSevlevelCode;
		}

		public SevLevel(int iSevlevelCode)
		{
			m_iSevlevelCode = iSevlevelCode;
		}

		public SevLevel (string strDescription)
		{
			m_iSevlevelCode = ((SevLevel) strDescription).m_iSevlevelCode;
		}

		public static implicit operator SevLevel (string strDescr)
		{
			// Case and spaces are ignored, so "Fatal Error" maps to FatalError. Unknown text
			// yields a new instance with Empty's code rather than Empty itself, so test it with
			// IsEmpty.
			switch (strDescr.ToLower().Replace (" ", ""))
			{				
				case "fatalerror":
					return FatalError;

				case "unexpectederror":
					return UnexpectedError;				

				case "logicerror":
					return LogicError;				
			
				case "warning":
					return Warning;				

				case "info":
					return Info;				
			}
			return new SevLevel();
		}

		public bool IsEmpty()
		{
			return (m_iSevlevelCode == Empty.m_iSevlevelCode);
		}

	}
}
