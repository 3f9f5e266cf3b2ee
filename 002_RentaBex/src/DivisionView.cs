/*
 * Card view for a division card, whose abilities are matched by index to colliders, overlay images
 * and used-up tokens. Each physics step outside BRAWL it refreshes the glow and tokens, and while
 * any ability can be played a coroutine pulses the overlays. It offers a full zoom to screen
 * centre, a cast move to the upper right and a standalone copy shown beside the mouse. The Card
 * setter caches the Division that FixedUpdate, SetupView and the pulse read, so it must be
 * assigned before those run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ExtensionMethods;

public class DivisionView : CardView {

    public const string cardViewPath = "DivisionView";
    private static CardView cardViewPrefab;
    protected Division division; // Control de la division.

    public List<Collider> abilityColliders = new List<Collider>(); // Control de los colliders de las alas y la cola para las habilidades.
    public List<Image> abilityOverlays = new List<Image>();
    public List<Image> abilityTokens = new List<Image>();//Tokens de las habilidades

    public Renderer cardRenderer; //Renderer de la carta

    
    private IEnumerator glowCorot;  // COR de la división --> Cambiar le color de las habilidades.

    /// <summary>
    /// Loaded from Resources on first use and kept in the static field for later calls.
    /// </summary>
    public static CardView CardViewPrefab { get {
        if(!cardViewPrefab)
            cardViewPrefab = UnityEngine.Resources.Load<CardView>(cardViewPath);
        return cardViewPrefab;
    } }
    
    protected override void FixedUpdate() {
        if(Game.currentPhase == GamePhase.BRAWL)
            return;
        CheckGlowStatus();
        // Stops at the shorter of the token list and the ability array. A token shows only when
        // its ability exists and is Exhausted; a missing ability hides it.
        for(int i = 0; i < abilityTokens.Count; i++) {
            if(i >= division.activeAbilities.Length)
                break;
            UnityEngine.UI.Image token = abilityTokens[i];
            if(division.activeAbilities[i] && division.activeAbilities[i].Exhausted) // Si la habilidad esta existe y se ha usado, se muestra el tokenfrio, de lo contrario no se muestra.
                token.enabled = true;
            else
                token.enabled = false;
        }
    }

    //Habilida por el collider de una propia division.
    public override Ability AbilityForCollider(Collider c) {
        // The collider's position in abilityColliders is the ability index. An unknown collider
        // (-1) or an index past the ability array is logged with the division id, collider name,
        // index and count, and gives null; for example, index 2 with two abilities.
        int index = abilityColliders.IndexOf(c);
        if(index < 0 || index >= division.activeAbilities.Length) {
            var e = new System.Exception(string.Format("No ability fround for {0}-{1} [index {2} of {3}]", division.id, c.name, index, division.activeAbilities.Length));
            Debug.LogException(e);
            return null;
        }
        return division.activeAbilities[index];
    }

    public override CardView FullZoom(bool instantly = false) {
        // Running movement and zoom coroutines are stopped first so they cannot keep moving the
        // view against the new target.
        if(movementCorot != null)
            this.StopCoroutine(movementCorot);
        movementCorot = null;

        if(zoomCoRot != null) {
            this.StopCoroutine(zoomCoRot);
            zoomCoRot = null;
        }

        zoomed = true;

        Camera cam = GameController.instance.gameCamera.GetComponent<Camera>();

        Vector3 screenPos;
        // z is the distance in front of the camera for ScreenToWorldPoint, so the target is the
        // screen centre 60 units deep.
        screenPos.z = 60f;
        screenPos.x = Screen.width * 0.5f;
        screenPos.y = Screen.height * 0.5f;
        Vector3 finalPosition = cam.ScreenToWorldPoint(screenPos);
        Quaternion finalRotation = Quaternion.Euler(-90f, 0f, 0f);

        // Converted to camera-local space because the view is reparented to the camera and moved
        // in local coordinates.
        finalPosition = cam.transform.InverseTransformPoint(finalPosition);

        //change scale to keep original size whatever the parent scale is
        this.transform.parent = cam.transform;
        this.transform.localRotation = finalRotation;
        
        // Uses the inverse of the camera's local x scale; with a camera localScale.x of 2, the
        // card's scale becomes 0.5.
        float scaleForMinScale = 1 / this.transform.parent.localScale.x;
        Vector3 finalScale = new Vector3(scaleForMinScale, scaleForMinScale, scaleForMinScale);
        
        if (instantly == false)
            zoomCoRot = StartCoroutine(this.DoMoveTransform(translationTime, finalPosition, finalRotation, cam.transform, finalScale));
        else
        {
            this.transform.parent = cam.transform;
            this.transform.localPosition = finalPosition;
            this.transform.localRotation = finalRotation;
        }
        
        // Layer 13 while zoomed, restored to 8 by FullZoomOut.
        ChangeGlowLayer(13);
        
        return this;
    }

    public override void FullZoomOut(bool instantly) {
        if(zoomCoRot != null) {
            this.StopCoroutine(zoomCoRot);
            zoomCoRot = null;
        }

        MoveToContainer(instantly);
        zoomed = false;
        ChangeGlowLayer(8);
    }
    
    public override CardView Zoom(Camera camera, CardView cardViewPrefab) {
        // Returns null while fully zoomed. Otherwise it always passes this class's CardViewPrefab
        // instead of the argument.
        if(zoomed)
            return null;
        return base.Zoom(camera, CardViewPrefab);
    }

    //Actualiza la habilidad que se estaba por usar despues de las propias divisiones.
    protected override void CheckGlowStatus() {
        // When a target is being chosen, the pulse is off: Targeted if the card is already a
        // chosen target, Playable if it can be targeted, otherwise None. With no targeting, the
        // first playable ability turns on the Ability glow and pulse and returns; if none is
        // playable, both are cleared.
        var targeting = GameController.targetingAbility;
        if(targeting) {
            GlowText(false);
            if(targeting.CanTarget(card)) {
                if(targeting.targets != null && targeting.targets.Contains(card))
                    CurrentGlow = CardView.GlowType.Targeted;
                else
                    CurrentGlow = CardView.GlowType.Playable;
            } else {
                CurrentGlow = CardView.GlowType.None;
            }
        } else {
            foreach(Ability a in this.division.activeAbilities) { //Preguntamos por la habilidad activa en las del turno y la que no esta vacia y esta disponible la mostramos, y la guardamos para usarla a continuacion
                if(!a)
                    continue;
                if(a.CanBePlayed) {
                    CurrentGlow = CardView.GlowType.Ability;
                    GlowText(true);
                    return;
                }
            }
            CurrentGlow = CardView.GlowType.None;
            GlowText(false);
        }
    }

    //Vuelve a tomar el color que tiene cada ala y cola de la division para mostrarlo en pantalla.
    void GlowText(bool glow) {
        if(glow) {
            // Starting only when no pulse is running keeps the per-step calls from stacking
            // coroutines; switching off also clears every overlay.
            if(glowCorot == null) {
                glowCorot = this.PulseAbilityTexts();
                StartCoroutine(glowCorot);
            }
        } else {
            if(glowCorot != null) {
                this.StopCoroutine(glowCorot);
                glowCorot = null;
            }
            for(int i = 0; i < abilityOverlays.Count; i++) {
                abilityOverlays[i].color = Color.clear;
            }
        }
    }

    //Cambia el color de cada ala y cola de la division cuando es activada alguna habilidad.
    private IEnumerator PulseAbilityTexts() {
        Color startColor = Color.clear;
        while(true) {
            // t = 1 − |sin(1.5·time)| runs from 0 to 1 about every 2.09 s and peaks when the sine
            // crosses zero. Real time is used, so Time.timeScale does not affect it.
            float t = 1 - Mathf.Abs(Mathf.Sin(Time.realtimeSinceStartup * 1.5f));
            for(int i = 0; i < abilityOverlays.Count; i++) {
                if(i >= division.activeAbilities.Length)
                    break;
                var overlay = abilityOverlays[i];
                if(division.activeAbilities[i] && division.activeAbilities[i].CanBePlayed) {
                    overlay.color = Color.Lerp(startColor, abilityPulseColor, t);
                } else {
                    overlay.color = startColor;
                }
            }
            yield return null;
        }
    }
    
    public override Renderer renderer { 
        get { return cardRenderer; }
    }

    /// <summary>
    /// Moves the card 300 units deep to 90% of the screen width and 80% of the height (upper
    /// right), in camera-local space at 2/3 scale, and waits for the move to finish.
    /// </summary>
    protected override IEnumerator CastAnimation() {
        if(movementCorot != null)
            this.StopCoroutine(movementCorot);

        Camera gameCamera = GameController.instance.gameCamera.GetComponent<Camera>();

        Vector3 screenPos;
        screenPos.z = 300f;
        screenPos.x = Screen.width * 0.9f;
        screenPos.y = Screen.height * 0.8f;
        Vector3 destination = gameCamera.ScreenToWorldPoint(screenPos);
        Quaternion targetRotation = Quaternion.Euler(-90f, 0f, 0f);

        destination = gameCamera.transform.InverseTransformPoint(destination);

        yield return StartCoroutine(this.DoMoveTransform(translationTime, destination, targetRotation, gameCamera.transform, Vector3.one * 0.6666667f));
    }

    public override void SetupView(bool force = false) {
        // Colliders are only switched off for missing abilities; ones already disabled are not
        // re-enabled here.
        cardFront.material = CardFrameManager.instance.GetMaterial(card.id);
        for(int i = 0; i < abilityColliders.Count; i++) {
            if(division.activeAbilities.Length <= i || !division.activeAbilities[i])
                abilityColliders[i].enabled = false;
        }
        FixAbilitiesColliders();
    }

    /// <summary>
    /// Alpha is 50/255, about 0.2, so overlays stay translucent even at the peak of the pulse.
    /// </summary>
    static Color abilityPulseColor = new Color(241f / 255f, 0f, 1f, 50f / 255f);//Color con el que se pinta el fondo de las alas y cola de la division cuando hay una habilidad activada.
    
    protected override Sprite CenterPiece() {
        // A missing sprite logs the path and returns null.
        string resPath = "CardArt/" + global::Card.FolderForID(card.id) + card.id.ToString();
        Sprite sprite = UnityEngine.Resources.Load<Sprite>(resPath);
        if(!sprite)
            Debug.LogWarning("CenterPiece missing for path: " + resPath);
        return sprite;
    }

    public override Card Card {
        get { return base.Card; }
        set {
            // Cached with an as-cast, so a card that is not a Division leaves division null.
            division = value as Division;
            base.Card = value;
        }
    }

    protected override void OnDisable() {
        base.OnDisable();
        // Overlays are cleared only when a pulse was running, up to the number of abilities.
        if(glowCorot != null) {
            this.StopCoroutine(glowCorot);
            glowCorot = null;
            for(int i = 0; i < abilityOverlays.Count; i++) {
                if(i >= division.activeAbilities.Length)
                    break;
                var overlay = abilityOverlays[i];
                overlay.color = Color.clear;
            }
        }
    }

    //Mostrar instantanemente la division al seleccionarla.
    public static CardView InstaZoom(Card card) {
        // Falls back to the object named MenuCam when there is no main camera. Each call builds a
        // new instance from Resources that is non-interactive, faces the camera tilted −90° on x,
        // and is parented to the camera with its world position kept.
        Camera wholeScreen = Camera.main;
        if(!wholeScreen)
            wholeScreen = GameObject.Find("MenuCam").GetComponent<Camera>();
        Vector3 mouseWorldPosition = wholeScreen.ScreenToWorldPoint(Input.mousePosition);

        DivisionView view = Object.Instantiate<DivisionView>(UnityEngine.Resources.Load<DivisionView>(cardViewPath), Vector3.zero, Quaternion.identity);
        view.Card = card;
        view.interactable = false;
        view.transform.rotation = wholeScreen.transform.rotation;
        view.transform.Rotate(new Vector3(-90f,0f,0f));
        view.transform.position = view.InstaZoomPosition(wholeScreen, mouseWorldPosition);
        view.transform.SetParent(wholeScreen.transform,true);
        return view;
    }

    private Vector3 InstaZoomPosition(Camera camera, Vector3 originalPosition) {
        Vector3 screenPos = camera.WorldToScreenPoint(originalPosition);
        Vector3 mousePos = Input.mousePosition;

        // Places the card on the half of the screen opposite the mouse. A mouse in the right half
        // puts it at 0.3 of the width, otherwise 0.7. Because screen y starts at the bottom, a
        // mouse in the lower half puts it at 0.7 of the height, otherwise 0.3; depth is 90.
        screenPos.x = mousePos.x > Screen.width * 0.5f? Screen.width * 0.3f : Screen.width * 0.7f;
        screenPos.z = 90;
        screenPos.y = mousePos.y < Screen.height * 0.5f? Screen.height * 0.7f : Screen.height * 0.3f;

        return camera.ScreenToWorldPoint(screenPos);
    }

    protected override Vector3 ZoomedWorldPosition(Camera camera, Vector3 originalPosition) {
        Vector3 screenPos = camera.WorldToScreenPoint(originalPosition);
        // A mouse in the right half gives 0.4 of the screen width; otherwise the width is
        // multiplied by translationTime. Height is centred and depth is 90.
        screenPos.x = Input.mousePosition.x > Screen.width * 0.5f? Screen.width * 0.4f : Screen.width * translationTime;
        screenPos.z = 90;
        screenPos.y = Screen.height * 0.5f;

        return camera.ScreenToWorldPoint(screenPos);
    }

    /// <summary>
    /// Runs only for Dreadmire divisions. For indices 2, 1 and 0 it sets the overlay's layout min
    /// width and the box collider's x size to abilitiesHeight[i]. This needs three overlays, three
    /// BoxColliders and three heights; overlays without a LayoutElement are skipped.
    /// </summary>
    private void FixAbilitiesColliders() {
        if(!division)
            return;
        if(!division.id.IsDreadmire())
            return;
        for(int i = 2; i >= 0; i--) {
            var el = abilityOverlays[i].GetComponent<LayoutElement>();
            if(!el)
                continue;
            float w = division.abilitiesHeight[i];
            el.minWidth = w;
            var box = abilityColliders[i] as BoxCollider;
            var size = box.size;
            size.x = w;
            box.size = size;
        }
    }
}
