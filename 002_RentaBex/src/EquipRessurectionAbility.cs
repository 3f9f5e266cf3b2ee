/*
 * Resurrects this item's equipee with ressurectionHP remaining when a proc passes the wave and
 * use-limit checks.
 */
using UnityEngine;

public class EquipRessurectionAbility : TriggeredAbility 
{
	public bool shiftBack;
	public int ressurectionHP = 1;
	public EquipRessurectionAbility()
	{
	}

	public override void Resolve(Card[] targets, int optionalParameter)
	{
		Card[] equipee = new Card[1];
		ItemCard item = card as ItemCard;
		if(!item || !item.equipee) 
		{
			Debug.LogError("EquipRessurectionAbility is not on an ItemCard or ItemCard not equipped!!");
			return;
		}
		equipee[0] =  item.equipee;
		equipee[0].Ressurect(true);
		// With hp 5 and ressurectionHP 1, damage becomes 4.
		equipee[0].damage = equipee[0].hp - ressurectionHP;
		base.Resolve(equipee, optionalParameter);
	}

	protected override bool ProcHandler(ProcCtx ctx)
	{
		// only do it in the right waves
		if(Game.wave < playableWave)
		{
			return false;
		}

		// make sure we haven't already done it too much
		if(usesPerRound != 0 && usesThisRound >= usesPerRound) 
		{
			return false;
		}

		if(usesPerGame > 0 && usesThisGame >= usesPerGame) 
		{
			return false;
		}

		// Resolves at once and returns false, so the proc itself never reports success.
		Resolve(new Card[]{ctx.source}, 0);
		return false;
	}

}
