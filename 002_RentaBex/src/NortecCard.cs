using System.Collections.Generic;
/// <summary>
/// Shared card that can be bought from hand in the acquire phase with xenosathem.
/// </summary>
public class NortecCard : Card
{
    public List<ItemTrait> traits = new List<ItemTrait>();

    public override bool CanPlay
    {
        get
        {
            if (!base.CanPlay)
                return false;

            if (Game.currentPhase == GamePhase.ACQUIRE)
            {
                // Cost is checked against the local player's active division; debug mode skips the
                // check.
                if (container.type == ContainerType.HAND && 
                    (Division.activeDivision.Xenosathem >= cost || GameController.instance.DEBUG_MODE))
                {
                    return true;
                }
                return false;
            }
            else if (Game.currentPhase == GamePhase.DEPLOY && container.type == ContainerType.HAND)
                return false;

            return true;
        }
    }
}
