/*
 * Maps an XP total to a level and progress fraction using a table of cumulative XP thresholds. The
 * table is extended lazily and cached statically across calls.
 */
using System.Collections.Generic;

public class PlayerXPLevelUtil {
	private static float[] m_multipliers = null;
	private static List<long> m_cumulativeXP;

	/// <summary>
	/// Returns the first index whose cumulative threshold exceeds xp. xpPC is the fraction of the
	/// way from the previous threshold to that one. For example, xp 0 gives level 1 with xpPC 0.
	/// For xp 300, it generates 250 + round((250 - 50) × 3) = 850, returns level 3, and gives xpPC
	/// = 50/600.
	/// </summary>
	public static int GetLevel(long xp, out float xpPC) {
		if (m_multipliers == null) {
			_init();
		}

		int level = 0;
		while(true) {
			int xpsCount = m_cumulativeXP.Count;
			long xpForLevel = level < xpsCount ? m_cumulativeXP[level] : -1;

			if (xpForLevel < 0) {
				// calculate the next level
				int multiplierCount = m_multipliers.Length;
				// Past the end of the multiplier table, the last multiplier repeats.
				float multiplier = level < multiplierCount ? m_multipliers[level] : m_multipliers[multiplierCount - 1];
				if (multiplier < 1) {
					multiplier = 1;
				}
				long prevXP = m_cumulativeXP[xpsCount - 1];
				long prevPrevXP = m_cumulativeXP[xpsCount - 2];
				// Each new threshold adds the previous step times the multiplier, so steps grow
				// geometrically.
				xpForLevel = prevXP + (long)System.Math.Round((prevXP - prevPrevXP) * multiplier);
				m_cumulativeXP.Add(xpForLevel);
			}

			if (xpForLevel > xp) {
				break;
			}
			
			++level;
		}

		long upperBound = m_cumulativeXP[level];
		long lowerBound = level > 0 ? m_cumulativeXP[level - 1] : 0;

		xpPC = upperBound > 0 ? (float)(xp - lowerBound) / (upperBound - lowerBound) : 0;

		return level;
	}

	/// <summary>
	/// Rebuilds both tables, discarding any previously generated thresholds. The seed thresholds 0,
	/// 50 and 250 are needed because generation reads the last two entries.
	/// </summary>
	public static void _init() {
		float first = 0;
		float second = 3;
		float third = 2;
		float fourth = 1.75f;
		float fifith = 1.5f;
		float sixth = 1.45f;
		float seventh = 1.35f;
		float eigth = 1.25f;
		float lastValue = 1.2f;

		m_multipliers = new float[] { 
			first,
			first,
			first,
			second,
			third,
			third,
			fourth,
			fourth,
			fourth,
			fifith,
			sixth,
			seventh,
			eigth,
			eigth,
			eigth,
			eigth,
			eigth,
			eigth,
			eigth,
			eigth,
			eigth,
			lastValue
		};

		m_cumulativeXP = new List<long>();
		m_cumulativeXP.Add(0);
		m_cumulativeXP.Add(50);
		m_cumulativeXP.Add(250);
	}
}
