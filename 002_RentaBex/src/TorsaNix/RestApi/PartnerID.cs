namespace TorsaNix.RestApi
{
	public static class PartnerID
	{
		public const int GameCenter = 11;
		public const int Steam = 12;
		public const int Facebook = 14;
		public const int Amazon = 15;
		public const int GooglePlay = 16;

		/// <summary>
		/// Checks whether the user has a particular partner account.
		/// </summary>
		/// <param name="accounts">Accounts.</param>
		/// <param name="partnerID">Partner identifier.</param>
		public static bool HasPartner(this User.Partner[] accounts, int partnerID)
		{
			if (accounts == null)
				return false;
			for (int i = 0;i < accounts.Length;i++)
			{
				if (accounts[i].partnerId == partnerID)
					return true;
			}
			return false;
		}
	}
}
