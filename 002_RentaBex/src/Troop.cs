/// <summary>
/// A troop is playable in the deploy, acquire and wrap-up phases. An instant troop can also be
/// played in combat during the reaction or encounter steps, but not from a lane. Trash does nothing
/// unless the troop is dead or forced.
/// </summary>
public class Troop : NortecCard
{
    public override bool CanPlay
    {
        get
        {
            if (!base.CanPlay)
                return false;

            if (instant && Game.currentPhase == GamePhase.COMBAT)
            {
                if (Game.currentPhase == GamePhase.COMBAT)
                {
                    if (Game.combatPhase != CombatPhase.REACTION && Game.combatPhase != CombatPhase.ENCOUNTER)
                        return false;
                    if (container.type == ContainerType.LANE)
                        return false;
                }
            }
            else if (Game.currentPhase != GamePhase.DEPLOY && Game.currentPhase != GamePhase.ACQUIRE && Game.currentPhase != GamePhase.WRAP_UP)
                return false;
            return true;
        }
    }

    public override void Trash( CardContainer target, bool force )
    {
        if (IsDead || force)
        {
            // Resets the type to NORTEC_TROOP before trashing, then passes force on as false.
            type = CardType.NORTEC_TROOP;
            base.Trash( target, false );
        }
    }
}
