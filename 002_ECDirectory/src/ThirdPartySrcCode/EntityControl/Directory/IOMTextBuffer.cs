/*
 * A fixed-size character buffer that callers fill directly through Buffer, then record with
 * AmountAdded. ToString drains it. When the buffer is not full, all data is returned and the
 * buffer is emptied. When it is full, the text up to the last line break is returned and the rest
 * is moved to the front. A full buffer with no line break throws MaxTextLineLengthExceeded.
 */
using System;
using GARRETRA.EC.Utilities;

namespace GARRETRA.EC.Directory.Model
{
    #region IOMTextBuffer

    internal class IOMTextBuffer { 
        public IOMTextBuffer(int size)
        {
            m_Size = size;
            m_Buffer = new char[size];
        }

        /// <summary>
        /// Take size 10 holding "ab\r\ncdefgh". The scan finds "\r\n" at positions 2–3 and returns
        /// "ab", the break itself is dropped, and "cdefgh" moves to the front with a count of 6.
        /// </summary>
        public override string ToString()
        {
            if (m_DataCount < m_Size)
            {
                // this should normally be the case
                string s = new string(m_Buffer, 0, m_DataCount);
                m_InsertPos = m_DataCount = 0;
                return s;
            }
            else
            {
                // scan backward looking for \r\n or \n
                for (int scan = m_DataCount-1 ; scan>0 ; scan--) {
                    // The scan stops at index 1, so a lone '\n' at index 0 is never used as a
                    // break.
                    if (m_Buffer[scan]=='\n' && m_Buffer[scan-1]=='\r') {
                        string s = new string (m_Buffer,0,scan-1) ;
                        m_InsertPos = 0 ;
                        for (int aux=scan+1 ; aux<m_DataCount ; aux++)
                            m_Buffer[m_InsertPos++] = m_Buffer[aux] ;
                        m_DataCount = m_InsertPos ;
                        return s ;
                    }
                    else if (m_Buffer[scan]=='\n') {
                        string s = new string (m_Buffer,0,scan) ;
                        m_InsertPos = 0 ;
                        for (int aux=scan+1 ; aux<m_DataCount ; aux++)
                            m_Buffer[m_InsertPos++] = m_Buffer[aux] ;
                        m_DataCount = m_InsertPos ;
                        return s ;
                    }
                }
                SDSException e = new SDSException(eErrorCode.MaxTextLineLengthExceeded, "Maximum line length exceeded.");
                e.Data["m_Size"] = m_Size;
                throw e;
            }
        }

        public int AmountAdded
        {
            // Only the data count grows; m_InsertPos changes only inside ToString.
            set { m_DataCount += value; }
        }

        public int Count { get { return m_DataCount; } }
        public int FreeSpace { get { return m_Size-m_DataCount; } }
        public int InsertPos { get { return m_InsertPos; } }
        public char[] Buffer { get { return m_Buffer; } }

        private char[] m_Buffer;
        private int m_Size;
        private int m_InsertPos = 0;
        private int m_DataCount = 0;
    }

    #endregion
}
