using System.Collections.Generic;
/// <summary>
/// Shared card that can be bought from the dashboard in the acquire phase with xenosathem.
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
                if (container.type == ContainerType.EXPLORE && 
                    (Division.activeDivision.Xenosathem >= cost || GameController.instance.DEBUG_MODE))
                {
                    return true;
                }
                return false;
            }
            else if (Game.currentPhase == GamePhase.DEPLOY && container.type == ContainerType.EXPLORE)
                return false;

            return true;
        }
    }
}
