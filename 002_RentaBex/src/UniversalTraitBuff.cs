/*
 * On the master client, buffs every NortecCard in the scene that has traitToBuff, then keeps
 * listening for dashboard decks being initialized. When such a deck's top card has the trait,
 * every card in that deck is buffed too. Other notifications go to the base handler.
 */
using System.Collections.Generic;

public class UniversalTraitBuff : BuffAbility {
	public ItemTrait traitToBuff;

	#region implemented abstract members of Ability

	public override void Resolve (Card[] targets, int optionalParameter)
	{
		List<Card> cards = new List<Card>();

		if(PhotonNetwork.isMasterClient) {
			NortecCard[] all = UnityEngine.GameObject.FindObjectsOfType<NortecCard>();

			foreach(NortecCard nCard in all) {
				if(nCard.traits.Contains(traitToBuff)) {
					cards.Add(nCard);
				}
			}
		}

		NotificationCenter.AddListener(this, Notification.DASHBOARD_DECK_INITIALIZED);
		base.Resolve (cards.ToArray(), optionalParameter);
	}

	#endregion

	public override void Notify (Notification n, object data)
	{
		if(n == Notification.DASHBOARD_DECK_INITIALIZED) {
			if(PhotonNetwork.isMasterClient) {
				DashboardDeck d = (DashboardDeck) data;

				NortecCard card = d.TopCard as NortecCard;
				if(card && card.traits.Contains(this.traitToBuff)) {
					List<Card> cards = new List<Card>();
					foreach(Card c in d.cards) cards.Add(c);

					base.Resolve(cards.ToArray(), 0);
				}
			}
		}
		else base.Notify (n, data);
	}

	public override State GetState() {
		// Returns a fresh State, which saves none of this buff's data.
		return new State();
	}

}
