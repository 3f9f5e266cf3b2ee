/// <summary>
/// Playable only in the reveal phase, on cards with a reveal effect. On the master client it
/// cancels each target's reveal and, if its item is equipped, deals selfDamage to the equipee.
/// </summary>
public class FlashbangArmor : Ability 
{
	public int selfDamage = 2;
	public FlashbangArmor()
	{
	}
	public override void Resolve(Card[] targets, int optionalParameter)
	{
		if(PhotonNetwork.isMasterClient) 
		{
			foreach(Card c in targets) 
			{
				c.revealCanceled = true;
			}
			ItemCard item = card as ItemCard;
			if(item && item.equipee)
			{
				item.equipee.TakeDamage(card, selfDamage, true);
			}
		}

		base.Resolve (targets, optionalParameter);
	}

	public override bool CanTarget (Card card)
	{
		if(!card.HasRevealFX) 
		{
			return false;
		}
		return base.CanTarget (card);
	}

	public override bool CanBePlayed 
	{
		get 
		{
			if(Game.combatPhase != CombatPhase.REVEAL) 
			{
				return false;
			}
			return base.CanBePlayed;
		}
	}


}
