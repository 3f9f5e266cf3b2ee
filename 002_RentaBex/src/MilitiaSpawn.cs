/*
 * When triggered, the master client creates a militia card as a networked scene object at a fixed
 * position and adds it to this card's owner's hand.
 */
using UnityEngine;

public class MilitiaSpawn : TriggeredAbility {
    public override void Resolve(Card[] targets, int optionalParameter) {
        base.Resolve(targets, optionalParameter);

        if (PhotonNetwork.isMasterClient) {

            Vector3 p = new Vector3(0, 0, 400);
            GameObject go = PhotonNetwork.InstantiateSceneObject(Card.PathForID(CardID.MILITIA), p, Quaternion.identity, 0, null);

            Card c = go.GetComponent<Card>();
            card.owner.hand.AddCard(c);
        }
    }
}
