using UnityEngine;

/// <summary>
/// Lets a card ability pull cards out of the trash into a hand, optionally queuing a one-shot
/// deploy trigger for each recovered card.
/// </summary>
public class RecoverAbility : Ability {
	public ItemTrait allowedTrait = ItemTrait.NONE;
	public bool changeOwnership;
	public bool canTargetOnlyOwned;
	public RecoverAndDeployAbility deployAbility;

	#region implemented abstract members of Ability

	public override void StartAbility ()
	{
		base.StartAbility ();

	}

	public override void Resolve (Card[] targets, int optionalParameter)
	{

		// Only the host moves cards; other clients learn of the move through the host's
		// announcements.
		if(PhotonNetwork.isMasterClient) {
			foreach(Card card in targets) {
				// With changeOwnership the card goes to the hand of this ability's owner instead
				// of the card's own owner.
				if(this.changeOwnership) {
					this.card.owner.hand.AddCard(card);
				}
				else {
					card.owner.hand.AddCard(card);
				}
			}
		}

		base.Resolve (targets, optionalParameter);


		// queue a one shot deploy trigger
		if(deployAbility && Game.currentPhase == GamePhase.COMBAT) {
			foreach( Card card in targets) {
				// Each recovered card gets its own copy of the deploy trigger, so one card's
				// trigger can be removed without touching the others.
				RecoverAndDeployAbility deployAbility = GameObject.Instantiate(this.deployAbility);
				deployAbility.card = card;
				card.triggeredAbilities.Add(deployAbility);

				//also notify CombatLog and ClientCombatPlayer to show the FX on networked clients
				if(PhotonNetwork.isMasterClient) {
					NotificationCenter.NetAnnounce(Notification.ABILITY_TRIGGERED, card, deployAbility.Index, PhotonTargets.All);
				}
			}
		}

		GameController.instance.EndBrowsing();
	}

	public override bool CanTarget (Card card)
	{
		if(base.CanTarget(card)) {
			// can only target cards in trash
			if(!card.IsInTrash) return false;

			// if only owned cards are allowed, can only target own cards
			if(this.canTargetOnlyOwned && card.owner != this.card.owner) return false;

			// if allowed traits are set, can only target card that are allowed
			if(allowedTrait != ItemTrait.NONE) {
				NortecCard nCard = card as NortecCard;
				if(!nCard) return false;

				// With a deploy trigger set, only equipment can be recovered, since the trigger
				// deploys the card by equipping it.
				if(deployAbility && !nCard.traits.Contains(ItemTrait.EQUIPMENT)) return false;

				return nCard.traits.Contains(allowedTrait);
			}

			return true;
		}
		else return false;
	}

	#endregion
}
