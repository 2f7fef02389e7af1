/*
 * Holds the paging state of one query result window. Update stores the record range, total count,
 * page size and end flag reported for a batch, and derives the page count and current page from
 * them. The read-only properties expose these values, and IsBof is computed from the start record
 * number rather than stored.
 */
namespace Brironix.UISigma.Behaviour
{
	public class PagingInfo
	{
		internal void Update (
			string strQueryID, int nFromRecNo, int nToRecNo, int nRecCount, 
			int nPageSize, bool IsEof )
		{
			m_strQueryID = strQueryID;
			m_nFromRecNo = nFromRecNo;
			m_nToRecNo = nToRecNo;
			m_nRecCount = nRecCount;
			m_nPageSize = nPageSize;
			m_IsEof = IsEof;

			// A page size of zero or less sets both page figures to zero, so the code never
			// divides by it.
			if ( 0 < nPageSize)
			{
                // Compute the total number of pages a batch has.
                m_nPageCount = m_nRecCount / m_nPageSize;
                // Rounds the count up: 25 records at 10 per page give 2 full pages plus a
                // remainder of 5, so 3 pages.
                if (m_nRecCount % m_nPageSize > 0)
                {
                    m_nPageCount++;
                }

                // Compute the page number of the current page.
                m_nCurrentPage = m_nToRecNo / m_nPageSize;
                // The current page comes from the last record shown, also rounded up: ToRecNo 20
                // gives page 2 and ToRecNo 21 gives page 3.
                if (m_nToRecNo % m_nPageSize > 0)
                {
                    m_nCurrentPage++;
                }
			}
			else
			{
				m_nPageCount = 0;
				m_nCurrentPage = 0;
			}
		}

		/// <summary>
		/// Only FromRecNo is reset, which makes IsBof true; every other value stays as the last
		/// Update left it.
		/// </summary>
		public void SetToBegin()
		{
			m_nFromRecNo = 0;
		}

		public int PageSize
		{ 
			get {return m_nPageSize;}
		}

		public int CurrentPage
		{ 
			get {return m_nCurrentPage;}
		}

		public int PageCount
		{ 
			get {return m_nPageCount;}
		}

		public int FromRecNo
		{ 
			get {return m_nFromRecNo;}
		}

		public int ToRecNo
		{ 
			get {return m_nToRecNo;}
		}

		public int RecCount
		{ 
			get {return m_nRecCount;}
		}

		public string QueryID
		{ 
			get {return m_strQueryID;}
		}

		public bool IsBof
		{ 
			get {return (m_nFromRecNo <= 0);}
		}

		public bool IsEof
		{ 
			get {return m_IsEof;}
		}

        private int m_nPageSize = 0;
        private int m_nCurrentPage = 0;
        private int m_nPageCount = 0;
        private int m_nFromRecNo = 0;
        private int m_nToRecNo = 0;
        private string m_strQueryID = null;
        private int m_nRecCount = 0;
        /// <summary>
        /// Starts true, so before the first Update the state reads as being at the end.
        /// </summary>
        private bool m_IsEof = true;
	}
}
