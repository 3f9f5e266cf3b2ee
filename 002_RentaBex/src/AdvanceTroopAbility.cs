using UnityEngine;

/// <summary>
/// Moves the targeted troop to the front slot of its lane, then applies the buff if one is set.
/// </summary>
public class AdvanceTroopAbility : Ability
{
	public BuffAbility buffAbility;
	private BuffAbility buff;
	
	void Start()
	{
		if (buffAbility)
		{
			// A private copy tied to this card, kept after it resolves so every advance can
			// reapply it.
			this.buff = Instantiate(buffAbility);
			this.buff.card = this.card;
			this.card.triggeredAbilities.Add(this.buff);
			this.buff.autoDestroy = false;
		}
	}
	
	public override void Resolve(Card[] targets, int optionalParameter)
	{
		if (PhotonNetwork.isMasterClient)
		{
			Card target = targets[0];
			LaneSlot targetSlot = target.container as LaneSlot;
			// Expects the first target to be in a lane slot; playing it into slot 0 moves it to
			// the front of its lane.
			target.Play(targetSlot.lane.nortecSlots[0]);
			
			if (this.buff)
			{
				this.buff.Resolve(targets, optionalParameter);
			}
		}
		
		base.Resolve(targets, optionalParameter);
	}
}
