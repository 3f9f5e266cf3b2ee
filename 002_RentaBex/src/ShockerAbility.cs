using System.Collections.Generic;

public class ShockerAbility : TriggeredDamageAbility
{
	public bool burn = true;

	public override void Resolve(Card[] targets, int optionalParameter)
	{
		FindTarget();
		if (this.targets == null || this.targets.Count <= 0)
		{
			return;
		}
		Troop troop = this.targets[0] as Troop;
		List<Card> shockTargets = new List<Card>();
		// A troop with no equipment is left alone entirely.
		if (!(troop && troop.equipment.Count > 0))
		{
			return;
		}
		using (List<ItemCard>.Enumerator enumerator = troop.equipment.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Card item = enumerator.Current;
				shockTargets.Add(item);
			}
		}
		List<ItemCard> equipment = new List<ItemCard>(troop.equipment);
		// Scales the damage field by item count for this resolve only; the set value is restored
		// once the damage has been dealt.
		int baseDamage = damage;
		damage *= troop.equipment.Count;
		if (damage > 0)
		{
			shockTargets.Add(troop);
		}
		this.targets = shockTargets;
		base.Resolve(this.targets.ToArray(), optionalParameter);
		damage = baseDamage;
		// Items are disposed of only after the damage has been resolved.
		while (equipment.Count > 0)
		{
			if (burn)
			{
				equipment[0].Burn();
			}
			else
			{
				equipment[0].Trash();
			}
			equipment.RemoveAt(0);
		}
	}
}
