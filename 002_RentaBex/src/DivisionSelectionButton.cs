/*
 * A toggle button for one division card. A click flips selected, which swaps the button's sprites
 * so that the selected state keeps the pressed look. Pressing shows a zoomed division view, which
 * is destroyed on release, when the pointer leaves, or when another press starts. The zoomed view
 * is static, so these buttons share a single slot for it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DivisionSelectionButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler, IDragHandler
{
    public Button button;

    public Image icon, selectionGlow;

    public Text buttonTitle;

    public Image backgroundImage;

    private bool _selected = false;

    private Sprite originalSprite;

    private Division _division;

    protected static CardView zoomedView;

    void Awake()
    {
        button.onClick.AddListener(Toggle);
        button.navigation = new Navigation() { mode = Navigation.Mode.None };
        // The highlighted sprite is captured before any swap so that deselecting can restore it.
        originalSprite = button.spriteState.highlightedSprite;
    }

    void OnEnable()
    {

    }

    void Toggle()
    {
        selected = !selected;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Removes a view left over from an earlier press before a new one is shown.
        if (zoomedView)
        {
            Destroy(zoomedView.gameObject);
            zoomedView = null;
        }

        if (division)
        {
            zoomedView = DivisionView.InstaZoom(division);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (zoomedView)
        {
            Destroy(zoomedView.gameObject);
            zoomedView = null;
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (zoomedView)
        {
            Destroy(zoomedView.gameObject);
            zoomedView = null;
        }
    }

    public void OnDrag(PointerEventData eventData)
    {

    }

    public bool selected
    {
        get { return _selected; }
        // Tracing the setter with image sprite N and pressed sprite P: setting it true shows P and
        // stores N as the pressed sprite; setting it false then shows N and stores P again.
        // Setting the current value again only updates the highlighted sprite.
        set
        {
            // weird sprite swap because Unity don't know how to not ignore duplicate sprites and modify when mixed

            Sprite normalSprite = button.image.sprite;
            SpriteState buttonSpriteState = button.spriteState;
            buttonSpriteState.highlightedSprite = (value ? buttonSpriteState.pressedSprite : originalSprite);
            if (value != selected)
            {
                button.image.sprite = buttonSpriteState.pressedSprite;
                buttonSpriteState.pressedSprite = normalSprite;
                button.spriteState = buttonSpriteState;
            }
            _selected = value;
        }
    }

    public bool interactable
    {
        // Reads the Button on this GameObject, not necessarily the button field.
        get { return GetComponent<Button>().interactable; }
        set { GetComponent<Button>().interactable = value; }
    }

    public Division division
    {
        get { return _division; }
        set
        {
            _division = value;
            // Setting a null division throws here, at the title lookup.
            buttonTitle.text = _division.title.ToUpper();
            icon.sprite = _division.squareIcon;
            backgroundImage.color = division.color;
        }
    }
}
