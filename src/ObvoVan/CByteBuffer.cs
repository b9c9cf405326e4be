namespace ObvoVan
{
	using System;
	using System.Text;

/**
 * Simple bytebuffer object: not as fleshed out as System.IO.Stream, but quicker
 */
public class CByteBuffer
{
	/// <summary>
	/// Backing array; its length is the capacity (Size), while Length counts only the bytes in use.
	/// </summary>
	private byte[] m_data;
	public CByteBuffer(int len)
	{
		// Starts empty: Length stays 0 and len is only the initial capacity.
		m_data = new byte[len];
	}

	public CByteBuffer(byte[] buffer)
	{
		// The caller's array is used directly, and all of it counts as data.
		m_data = buffer;
		Length = m_data.Length;
	}


	/**
	 * Get current length of data in the buffer
	 */
	public int Length { get; private set; }


	/**
	 * Get the total buffer size
	 */
	public int Size
	{
		get
		{
			return (m_data != null) ? m_data.Length : 0;
		}
	}



	/**
	 * Get our byte buffer
	 */
	public byte[] Buffer
	{
		get { return m_data; }
		set
		{
			m_data = value;
			// The whole assigned array counts as data, so Length becomes its full size.
			Length = m_data.Length;
		}
	}



	/**
	 * Destroy
	 */
	public void Destroy()
	{
		m_data = null;
	}


	/**
	 * Reset this object
	 */
	public void Reset()
	{
		// Keeps the array so the capacity is reused; old bytes stay but fall outside Length.
		Length = 0;
	}


	/**
	 * Append a byte array to our current data
	 */
	public void Append(byte[] from, int fromOffset, int fromLen)
	{
		// resize?
		if (Length + fromLen > m_data.Length)
		{
			// Grows to at least the combined length, so the copy below always fits.
			_resize(Length + fromLen);
		}

		// do raw copy
		System.Buffer.BlockCopy(from, fromOffset, m_data, Length, fromLen);
		Length += fromLen;
	}




	/**
	 * Read an int at a set offset from the stored data - will take into account endedness
	 */
	public int ReadInt(int offset=0)
	{
		// can we read that far?
		int sizeOfInt = 4;
		// Needs four bytes from offset within Length, e.g. Length 6 allows offsets 0 to 2.
		if (offset + sizeOfInt > Length)
		{
			throw new ArgumentOutOfRangeException("We don't have enough data to read an int (length: " + Length + ", offset: " + offset + ")");
		}

		// handle endedness - we always want to use big endian
		byte[] intBytes = new byte[sizeOfInt];
		System.Buffer.BlockCopy(m_data, offset, intBytes, 0, sizeOfInt);
		// The bytes are read as big endian, so 00 00 01 00 gives 256 on either host order.
		if (BitConverter.IsLittleEndian)
		{
			Array.Reverse(intBytes, 0, sizeOfInt);
		}

		// all done
		return BitConverter.ToInt32(intBytes, 0);
	}


	/**
	 * Read a string at a set offset from the stored data
	 */
	public string ReadUTF8String(int offset=0, int len=0)
	{
		if (offset >= Length)
		{
			throw new IndexOutOfRangeException("The offset (" + offset + ") is larger than our length (" + Length + ")");
		}

		// A len of zero or less means read to the end, e.g. Length 10 and offset 3 reads 7 bytes.
		len = (len <= 0) ? Length - offset : len;
		if (offset + len > Length)
		{
			throw new ArgumentOutOfRangeException("The length passed (" + len + ") is larger than our length (" + Length + ") (offset: " + offset + ")");
		}
		return Encoding.UTF8.GetString(m_data, offset, len);
	}




	/**
	 * Give us some more room
	 */
	private void _resize(int minSize)
	{
		// keep increasing by 1.5x until we're getting close to the minimum size
		int newMinSize = Math.Max((int)(m_data.Length * 1.5f), 2);
		// Grows by 1.5x with truncation until the request fits, e.g. capacity 512 and need 600
		// gives 768; capacity 0 starts at 2, then 3, 4, 6.
		while (newMinSize < minSize)
		{
			newMinSize = (int)(newMinSize * 1.5f);
		}

		// copy all data over
		byte[] newData = new byte[newMinSize];
		// Copies the whole old array, not just Length, so every byte lands at the same offset.
		System.Buffer.BlockCopy(m_data, 0, newData, 0, m_data.Length);
		m_data = newData;
	}
}

}
