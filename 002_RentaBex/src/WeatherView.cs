/*
 * Card view for weather cards. Its front material comes from CardFrameManager by card id, and its
 * centre art is loaded from Resources. A full zoom parents the view to the game camera at screen
 * centre, and a hover zoom places it at a side position chosen by the mouse. The prefab is loaded
 * once and kept in a static field shared by all instances.
 */
using UnityEngine;
using ExtensionMethods;

public class WeatherView : CardView
    {
    public const string cardViewPath = "WeatherView";

    private static CardView cardViewPrefab;

    public Renderer cardRenderer;

    #region Static Methods
    /// <summary>
    /// Loads lazily on first use; Unity's object test also reloads the prefab if the cached one was
    /// destroyed.
    /// </summary>
    static public CardView CardViewPrefab
        {
        get
            {
            if (!cardViewPrefab)
                {
                cardViewPrefab = Resources.Load<CardView>(cardViewPath);
                }

            return cardViewPrefab;
            }
        }
    #endregion

    #region CardViewMethods
    public override void GenerateView()
        {
        cardFront.material = CardFrameManager.instance.GetMaterial(card.id);
        }

    public override void SetupView(bool force = false)
        {
        cardFront.material = CardFrameManager.instance.GetMaterial(card.id);
        }

    protected override Sprite CenterPiece()
        {
        // The art path is "CardArt/", the folder given by Card.FolderForID, and the id's enum
        // name; a missing sprite logs a warning and returns null.
        string path = "CardArt/" + Card.FolderForID(card.id) + card.id.ToString();
        Sprite sprite = Resources.Load<Sprite>(path);

        if(!sprite)
            Debug.LogWarning("CenterPiece missing for path: " + path);

        return sprite;
        }
    #endregion

    /// <summary>
    /// The empty override means the base class FixedUpdate does nothing for weather views.
    /// </summary>
    protected override void FixedUpdate()
        {
        }

    #region Properties

    public override Card Card
        {
        get
            {
            return base.Card;
            }
        set
            {
            base.Card = value;
            }
        }

    public override Renderer renderer
        {
        get
            {
            return cardRenderer;
            }
        }
    #endregion

    #region ZoomMethods

    /// <summary>
    /// Stops any move and zoom coroutines first, so two animations never drive the transform
    /// together.
    /// </summary>
    public override CardView FullZoom(bool instantly = false)
        {
        if (movementCorot != null)
            StopCoroutine(movementCorot);
        movementCorot = null;

        if (zoomCoRot != null)
            {
            StopCoroutine(zoomCoRot);
            zoomCoRot = null;
            }

        zoomed = true;
        Camera camera = GameController.instance.gameCamera.GetComponent<Camera>();
        // Aims at the screen centre, 60 units in front of the camera, and converts the point to
        // camera-local space because the view is parented to the camera.
        Vector3 pos = new Vector3();
        pos.z = 60;
        pos.x = Screen.width * 0.5f;
        pos.y = Screen.height * 0.5f;
        Vector3 newPos = camera.ScreenToWorldPoint(pos);
        Quaternion newRot = Quaternion.Euler(-90, 0, 0);

        newPos = camera.transform.InverseTransformPoint(newPos);

        transform.parent = camera.transform;
        transform.localRotation = newRot;

        // Cancels the camera's scale, so with a parent scale of 2 the view is animated to a local
        // scale of 0.5.
        float scale = 1 / transform.parent.localScale.x;
        Vector3 toScale = new Vector3(scale, scale, scale);

        if (!instantly)
            zoomCoRot = StartCoroutine(this.DoMoveTransform(translationTime, newPos, newRot, camera.transform, toScale));
        else
            {
            transform.parent = camera.transform;
            transform.localPosition = newPos;
            transform.localRotation = newRot;
            }

        return this;
        }

    public override void FullZoomOut(bool instantly)
        {
        if (zoomCoRot != null)
            {
            StopCoroutine(zoomCoRot);
            zoomCoRot = null;
            }

        // Sends the view back to its container's position, then clears zoomed so hover zoom works
        // again.
        MoveToContainer(instantly);
        zoomed = false;
        }

    public override CardView Zoom(Camera camera, CardView cardViewPrefab)
        {
        // Hover zoom is refused with null while the view is fully zoomed; otherwise the view's own
        // prefab is passed to the base class in place of the argument.
        if(zoomed)
            {
            return null;
            }
        return base.Zoom(camera, CardViewPrefab);
        }

    protected override Vector3 ZoomedWorldPosition(Camera camera, Vector3 originalPosition)
        {
        Vector3 alignedScreenPosition = camera.WorldToScreenPoint(originalPosition);
        // With the mouse on the right half of the screen, x is set to 40% of the screen width; z
        // 90 places the view 90 units in front of the camera.
        alignedScreenPosition.x = Input.mousePosition.x > Screen.width * .5f ? Screen.width * 0.4f : Screen.width * translationTime;
        alignedScreenPosition.z = 90;
        alignedScreenPosition.y = Screen.height * 0.5f;

        return camera.ScreenToWorldPoint(alignedScreenPosition);
        }
    #endregion
    }
