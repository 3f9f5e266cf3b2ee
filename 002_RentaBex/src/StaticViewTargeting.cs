/*
 * Shows the targets for an ability by moving division containers into a row in front of the game
 * camera at one-third scale. When the ability does not target divisions themselves, only divisions
 * whose trash holds a targetable card are used, and their trash cards are laid out below them. The
 * division overlay is shown and the division panel disabled. Close must be called to move
 * everything back, restore the UI and unsubscribe from the browsing view's OnClosed event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ExtensionMethods;

public class StaticViewTargeting
{
	public Ability ability;
    private bool isDivision;
	public StaticViewTargeting(Ability ability)
	{
		this.ability = ability;
        isDivision = ability.targetContainers.Contains(ContainerType.DIVISION);

		ShowCards();
        GameController.instance.browsingView.OnClosed += HandleOnClosed;
        InGameUI.instance.ShowDivisionOverlay(true);
        InGameUI.instance.EnableDivisionPanel(false, 0.3f);
    }

    private void ShowCards()
    {
        Vector3 scale = new Vector3(0.33333334f, 0.33333334f, 0.33333334f);
        var cameraTransform = GameController.instance.gameCamera.transform;
        var cardRotation = Quaternion.Euler(-90, 0, 0);

        List<Division> targetDivisions = new List<Division>();
        // A division is added once, as soon as any card in its trash can be targeted.
        if(!isDivision)
        {
            foreach(var division in Game.instance.divisions)
            {
                foreach(Card c in division.deck.trash)
                {
                    if(ability.CanTarget(c))
                    {
                        targetDivisions.Add(division);
                        break;
                    }
                }
            }
        }
        else
        {
            targetDivisions = Game.instance.divisions;
        }

        if(targetDivisions.Count == 0)
        {
            // Fall back to the owner's division
            targetDivisions.Add(ability.card.owner);
        }
        

        float lastIndex = targetDivisions.Count -1;
        // The step centres the row. With 3 divisions it is 1, so x comes out as -33.3, 0 and 33.3.
        float step = lastIndex * 0.5f;
        for(int i = 0; i<targetDivisions.Count; i++)
        {
            Division d = targetDivisions[i];
            var pos = new Vector3((i - step) * 100 * 0.33333334f, (isDivision ? 10 : 20), 92);

            if (d.view.IsZoomed)
            {
                d.view.FullZoomOut(false);
            }

            CardView.EndCastingAnimations(d.view);
            GameController.instance.StartCoroutine(d.view.containerView.DoMoveTransform(0.5f, pos, cardRotation, cameraTransform, scale));
            if (!isDivision)
            {
                // Trash cards sit 25 below their division. Each card steps z by -0.1, so no two
                // cards share a depth.
                pos.y -= 25;
                foreach(Card card in d.deck.trash)
                {
                    if(!card || !card.view)
                    {
                        continue;
                    }

                    pos.z -= 0.1f;
                    card.view.MoveTo(0.5f, pos, cardRotation, cameraTransform, scale);
                }
            }
        }
    }

    /// <summary>
    /// When the browsing view closes, the trash cards are laid out again in front of the camera.
    /// </summary>
    void HandleOnClosed(ContainerBrowserView sender)
    {
        if(!isDivision)
        {
            ShowCards();
        }
    }
    
    public void Close()
    {
        List<Division> divisions = Game.soloPlay ? Game.instance.divisions : GameController.instance.relativeOrderDivisions;
        for (int i = 0; i < divisions.Count; i++)
        {
            Division d = divisions[i];
            // The active division returns to the current-division holder and every other division
            // to the holder at its index. The list depends on solo play, so indices line up with
            // that ordering.
            d.container.view.MoveTransform(0.5f, Vector3.zero, Quaternion.identity, d == Division.activeDivision ? GameController.instance.currentDivisionHolder : GameController.instance.divisionHolders[i], Vector3.one);
            if(isDivision)
            {
                continue;
            }
            foreach(Card c in divisions[i].deck.trash)
            {
                if (c && c.view)
                {
                    // Trash cards are only moved here in non-division mode, matching ShowCards.
                    c.view.MoveToContainer(false);
                }
            }
        }

        GameController.instance.browsingView.OnClosed -= HandleOnClosed;
        InGameUI.instance.ShowDivisionOverlay(false);
        InGameUI.instance.EnableDivisionPanel(true, 0.3f);
    }
}
