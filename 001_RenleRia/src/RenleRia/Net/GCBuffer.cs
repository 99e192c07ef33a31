using System;
using System.IO;
using System.Text;
using RenleRia.Utility;

namespace RenleRia.Net
{
	/// <summary>
	/// This class buffers up the bytes that get recieved form a GCHttpCall.
	/// </summary>
	public class GCBuffer
	{
		/// <summary>
		/// Bytes before m_read_pos have already been consumed. The stream keeps them, so it grows
		/// with everything appended.
		/// </summary>
		private long m_read_pos = 0;
		private MemoryStream m_buffer = new MemoryStream();
		private Byte[] EOL =  { 13, 10};

		public GCBuffer ()
		{
		}
		
		public long Length {
			get {
				return m_buffer.Length;
			}
		}
		
		/// <summary>
		/// Appendb the bytes to the GCBuffer
		/// </summary>
		public void append_bytes(byte[] buffer, int offset, int length)
		{
			// always add to end of buffer
			m_buffer.Seek(0,System.IO.SeekOrigin.End);
			m_buffer.Write(buffer, offset, length);
		}
		
		/// <summary>
		/// Reads the line. Will return a string of the line
		/// or null if it cannot find a whole line.
		/// </summary>
		public string read_line()
		{
			// First set the stream position to the next byte to read
			try
			{
				m_buffer.Position = this.m_read_pos;
			  	// Calculate the number of bytes left to read in the stream
		      	long lBytesLeftToRead = m_buffer.Length - m_buffer.Position;
				// Read a byte and see if it is a dangling EOL terminator.
		      	Byte b = Convert.ToByte(m_buffer.ReadByte());
		     	// With fewer than two bytes left, a lone CR or LF may be the first half of a CRLF
		     	// still to arrive, so the caller is asked for more data. When nothing is left to
		     	// read, ReadByte returns -1 and Convert.ToByte throws, which the catch turns into
		     	// null.
		     	if (lBytesLeftToRead < 2)
				{
					if (b == EOL[0] || b == EOL[1]) // dangling \r
			          	return null; // we are at the end, need more data
		       	}
		      	// Undo the read
		      	m_buffer.Position--;
		      	// See if the EOL character is in the stream
				long lEndOfLinePosition = m_read_pos;
		      	bool foundEOL = false;
		      	// The scan stops one byte short of the end, so a CR in the last byte is left until
		      	// more data comes.
		      	for (; lEndOfLinePosition < m_buffer.Length - 1; lEndOfLinePosition++)
				{
					b = Convert.ToByte(m_buffer.ReadByte());
					if (b == EOL[0])
					{
				    	lEndOfLinePosition++;
				    	b = Convert.ToByte(m_buffer.ReadByte());
				    	if (b == EOL[1])
						{
							lEndOfLinePosition++;
							foundEOL = true;
							break;
				    	}
						// undo the read
						else
						{
							m_buffer.Position--;
							lEndOfLinePosition--;
						}
					}
		      	}
				// if the line end was not found, this is the end of the data
		      	if (!foundEOL)
					return null;
				// If we found the EOL characters, read from the current position to the EOL

		      	byte [] bytes = new byte[lEndOfLinePosition - m_read_pos - 2];
		      	m_buffer.Position = m_read_pos;
		      	m_buffer.Read(bytes, 0, (int)(lEndOfLinePosition - m_read_pos - 2));
				m_buffer.Position = lEndOfLinePosition;
		      	// Update the read position so that we don't read it again.
		      	m_read_pos = lEndOfLinePosition;
		      	// Convert the bytes to a string and return it.
		      	return Encoding.ASCII.GetString(bytes);
			}catch( Exception )
			{
		      	return null;
			} 
		}
		
		/// <summary>
		/// Reads a block of data of the specified length.
		/// Returns the number of bytes copied.
		/// </summary>
		public int read_block(byte[] buffer, int offset, int length)
		{
			// Reads share m_read_pos with read_line, so a block read continues straight after the
			// last line.
			m_buffer.Position = m_read_pos;
			int ret = m_buffer.Read(buffer, offset, length);
			m_read_pos = m_buffer.Position;
			return ret;
		}
		
	}
}
