// Part of the game's server stand-in: a mail message that the back end sends to the player.

namespace zenmetor.Telbeto
{
	/// <summary>
	/// A mail to the player: "Currency" mail carries videos watched for a currency, "CVAOffer" mail
	/// a rewarded video offer; product is the currency or offer id, quantity the videos watched.
	/// </summary>
	public class MailMessage
	{
		public string subject;
		public string product;
		public int quantity;
	}
}
