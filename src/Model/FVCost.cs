/*
 * Stores an amount for each of three eCurrency kinds in an array indexed by the enum's integer
 * value; the two-argument constructor puts gems under SAPPHIRES.
 */
namespace Model
{
	public class FVCost
	{
		private int[] m_currency = new int[3];


		public FVCost ()
		{}

		public FVCost (int gems, int coins)
		{
			Set (eCurrency.SAPPHIRES, gems);
			Set (eCurrency.COINS, coins);
		}


		public void Set (eCurrency currency, int value)
		{
			m_currency [(int)currency] = value;
		}

		public int Get (eCurrency currency)
		{
			return m_currency [(int)currency];
		}

		public void Add (eCurrency currency, int value)
		{
			m_currency [(int)currency] += value;
		}
	}
}
