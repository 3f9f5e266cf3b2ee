using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Buff you can see targeting! And use to inject a certain ability. Will check to make sure the imjected ability doesn't exist (one of the same type)
/// </summary>
public class AbilityInjectionBuff : BuffAbility
{
	public TriggeredAbility abilityToInject;
	private List<TriggeredAbility> injectedAbilities = new List<TriggeredAbility>();
	
	protected override void Buff(Card c)
	{
		base.Buff(c);

		foreach (Ability a in c.triggeredAbilities)
		{
			TriggeredAbility ta = a as TriggeredAbility; 

			if (ta)
			{
				// Only one of a related type is allowed: if the card already has an ability of the
				// same type, a subclass or a base class, nothing is injected.
				if (ta.GetType() == abilityToInject.GetType() || ta.GetType().IsSubclassOf(abilityToInject.GetType()) || abilityToInject.GetType().IsSubclassOf(ta.GetType()))
				{
					return;
				}
			}
		}

		TriggeredAbility newAbility = Instantiate<TriggeredAbility>(abilityToInject);
		newAbility.card = c;
		newAbility.transform.parent = c.transform;
		newAbility.transform.localPosition = Vector3.zero;
		
		// The copy is initialised before it is added, so it is set up before the card's ability
		// list includes it.
		newAbility.InitAbility();
		injectedAbilities.Add(newAbility);
		c.triggeredAbilities.Add(newAbility);
	}
	
	protected override void RemoveBuff(Card c)
	{
		base.RemoveBuff(c);

		// Removes at most one injected ability per call and returns right away; that return also
		// stops the loop before the list changed by Remove is read again.
		foreach (TriggeredAbility ta in c.triggeredAbilities)
		{
			if (injectedAbilities.Contains(ta))
			{
				c.triggeredAbilities.Remove(ta);
				injectedAbilities.Remove(ta);
				Destroy(ta.gameObject);
				return;
			}
		}
	}
}
