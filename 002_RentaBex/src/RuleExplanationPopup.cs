// The popup that shows one RuleExplanation at a time; it is hidden while none is shown.
using UnityEngine;
using UnityEngine.UI;

public class RuleExplanationPopup : MonoBehaviour
{
	public static RuleExplanationPopup instance;
	public Text textLabel;

	Vector3 basePosition;

	/// <summary>The explanation shown, or null.</summary>
	public RuleExplanation Current { get; private set; }

	void Awake()
	{
		instance = this;
		basePosition = transform.localPosition;
		gameObject.SetActive(false);
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	public void Show(RuleExplanation explanation)
	{
		Current = explanation;
		textLabel.text = explanation.explanation;
		gameObject.SetActive(true);
	}

	/// <summary>Hides the popup (also its close button's action).</summary>
	public void Close()
	{
		Current = null;
		gameObject.SetActive(false);
	}

	/// <summary>Shifts the popup from its place in the layout, e.g. below another panel.</summary>
	public void OffsetPosition(Vector3 offset)
	{
		transform.localPosition = basePosition + offset;
	}
}
