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
		Troop obj = this.targets[0] as Troop;
		List<Card> list = new List<Card>();
		// A troop with no equipment is left alone entirely.
		if (!(obj && obj.equipment.Count > 0))
		{
			return;
		}
		using (List<ItemCard>.Enumerator enumerator = obj.equipment.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Card item = enumerator.Current;
				list.Add(item);
			}
		}
		List<ItemCard> list2 = new List<ItemCard>(obj.equipment);
		// Scales the damage field by item count for this resolve only; the set value is restored
		// once the damage has been dealt.
		int baseDamage = damage;
		damage *= obj.equipment.Count;
		if (damage > 0)
		{
			list.Add(obj);
		}
		this.targets = list;
		base.Resolve(this.targets.ToArray(), optionalParameter);
		damage = baseDamage;
		// Items are disposed of only after the damage has been resolved.
		while (list2.Count > 0)
		{
			if (burn)
			{
				list2[0].Burn();
			}
			else
			{
				list2[0].Trash();
			}
			list2.RemoveAt(0);
		}
	}
}
