/// <summary>
/// Keeps power equal to the starting power plus powerPerDamage per point of damage, with Start
/// capturing that starting power. Triggers and procs are dropped when power already matches or the
/// card is dead, and procs are also dropped in the fight phase. For example, start 3, damage 2 and
/// powerPerDamage 1 give power 5.
/// </summary>
public class BerserkerAbility : TriggeredAbility 
{
	int originalPower = 0;
	public int powerPerDamage = 1;
	public BerserkerAbility()
	{
	}

	protected override void Start() 
	{
		base.Start();
		originalPower = card.power;
	}

	protected override bool OnTriggered (object data, Notification n)
	{
		if(card.power != originalPower + card.damage * powerPerDamage 
		   && card.IsAlive) 
		{
			return base.OnTriggered (data, n);
		}
		return false;
	}

	protected override bool ProcHandler(ProcCtx ctx)
	{
		// don't allow triggers on battleround
		if(Game.combatPhase == CombatPhase.FIGHT)
		{
			return false;
		}
		if(card.power == originalPower + card.damage * powerPerDamage)
		{
			return false;
		}
		if(!card.IsAlive) 
		{
			return false;
		}
		return base.ProcHandler(ctx);
	}
	
	public override void Resolve(Card[] targets, int optionalParameter)
	{
		card.power = originalPower + (card.damage * powerPerDamage);
		base.Resolve(targets, optionalParameter);
	}
}
