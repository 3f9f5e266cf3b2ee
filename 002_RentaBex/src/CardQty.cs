// A card id and how many copies of it (an expansion's weather cards).
[System.Serializable]
public class CardQty
{
	public CardID id;
	public int quantity;
}
