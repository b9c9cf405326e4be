using UnityEngine;

namespace ObvoVan
{
/// <summary>
/// Simple XML file that is able to read an very low amount of tags. (Created for offline reading TiledMap which don't support attributes, nor multi-level tags)
/// </summary>
public class TinyXMLReader
{
	private string m_XMLString;
	private bool m_isOpeningTag = false;
	private int m_idx;

	public TinyXMLReader(string xmlString)
	{
		m_XMLString = xmlString;
	}

	/// <summary>Name of the tag.</summary>
	public string TagName { get; private set; }
	/// <summary>Contents of the tag.</summary>
	public string Content { get; private set; }

	/// <summary>
	/// Retrieve the index of the given character from the XML string.
	/// </summary>
	/// <param name="c">C.</param>
	/// <param name="i">The index to start from.</param>
	public int IndexOf(char c, int i = 0)
	{
		int length = m_XMLString.Length;
		for (; i < length; ++i)
		{
			if (m_XMLString[i] == c)
				return i;
		}
		return -1;
	}

	/// <summary>
	/// Read the next tag from the XML string.
	/// </summary>
	public bool Read()
	{
		// Once no '<' is found, m_idx stays -1 and every later Read returns false.
		if (m_idx > -1)
			m_idx = m_XMLString.IndexOf("<", m_idx);
		if (m_idx == -1)
			return false;
		
		++m_idx;
		int next = IndexOf('>', m_idx);
		
		// check if tag has attributes or not
		int nextSpace = IndexOf(' ', m_idx);
		// The name ends at the first space or '>', whichever comes first, so any attribute text is
		// skipped.
		if (nextSpace == -1 || next < nextSpace)
		{
			nextSpace = next;
		}
		
		if (next == -1)
			return false;
		
		TagName = m_XMLString.Substring(m_idx, nextSpace - m_idx);
		// Later searches start from this tag's '>'.
		m_idx = next;

		// check if it's opening or closing tag
		if (TagName.StartsWith("/"))
		{
			m_isOpeningTag = false;
			TagName = TagName.Remove(0, 1);
		}
		else
		{
			m_isOpeningTag = true;
		}
		
		// retrieve string content within tag
		if (m_isOpeningTag)
		{
			next = m_XMLString.IndexOf("<", m_idx);
			if (next == -1)
				return false;
			
			// Content is the trimmed text up to the next '<', e.g. "<name> Hole 1 </name>" gives
			// "Hole 1". Closing tags leave Content unchanged.
			Content = m_XMLString.Substring(m_idx + 1, next - m_idx - 1);
			Content = Content.Trim();
		}
		
		return true;
	}

	/// <summary>
	/// Read the next tag from the XML string, until the given closing tag is reached.
	/// </summary>
	/// <returns>False when closing tag is reached</returns>
	public bool Read(string endingTag)
	{
		bool readSuccess = Read();
		// Reaching the given closing tag also returns false, so a while (Read("map")) loop stops
		// there.
		if (TagName == endingTag && m_isOpeningTag == false)
			readSuccess = false;
		return readSuccess;
	}

}

}
