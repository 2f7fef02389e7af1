// Stand-in for the host's ADODB COM interop assembly: an in-memory record set over rows of
// named values, with only the members that the library calls (BOF, EOF, MoveNext, Fields).
using System.Collections;
using System.Collections.Specialized;

namespace ADODB
{
	/// <summary>
	/// A forward-only record set over rows of named values; it opens on its first row.
	/// </summary>
	public class Recordset
	{
		private IList m_objRows;
		private int m_intPosition = 0;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="objRows">The rows, each a collection of field names and values.</param>
		public Recordset(params IDictionary[] objRows)
		{
			m_objRows = objRows;
		}

		/// <summary>
		/// Gets whether the position is before the first row (always so when empty).
		/// </summary>
		public bool BOF
		{
			get
			{
				return m_objRows.Count == 0 || m_intPosition < 0;
			}
		}

		/// <summary>
		/// Gets whether the position is past the last row.
		/// </summary>
		public bool EOF
		{
			get
			{
				return m_intPosition >= m_objRows.Count;
			}
		}

		public void MoveNext()
		{
			m_intPosition++;
		}

		/// <summary>
		/// Gets the fields of the current row.
		/// </summary>
		public Fields Fields
		{
			get
			{
				return new Fields((IDictionary)m_objRows[m_intPosition]);
			}
		}
	}

	/// <summary>
	/// The fields of one row.
	/// </summary>
	public class Fields
	{
		private IDictionary m_objValues;

		public Fields(IDictionary objValues)
		{
			m_objValues = objValues;
		}

		/// <summary>
		/// Gets a field by name, or null when the row has no such field.
		/// </summary>
		public Field this[string strName]
		{
			get
			{
				return m_objValues.Contains(strName) ? new Field(m_objValues[strName]) : null;
			}
		}
	}

	/// <summary>
	/// One field of a row.
	/// </summary>
	public class Field
	{
		private object m_objValue;

		public Field(object objValue)
		{
			m_objValue = objValue;
		}

		public object Value
		{
			get
			{
				return m_objValue;
			}
		}
	}
}
