/// <summary>
/// Triggers only while the equipee of this item is in combat, and sends the damage to the first
/// card in combat that is not that equipee. ArmBlades caches this card cast to ItemCard.
/// </summary>
public class CerberusDmgTrigger : DmgOnTrigger
{
	private ItemCard armBlades;

	public override void Resolve(Card[] targets, int optionalParameter)
	{
		Card newTarget = null;
		foreach (Card cardInCombat in Game.CardsInCombat) {
			if (cardInCombat != ArmBlades.equipee) {
				newTarget = cardInCombat;
				break;
			}
		}
		base.Resolve(new Card[] { newTarget }, optionalParameter);
	}
	
	protected override bool OnTriggered(object data, Notification n) {
		if ( Game.CardsInCombat.Contains(ArmBlades.equipee)) {
			return base.OnTriggered(data, n);
		}
		return false;
	}

	ItemCard ArmBlades {
		get {
			if ( !armBlades ) {
				armBlades = card as ItemCard;
			}
			return armBlades;
		}
	}

}
