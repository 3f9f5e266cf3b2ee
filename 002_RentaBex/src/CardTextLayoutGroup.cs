// The rules text and flavour text block of a card face, with the polygon mask that shapes it.
using TMPro;
using UnityEngine;

public class CardTextLayoutGroup : MonoBehaviour
{
	public TextMeshProUGUI cardTextLabel;
	public TextMeshProUGUI flavorTextLabel;
	public PolygonMask mask;

	string cardText = string.Empty;
	string flavorText = string.Empty;

	public string CardText { set { cardText = value ?? string.Empty; } }
	/// <summary>Flavour text for the next Arrange only; none is shown unless set again.</summary>
	public string FlavorText { set { flavorText = value ?? string.Empty; } }

	/// <summary>Puts the texts on their labels; the flavour label shows only with flavour text.</summary>
	public void Arrange()
	{
		cardTextLabel.text = cardText;
		flavorTextLabel.text = flavorText;
		flavorTextLabel.gameObject.SetActive(flavorText.Length > 0);
		flavorText = string.Empty;
	}
}
