/*
 * Shows one Card as a 3D card with UI labels, keeps its numbers and glow current every physics
 * step, and animates it between container views, zooms, the casting row, reveals, attacks and
 * damage popups. Setting Card builds the face through SetupView, and FixedUpdate then refreshes
 * labels and glow for as long as a card is set. Moves run through one tracked coroutine handle,
 * movementCorot, so each new move stops the previous one; at the end of a move the view snaps to
 * its target and calls CardViewArrived on its container view. Every view shares static state: the
 * lazily loaded prefab, a single zoom clone, the list of views in the casting row, the glow
 * materials and the global glow alpha.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using ExtensionMethods;

/// <summary>
/// In the Unity editor, clicking any child object in the Scene view selects this object instead.
/// </summary>
[SelectionBase()]
public class CardView : MonoBehaviour
{
	/// <summary>
	/// Parent for pooled damage popups in AnimateDamage; Enabled shows and hides it together with
	/// the renderer.
	/// </summary>
	public Canvas canvas;
	/// <summary>
	/// AnimateAttack moves this to the left or right side of the card before attackPrefab fires
	/// from it.
	/// </summary>
	public Transform muzzleTransform;
		
	public Text titleLabel;
	public TextMeshPro costLabel;
	public TextMeshProUGUI cardTextLabel;
	public TextMeshProUGUI flavorTextLabel;
	public CardTextLayoutGroup cardTextGroup;
	public TextMeshPro powerLabel;
	public TextMeshPro hpLabel;
	/// <summary>
	/// Fallback popup used when the DamageFX prefab cannot be loaded. Awake records its anchored
	/// position, and every damage popup starts from that point.
	/// </summary>
	public Text damageLabel;
	
	public Image armorSymbol;
	public TextMeshPro preventionLabel;

	public Image imgGlow;
	public Renderer glowRenderer;
	/// <summary>
	/// In the default SetupView path this receives the pre-generated face material for the card id.
	/// </summary>
	public MeshRenderer cardFront;
	public Image cardFrame;
	
	public Image centerpiece;
	public Image xenoCostPanel;
	public Image noCostImage;
	public Image powerPanel;
	public Image hpPanel;
	public Image bossSymbol;
	public Image abilityToken;
	public Text oreLabel;
    public Sprite troopFrame;
	public Sprite hiveFrame;
    public Sprite broodFrame;
    public Sprite oreFrame;
    public Sprite itemFrame;
	/// <summary>
	/// traitImages is indexed by a trait's position on the item and traitSprites by the trait's
	/// enum value. GenerateView needs at least as many traitImages as the item has traits.
	/// </summary>
	public Image[] traitImages;
    public Sprite[] traitSprites;

	/// <summary>
	/// ToggleStaticElements switches all of these together: off when the pre-generated face is
	/// used, on when the face is built from parts.
	/// </summary>
	public GameObject[] staticElements; 
	protected Card card;
	/// <summary>
	/// The HP label uses hpColor when currentHP equals hp and damagedColor otherwise.
	/// </summary>
	private static Color hpColor = new Color(89f / 255, 184f / 255, 85f / 255);
	private static Color damagedColor = new Color(196f / 255, 35f / 255, 45f / 255);
	
	/// <summary>
	/// Duration in seconds of moves, reveals and zoom flights.
	/// </summary>
	public const float translationTime = 0.6f;
	/// <summary>
	/// AddDelay adds to this. AnimateMovement counts it down before it starts and then resets it to
	/// zero.
	/// </summary>
	protected float animationDelay;
	protected Vector3 originalDamagePosition;
	
	private static CardView draggedCard;
	
	private static CardView cardViewPrefab;
	public const string cardViewPath = "CardView";
	/// <summary>
	/// Loaded from Resources on first access and cached. InstantiateView fills the same field.
	/// </summary>
	public static CardView CardViewPrefab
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

	/// <summary>
	/// Static, so only one zoom clone exists across all views; FullZoom and Zoom destroy the
	/// previous clone before they create a new one.
	/// </summary>
	protected static CardView clone; // the card that we may clone to zoom in on something
	
	protected Animator animator;
	public const int CardLayer = 8;
	/// <summary>
	/// FullZoom moves the clone's glow object to this layer.
	/// </summary>
	public const int GlowZoomLayer = 13;
	/// <summary>
	/// AnimateAttack flips the sign of this offset to match the attack direction.
	/// </summary>
	public const float muzzleTransformXOffset = 23f;
	/// <summary>
	/// Depth step between views stacked by Attach.
	/// </summary>
	public const float cardSpacing = 14f;
	public const string frameBasePath = "CardFrames/";
	/// <summary>
	/// AnimateAttack compares the animator's current shortNameHash with these, so they must match
	/// the state names in the controller.
	/// </summary>
	private static int attackLeftHash = Animator.StringToHash("CardAttackLeft");
	private static int attackRightHash = Animator.StringToHash("CardAttackRight");

	/// <summary>
	/// Records the damage label's resting position before any popup moves it. The animator stays
	/// off except while AnimateAttack runs, which enables it and disables it again at the end.
	/// </summary>
	virtual protected void Awake()
	{
		CurrentGlow = GlowType.None;
		if (damageLabel)
		{
			originalDamagePosition = damageLabel.rectTransform.anchoredPosition;
		}
		animator = GetComponent<Animator>();
		if (animator)
		{
			animator.enabled = false;
		}
	}

	/// <summary>
	/// Ignores the collider and always returns the card's active ability. It is virtual so
	/// subclasses can map colliders to abilities.
	/// </summary>
	public virtual Ability AbilityForCollider(Collider c)
	{
		return card.activeAbility;
	}
	
	/// <summary>
	/// Does nothing until a card is set; then it refreshes labels before glow.
	/// </summary>
	virtual protected void FixedUpdate()
	{
		if (!this.enabled)
		{
			Debug.Log("FixedUpdate is running when not enabled, wtf");
		}
		if (!this.card) {
			return;
		}

		UpdateCardView();
		CheckGlowStatus();	
	}
	
	/// <summary>
	/// Writes live stats over the face. Cost is clamped at zero, so a cost of -2 shows "0". Damage
	/// prevention takes precedence over armor: prevention 2 with armor 3 shows "2", and prevention
	/// 0 with armor 3 shows "3". With neither, the symbol and label are hidden.
	/// </summary>
	protected virtual void UpdateCardView()
	{
		powerLabel.text = card.PowerString;
		hpLabel.text = card.HPString;
        costLabel.text = Mathf.Max(0, card.cost).ToString();
		
		if (card.currentHP != card.hp)
		{
			hpLabel.color = damagedColor;
		}
		else
		{
			hpLabel.color = hpColor;
		}

        if (card.DmgPrevention > 0 || card.armorValue > 0)
        {
            armorSymbol.gameObject.SetActive(true);
            preventionLabel.gameObject.SetActive(true);

            if (card.DmgPrevention > 0)
            {
                preventionLabel.text = card.DmgPrevention.ToString();
            }
            else
            {
                preventionLabel.text = card.armorValue.ToString();
            }
        }
        else
        {
            armorSymbol.gameObject.SetActive(false);
            preventionLabel.gameObject.SetActive(false);
        }

		// The token is shown only while the active ability exists and is exhausted.
		abilityToken.enabled = card.activeAbility && card.activeAbility.Exhausted;
	}
	
	/// <summary>
	/// The colour PulseText blends toward.
	/// </summary>
	protected static UnityEngine.Color playableColor = new Color(0, 1, 0, (float) 1);
	
	/// <summary>
	/// Chooses the glow in priority order. An ability that is currently targeting overrides
	/// everything: a card it can target glows Targeted if already chosen and Playable otherwise,
	/// the card that owns the ability glows Casting, and any other card has no glow. With no
	/// targeting, a playable card glows Acquirable in the store and Playable elsewhere. Otherwise a
	/// playable ability gives Ability, and everything else gives None.
	/// </summary>
	protected virtual void CheckGlowStatus()
	{
		// Shared global alpha. GlowMaterial limits this to one update per frame, however many
		// views call it.
		GlowMaterial.UpdateAlpha();

        Ability tAbility = GameController.targetingAbility;
		if (tAbility)
	    {
            if (tAbility.CanTarget(card))
			{
                if (tAbility.targets != null && tAbility.targets.Contains(card))
				{
                    CurrentGlow = GlowType.Targeted;
				}
				else
				{
        	        CurrentGlow = GlowType.Playable;
				}
			}
			else if (tAbility == card.activeAbility)
			{
        	    CurrentGlow = GlowType.Casting;
			}
			else
			{
				CurrentGlow = GlowType.None;
			}
	    }
        else if (CanPlay)
        {
            if (card.container && card.container.type == ContainerType.STORE) {
				CurrentGlow = GlowType.Acquirable;
			} else
			{
                CurrentGlow = GlowType.Playable;
			}
        }
        else if (card.activeAbility && card.activeAbility.CanBePlayed)
        {
            CurrentGlow = GlowType.Ability;
        }
        else
        {
            CurrentGlow = GlowType.None;
        }
	}

	/// <summary>
	/// Views attached to this one, such as equipped items. Their list position sets their stacking
	/// slot.
	/// </summary>
	private List<CardView> attachedViews = new List<CardView>();
	/// <summary>
	/// Adds each view only once, reparents it, and animates it to a 1-based slot. For example, the
	/// second attached view (index 2) goes to local (0, -1.333, 28), so each further card sits
	/// lower and deeper. Any move already running on the attached view is stopped first.
	/// </summary>
	public void Attach(CardView c)
	{
		if (!attachedViews.Contains(c))
		{
			attachedViews.Add(c);
		}
	
		c.transform.parent = this.transform;		
		int index = attachedViews.IndexOf(c)+1;
		Vector3 destination = new Vector3(0, -index/1.5f, cardSpacing*index);
		Quaternion targetRotation = Quaternion.identity;
		
	    if (c.movementCorot != null)
		{
			c.StopCoroutine(c.movementCorot);
		}
		
		c.movementCorot = c.AnimateMovement(destination, targetRotation, Vector3.one);		
		c.StartCoroutine(c.movementCorot);
	}
	        
	/// <summary>
	/// Only removes the view from the list; it is neither moved nor reparented. Slots of the
	/// remaining views change on their next Attach.
	/// </summary>
	public void DeAttach(CardView c)
	{
		attachedViews.Remove(c);
	}	
	
	public virtual Card Card
	{
		get
		{
			return card;
		}
		// Assigning a non-null card rebuilds the face through SetupView; assigning null only
		// clears the field.
		set
		{
			card = value;
			if (card)
			{
				SetupView();
			}
		}
	}

    /// <summary>
    /// Sets the card without rebuilding the face.
    /// </summary>
    public void SetCard(Card c)
    {
        card = c;
    }
		
	/// <summary>
	/// WaitBeforeMove resets this timer on each call, and only one DoWaitBeforeMove runs at a time,
	/// so a second call replaces the remaining time instead of starting a second wait.
	/// </summary>
	private float waitBeforeMoveTimer;
	private IEnumerator waitBeforeMoveCoroutine;
    private void WaitBeforeMove(float length)
	{
        waitBeforeMoveTimer = length;
		if (waitBeforeMoveCoroutine == null)
		{
            waitBeforeMoveCoroutine = DoWaitBeforeMove();
            StartCoroutine(waitBeforeMoveCoroutine);
		}
	}

    /// <summary>
    /// Polls in 0.25 s steps, so the wait rounds up to a multiple of 0.25. For example, a length of
    /// 1.1 takes 5 steps, or 1.25 s. The timer has already reached zero or below when
    /// MoveToContainer runs, so its early return does not trigger. The handle is cleared last.
    /// </summary>
    private IEnumerator DoWaitBeforeMove()
	{
		while (waitBeforeMoveTimer > 0)
		{
			yield return new WaitForSeconds(0.25f);
			waitBeforeMoveTimer -= 0.25f;
		}
		MoveToContainer();
        castingViews.Remove(this);
		waitBeforeMoveCoroutine = null;
	}

    /// <summary>
    /// Null when the card has no container. The card itself must be set.
    /// </summary>
    public CardContainerView containerView
    {
        get
        {
            if (!card.container) {
                return null;
            }
			return card.container.view;
        }
    }
	
	/// <summary>
	/// A move to the container that was deferred while ability FX play. WaitForFX consumes it and
	/// CombatZoom clears it.
	/// </summary>
	private bool shouldMoveToContainer;
	protected IEnumerator movementCorot;
	/// <summary>
	/// Returns early while a WaitBeforeMove wait is pending, because DoWaitBeforeMove calls this
	/// itself when the wait ends. It also returns early when the view is destroyed or inactive,
	/// since a coroutine cannot start there. While ability FX play, the move is deferred. An
	/// equipped item that is not a clone is stacked on its equipee's view instead.
	/// </summary>
	public void MoveToContainer(bool instantly = false)
	{
        if (waitBeforeMoveTimer > 0 && waitBeforeMoveCoroutine != null) {
            return;
        }

		if (!this || !this.gameObject || !gameObject.activeInHierarchy) {
			return;
		}

		if (abilityFX)
		{
			Debug.Log(this + " MoveToContainer had abilityFX!", this);
			shouldMoveToContainer = true;
			return;
		}

		if (!isClone) {
			if (card.type == CardType.ITEM) {
                ItemCard item = card as ItemCard;
                if (item.equipee)
                {
                    item.equipee.view.Attach(this);
                    return;
                }
			} 
		}

		// Needs card.container to be set, because containerView is dereferenced here. The view is
		// reparented to the container, so destination and scale are local.
		Vector3 destination = containerView.PointForCard(card);
		Vector3 cardScale = containerView.ScaleForCard(card);
		this.transform.parent = containerView.transform;
	    // A revealed card lies face up; a hidden card is turned 180 degrees about z.
	    Quaternion targetRotation = this.Card.revealed ? Quaternion.Euler(0, 0, 0) : Quaternion.Euler(0, 0, 180);

		if (!this.gameObject.activeInHierarchy)
		{
			instantly = true;
		}
        
        // The animated path reports CardViewArrived at the end of AnimateMovement; the instant
        // path reports it right away.
        if (!instantly)
        {
           if(movementCorot != null)
		   {
              StopCoroutine(movementCorot);
           }
           movementCorot = AnimateMovement(destination, targetRotation, cardScale);
            StartCoroutine(movementCorot);
        }
        else
        {
            this.transform.localPosition = destination;
            this.transform.localRotation = targetRotation;
            this.transform.localScale = cardScale;

            if (!isClone && containerView)
            {
                this.containerView.CardViewArrived(this);
            }
        }
	}
	
	/// <summary>
	/// An effect the card is waiting on. While it is set, MoveToContainer is deferred.
	/// </summary>
	private Transform abilityFX;
    // immediately sets the destination. Overwritten by later MoveToContainer, as expected
    public IEnumerator MoveTo(float translationTime, Vector3 destination, Quaternion targetRotation, Transform newParent = null, Vector3? scale = null)
	{
        // The coroutine is already running when it is returned. Storing it in movementCorot lets a
        // later move stop it.
        if (movementCorot != null)
        {
            StopCoroutine(movementCorot);
        }
        
        movementCorot = this.DoMoveTransform(translationTime, destination, targetRotation, newParent, scale);
        StartCoroutine(movementCorot);
		
		return movementCorot;
	}
	
	/// <summary>
	/// Ignores a null effect or an inactive view. A move already under way is stopped and
	/// remembered through shouldMoveToContainer, so the card goes to its container once the effect
	/// ends.
	/// </summary>
	public void WaitForAbilityFX(Transform t)
	{
		if (!t || !this.gameObject.activeInHierarchy)
		{
			return;
		}
		
		if (movementCorot != null)
		{
			shouldMoveToContainer = true;
			StopCoroutine(movementCorot);
			movementCorot = null;
		}
		
		abilityFX = t;
		StartCoroutine(WaitForFX());
	}
	
	/// <summary>
	/// Checks every frame until the effect is destroyed or deactivated, then performs any deferred
	/// move.
	/// </summary>
	private IEnumerator WaitForFX()
	{
		while (abilityFX && abilityFX.gameObject.activeSelf)
		{
			yield return null;
		}
		abilityFX = null;

		if (shouldMoveToContainer)
		{
			shouldMoveToContainer = false;
			MoveToContainer();
		}
	}

	/// <summary>
	/// Handle for the combat or full zoom flight, so EndCombatZoom and FullZoomOut can stop it.
	/// </summary>
	protected Coroutine zoomCoRot;
	/// <summary>
	/// Cancels any deferred move and waits until the current move has cleared movementCorot. It
	/// then flies to a point in front of the camera, x = -30 for fromTheLeft and 30 otherwise,
	/// parented to the camera. Rotating -90 about x faces the camera; a hidden card also turns 180
	/// about y to show its back.
	/// </summary>
	public IEnumerator CombatZoom(bool fromTheLeft)
	{
		shouldMoveToContainer = false;
		while (movementCorot != null)
		{
			yield return null;	
		}
		
	    Vector3 destination = new Vector3(fromTheLeft ? -30 : 30, 5f, 120);
	    Quaternion targetRotation = this.Card.revealed ? Quaternion.Euler(-90, 0, 0) : Quaternion.Euler(-90, 180, 0);
        Camera gameCamera = GameController.instance.gameCamera.GetComponent<Camera>();
        zoomCoRot = StartCoroutine(this.DoMoveTransform(CardView.translationTime, destination, targetRotation, gameCamera.transform));
		yield return zoomCoRot;
	}
	
	/// <summary>
	/// Stops the zoom flight. MoveToContainer then reparents the view and animates it back.
	/// </summary>
	public void EndCombatZoom()
	{
		if (zoomCoRot != null)
		{
			StopCoroutine(zoomCoRot);
			zoomCoRot = null;
		}
		MoveToContainer();
	}

    /// <summary>
    /// fromTheLeft is true when this card's world x is at most the target's. For example, an
    /// attacker at x=-10 and a target at x=20 give -30, so CardAttackRight plays. With no target it
    /// defaults to true and fires at the base HP label. The animation may take up to 0.5 s to start
    /// and up to 3 s to run, and it is skipped when animations are disabled in options.
    /// </summary>
    public IEnumerator AnimateAttack(CardView target)
    {
        bool fromTheLeft = true;
        if (target)
        {
            fromTheLeft = (this.transform.position - target.transform.position).x <= 0;
        }
        
        int animHash = fromTheLeft ? attackRightHash : attackLeftHash;
        if (!Options.disableAnimation.Value)
        {
            animator.enabled = true;
            animator.Play(animHash);

            float timer = 0;
            while (animator.GetCurrentAnimatorStateInfo(0).shortNameHash != animHash)
            {
                timer += Time.deltaTime;
                if (timer > 0.5f)
                {
                    Debug.LogWarning("Animation din't start");
                    break;
                }
                yield return null;
            }

            timer = 0;
            while (animator != null && animator.GetCurrentAnimatorStateInfo(0).shortNameHash == animHash)
            {
                timer += Time.deltaTime;
                if (timer > 3) // sanity check max animation length
                {
                    Debug.LogWarning("Animation took too long");
                    break;
                }
                yield return null;
            }
        }

        if (card.attackPrefab)
        {
            // The muzzle sits at +23 x when attacking toward the right and at -23 otherwise.
            muzzleTransform.localPosition = new Vector3(fromTheLeft ? muzzleTransformXOffset : -muzzleTransformXOffset, 10f, 0);
            if (target)
            {
                card.attackPrefab.Attack(muzzleTransform, target.transform);
            }
            else
            {
                Transform attackPointTransform = InGameUI.instance.baseHPLabel.transform;
                card.attackPrefab.Attack(muzzleTransform, attackPointTransform);
            }
        }

        if (animator)
        {
            animator.enabled = false;
        }
    }

    public bool IsZoomed
    {
        get
        {
            return zoomed;
        }
    }

    /// <summary>
    /// Set by FullZoom and cleared by FullZoomOut.
    /// </summary>
    protected bool zoomed;
	protected bool isClone;
    /// <summary>
    /// Uses the game camera when a GameController exists and the menu camera otherwise. The clone
    /// starts at this view's pose and takes the container's card scale. It flies to the screen
    /// centre at depth 70, first converted to world space and then into camera-local space, because
    /// the clone is parented to the camera. The clone cannot be interacted with and is marked
    /// isClone, so its moves never call CardViewArrived. Returns the clone.
    /// </summary>
    virtual public CardView FullZoom(bool instantly = false)
    {
        Camera cam = null;

        if (GameController.instance) {
            cam = GameController.instance.gameCamera.GetComponent<Camera>();
        }
        else {
            cam = MenuController.instance.menuCam.GetComponent<Camera>();
        }

        if (clone)
        {
            Destroy(clone.gameObject);
        }

        zoomed = true;
        clone = Instantiate<CardView>(CardViewPrefab, this.transform.position, this.transform.rotation);
        if (containerView)
        {
            clone.transform.localScale = containerView.ScaleForCard(this.Card);
        }
        clone.Card = card;
        Vector3 destination;
        destination = new Vector3();
        destination.z = 70f;
        destination.x = Screen.width * 0.5f; 
        destination.y = Screen.height * 0.5f;
        destination = cam.ScreenToWorldPoint(destination);

        Quaternion targetRotation = Quaternion.Euler(-90, 0, 0);
        destination = cam.transform.InverseTransformPoint(destination);
        clone.interactable = false;
        clone.isClone = true;
        
        if (!instantly) {
            clone.zoomCoRot = clone.StartCoroutine(clone.DoMoveTransform(translationTime, destination, targetRotation, cam.transform, Vector3.one));
        }
        else
        {
            clone.transform.parent = cam.transform;
            clone.transform.localPosition = destination;
            clone.transform.localRotation = targetRotation;
        }
        clone.ChangeGlowLayer(GlowZoomLayer);

        return clone;
    }

    /// <summary>
    /// Expects a clone to exist. The animated path sends the clone back to the card's container
    /// slot and destroys it after translationTime; the instant path destroys it at once.
    /// </summary>
    virtual public void FullZoomOut(bool instantly = false)
    {
        if (!instantly)
        {
            if (clone.zoomCoRot != null)
            {
                clone.StopCoroutine(clone.zoomCoRot);
                clone.zoomCoRot = null;
            }
            clone.MoveToContainer();
            Destroy(clone.gameObject, translationTime);
        }
        else
        {
            Destroy(clone.gameObject);
        }
        zoomed = false;
        clone = null;
    }
	
	/// <summary>
	/// Loops until stopped. t = 1 - |sin(1.5·time)| gives full playableColor when the sine is zero
	/// and the original colour at its peaks, so one pulse lasts about 2.09 s.
	/// </summary>
	private IEnumerator PulseText()
	{
		Color originalTextColor = cardTextLabel.color;
		while (true)
        {
			float t = 1 - Mathf.Abs(Mathf.Sin(Time.realtimeSinceStartup*1.5f));
			cardTextLabel.color = Color.Lerp(originalTextColor, playableColor, t);
			yield return null;
		}
	}

	/// <summary>
	/// Views currently shown in the casting row, in slot order. Enabled refuses to disable a view
	/// while it is listed.
	/// </summary>
	private static List<CardView> castingViews = new List<CardView>();
	/// <summary>
	/// Waits one frame before stopping the current move, so a move started later in the same frame
	/// is stopped too. Slot i sits at screen x = 0.9·width - 60·i, y = 0.68·height, depth 133.33 +
	/// i, at 2/3 scale; with a width of 1920, slot 0 is at x 1728 and slot 1 at x 1668.
	/// </summary>
	protected virtual IEnumerator CastAnimation()
	{
	    yield return null; 

		if (movementCorot != null)
		{
			StopCoroutine(movementCorot);
			movementCorot = null;
		}

        Camera gameCamera = GameController.instance.gameCamera.GetComponent<Camera>();
		int myIndex = castingViews.IndexOf(this);
		Vector3 screenPos = new Vector3();
        screenPos.z = 133.33334f + myIndex;
        screenPos.x = Screen.width * 0.9f - myIndex * 60; 
        screenPos.y = Screen.height * 0.68f;
        Vector3 destination = gameCamera.ScreenToWorldPoint(screenPos); 
        Quaternion targetRotation = Quaternion.Euler(-90, 0, 0);
        destination = gameCamera.transform.InverseTransformPoint(destination);
		yield return StartCoroutine(this.DoMoveTransform(translationTime, destination, targetRotation, gameCamera.transform, Vector3.one*0.6666667f));
	}

    /// <summary>
    /// Activates the object first, because a coroutine cannot start on an inactive one.
    /// </summary>
    public void WillCast()
    {
        gameObject.SetActive(true);
        castingViews.Add(this);
        StartCoroutine(CastAnimation());
    }
    
    public void Highlight(float seconds = 1f)
    {
        // Shows the card in the casting row for the given seconds; DoWaitBeforeMove then sends it
        // home and removes it from the row.
        GameController.instance.EndCombatView();
        // A repeat call while the first still waits only extends the wait (see WaitBeforeMove),
        // so the view is listed once for the one removal in DoWaitBeforeMove.
        if (waitBeforeMoveCoroutine == null)
        {
            WillCast();
        }
        WaitBeforeMove(seconds);
    }
	
	/// <summary>
	/// Lists the view and yields until its flight into the row ends. Removing it is left to
	/// EndCastingAnimations.
	/// </summary>
	public IEnumerator ClientCastAnimation()
	{
		castingViews.Add(this);
		yield return StartCoroutine(CastAnimation());
	}
	
	/// <summary>
	/// Acts only on listed views. If a Highlight wait is still pending, MoveToContainer returns
	/// early and the view goes home when that wait ends.
	/// </summary>
	public static void EndCastingAnimations(CardView view)
	{
		if (castingViews.Contains(view))
		{
			view.MoveToContainer();
			castingViews.Remove(view);
		}
	}

	/// <summary>
	/// Sends every listed view home and then empties the row.
	/// </summary>
	public static void EndCastingAnimations()
	{
		foreach (CardView cView in castingViews)
		{
			cView.MoveToContainer();
		}
		castingViews.Clear();
	}

	/// <summary>
	/// Flips the card to face up (0,0,0) or face down (180,180,0) over translationTime. Face down
	/// here is the same rotation as the (0,0,180) that MoveToContainer uses for hidden cards. The
	/// card arcs up 100 local units, peaking at the midpoint where sin(π·0.5) = 1. It returns at
	/// once if the card already has the target rotation.
	/// </summary>
	private IEnumerator DoReveal(bool reveal = true)
	{
	    Quaternion targetRotation = reveal ? Quaternion.Euler(0, 0, 0) : Quaternion.Euler(180, 180, 0);
		Quaternion originalRotation = this.transform.localRotation;
		Vector3 yOffset = new Vector3(0, 100, 0);
		Vector3 originalPosition = this.transform.localPosition;
		if (this.transform.localRotation == targetRotation)
		{
			yield break;
		}
		float totalTime = 0;
		while (totalTime < translationTime)
		{
			totalTime += Time.deltaTime;
	        float t = totalTime / translationTime;
			t = Mathfx.SmoothStep(0, 1, t);
	        this.transform.localRotation = Quaternion.Lerp(originalRotation, targetRotation, t);
			this.transform.localPosition = originalPosition + yOffset*Mathf.Sin(t*Mathf.PI);
            yield return null; 
	    }
		
		this.transform.localRotation = targetRotation;
		this.transform.localPosition = originalPosition;
		movementCorot = null;
	}

    /// <summary>
    /// Returns null for an unrevealed card. Defaults to the main camera and the shared prefab. The
    /// clone takes the camera's rotation turned -90 about x, is placed by ZoomedWorldPosition, and
    /// is parented to the camera while keeping its world pose. Returns this view, not the clone.
    /// </summary>
    public virtual CardView Zoom(Camera camera = null, CardView cardViewPrefab = null)
    {
		if (!card.revealed)
		{
			return null;
		}

        if (camera == null)
        {
            camera = Camera.main;
        }


        if (clone)
        {
            Destroy(clone.gameObject);
        }

        if (cardViewPrefab == null)
        {
            cardViewPrefab = CardViewPrefab;
        }

        clone = Instantiate<CardView>(cardViewPrefab, this.transform.position, this.transform.rotation);
        clone.Card = this.card;
        clone.interactable = false;
        clone.isClone = true;
        clone.transform.rotation = camera.transform.rotation;
        clone.transform.Rotate(new Vector3(-90, 0, 0));

        clone.transform.position = ZoomedWorldPosition(camera, this.transform.position); ;
        clone.transform.SetParent(camera.transform, true);
        return this;
    }

    /// <summary>
    /// Destroys only the shared clone. The zoomed flag is not touched.
    /// </summary>
    public void ZoomOut()
    {
        if (clone)
        {
            Destroy(clone.gameObject);
        }
    }
	
	/// <summary>
	/// Resets scale and stops any move, so dragging alone drives the transform.
	/// </summary>
	public void StartDragging()
	{
		this.transform.localScale = Vector3.one;
		if (movementCorot != null)
		{
			StopCoroutine(movementCorot);
			movementCorot = null;
		}
	}

    /// <summary>
    /// A drop on a lane plays the card, a drop on any other container adds it, and with trash set
    /// the card is trashed there. With no drop target, a card that still has a container returns to
    /// its slot; otherwise it is re-added to its previous container.
    /// </summary>
    public void StopDragging(CardContainerView newContainer = null, bool trash = false)
    {
        if (newContainer)
        {
            if (!trash)
            {
                if (newContainer.Container.type == ContainerType.LANE)
                {
                    card.Play(newContainer.Container);
                }
                else {
                    newContainer.Container.AddCard(card);    
                }
            }
            else {
                newContainer.Container.Trash(card);
            }
        }
        else if (card.container)
        {
            MoveToContainer();
        }
        else
        {
            card.previousContainer.AddCard(card);
        }
    }

    /// <summary>
    /// Places the zoom on the side opposite the mouse: with the mouse in the right half it goes to
    /// a quarter of the width, so with a width of 1920 and the mouse at 1500 the x is 480. It is
    /// vertically centred at depth 75.
    /// </summary>
    protected virtual Vector3 ZoomedWorldPosition(Camera camera, Vector3 originalPosition)
    {
        Vector3 screenPoint = camera.WorldToScreenPoint(originalPosition);
        screenPoint.x = Input.mousePosition.x > Screen.width * 0.5f ? Screen.width * 0.25f : Screen.width * 0.75f;
        screenPoint.z = 75;
        screenPoint.y = Screen.height * 0.5f;

        return camera.ScreenToWorldPoint(screenPoint);
    }

	/// <summary>
	/// Delays add up; two calls of 0.2 make the next AnimateMovement wait about 0.4 s.
	/// </summary>
	public void AddDelay(float delay)
	{
		animationDelay += delay;
	}
	
	/// <summary>
	/// Captures the start pose after the delay, so changes made during the delay are kept.
	/// verticalLerp adds a 10-unit hop when the card stays at about the same height (|dy| &lt; 2),
	/// is outside the hand, and moves more than about 1 unit. For example, moving from (0,0,0) to
	/// (30,0,0) in a lane peaks at y=10 halfway. The final snap, then CardViewArrived, then
	/// clearing movementCorot let CombatZoom and Reveal resume.
	/// </summary>
	protected IEnumerator AnimateMovement(Vector3 destination, Quaternion targetRotation, Vector3 localScale)
	{
		while (animationDelay > 0)
		{
			yield return null;
			animationDelay -= Time.deltaTime;
		}
		animationDelay = 0;
		
		Vector3 originalPosition = this.transform.localPosition;
		Quaternion originalRotation = this.transform.localRotation;
		Vector3 originalScale = this.transform.localScale;
		bool verticalLerp = false;
		
		if (containerView && containerView.Container.type != ContainerType.HAND && Mathf.Abs(originalPosition.y - destination.y) < 2f && !Extensions.AlmostEquals(destination, originalPosition, 1f))
		{
			verticalLerp = true;
		}
		
		float totalTime = 0;
		while (totalTime < translationTime)
		{
			// Yields before the first step, so the first frame still shows the start pose.
			yield return null;
			
			totalTime += Time.deltaTime;
	        float t = Mathf.Clamp01(totalTime / translationTime);
			
			float verticalT = Mathfx.Berp(0, 1, t);
			t = Mathfx.SmoothStep(0, 1, t);
			Vector3 lerpedPos = Vector3.Lerp(originalPosition, destination, t);
			if (verticalLerp)
			{
                lerpedPos.y += Mathf.Sin(Mathf.PI*t)*10f;
			}
			this.transform.localPosition = lerpedPos;

			this.transform.localRotation = Quaternion.Lerp(originalRotation, targetRotation, t);
			this.transform.localScale = Vector3.Lerp(originalScale, localScale, t);
	    }

		this.transform.localPosition = destination;
	    this.transform.localRotation = targetRotation;
        this.transform.localScale = localScale;
        
        if (!isClone && this.containerView)
        {
		    this.containerView.CardViewArrived(this);
        }

		
		movementCorot = null;
	}

    /// <summary>
    /// Polls every 0.05 s until no move is running, so the flip does not fight a move.
    /// </summary>
    public IEnumerator Reveal(bool reveal = true)
    {
        while (movementCorot != null)
        {
            yield return new WaitForSeconds(0.05f);
        }
        yield return StartCoroutine(DoReveal(reveal));
    }

    /// <summary>
    /// Names the instance "CardView", replacing Unity's "(Clone)" suffix. No card is set, so the
    /// face appears only once Card is assigned.
    /// </summary>
    public static CardView InstantiateView() {
        if (!cardViewPrefab)
        {
            cardViewPrefab = Resources.Load<CardView>(cardViewPath);
        }

        GameObject go = Instantiate<GameObject>(cardViewPrefab.gameObject);
        go.name = cardViewPath;
        CardView view = go.GetComponent<CardView>();
        return view;

    }
    
	/// <summary>
	/// Clears move, wait and FX bookkeeping so a re-enabled view starts with nothing pending. It
	/// hides the damage label and puts it back at its resting position.
	/// </summary>
	protected virtual void OnDisable()
	{
		CurrentGlow = GlowType.None;
		abilityFX = null;
		shouldMoveToContainer = false;
		movementCorot = null;
		waitBeforeMoveTimer = 0f;
		waitBeforeMoveCoroutine = null;
		if (damageLabel)
		{
			damageLabel.gameObject.SetActive(false);
			damageLabel.rectTransform.anchoredPosition = originalDamagePosition;
		}
	}
	
	void OnDestroy()
	{
		StopAllCoroutines();
	}

    /// <summary>
    /// The default path uses the pre-generated face material for the card id and hides the UI art
    /// and text it already contains; a HIVE card also gets its wave back material. force rebuilds
    /// the face from parts instead. Both paths then write live stats through UpdateCardView.
    /// </summary>
    public virtual void SetupView(bool force = false)
	{
		if (force)
		{
			Debug.LogWarning("Pre-generated frame for " + card.id + " not found!");
			GenerateView();
		}
		else
		{
			ToggleStaticElements(false);
			cardFrame.gameObject.SetActive(false);
			cardFront.material = CardFrameManager.instance.GetMaterial(card.id);
			cardFront.enabled = true;
			
			cardTextGroup.gameObject.SetActive(false);
			titleLabel.enabled = false;
			cardTextLabel.enabled = false;
			flavorTextLabel.enabled = false;
			
			centerpiece.enabled = false;
			if (card.type == CardType.HIVE)
			{
				Material backMaterial = GetEnemyBackMaterial(card);
				this.GetComponent<Renderer>().material = backMaterial;
			}
		}

		UpdateCardView();
	}
	
	/// <summary>
	/// Refuses to disable a view in the casting row, so the row stays visible. Disabling hides the
	/// canvas, renderer and front, clears the glow and turns off the collider. Enabling leaves
	/// interactable unchanged.
	/// </summary>
	public bool Enabled
	{
		get
		{
			return this.enabled;
		}
		set
		{
            if (!value && castingViews.Contains(this))
            {
                return;
            }

			canvas.gameObject.SetActive(value);
			this.renderer.enabled = value;
			this.enabled = value;
			if (cardFront)
			{
				cardFront.gameObject.SetActive(value);
			}
			CurrentGlow = GlowType.None;
			if (!value)
			{
				interactable = false;
			}
		}
	}
	
	/// <summary>
	/// Looked up on this GameObject on every access.
	/// </summary>
	public virtual Renderer renderer
	{
		get
		{
			return this.GetComponent<Renderer>();
		}
	}
	
	/// <summary>
	/// Reads and writes the enabled state of this object's Collider, so a Collider must be present.
	/// </summary>
	public bool interactable
	{
		get
		{
			return this.GetComponent<Collider>().enabled;
		}
		set
		{
			this.GetComponent<Collider>().enabled = value;
		}
	}
	
	/// <summary>
	/// Requires the card to have a container; -1 means the card is not in its trash.
	/// </summary>
	public bool IsInTrash
	{
		get
		{
			return card.container.TrashIndexOf(card) != -1;
		}
	}

	/// <summary>
	/// In multiplayer, only unowned cards or cards of the active division can be played; solo play
	/// ignores the owner.
	/// </summary>
	public bool CanPlay
	{
		get
		{
			if (card.Owner != null && card.Owner != Division.activeDivision && !Game.soloPlay) {
				return false;
			}
			return card.CanPlay;
		}
	}
	
	/// <summary>
	/// When hiding, cards without a power or HP string lose those labels, except NORTEC, HIVE and
	/// item troops, and zero-cost cards lose the cost label. Showing does not bring these labels
	/// back.
	/// </summary>
	protected virtual void ToggleStaticElements(bool toggle)
	{
		// get rid of these, don't need them anymore for certain cards
		if (!toggle)
		{
			if (card.PowerString == string.Empty && card.type != CardType.NORTEC && card.type != CardType.HIVE && !CardIDEx.IsItemTroop(card.id))
			{
				powerLabel.gameObject.SetActive(false);
			}
			
			// get rid of these, don't need them anymore for certain cards
			if (card.HPString == string.Empty && card.type != CardType.NORTEC && card.type != CardType.HIVE && !CardIDEx.IsItemTroop(card.id))
			{
				hpLabel.gameObject.SetActive(false);
			}
			
			if (card.cost == 0)
			{
				costLabel.gameObject.SetActive(false);
			}
		}
	
		foreach (GameObject go in staticElements)
		{
			go.SetActive(toggle);
		}
	}

	public virtual void ToggleDynamicElements(bool toggle)
	{
		powerLabel.gameObject.SetActive(toggle);
		hpLabel.gameObject.SetActive(toggle);
		costLabel.gameObject.SetActive(toggle);
		armorSymbol.gameObject.SetActive(toggle);
		preventionLabel.gameObject.SetActive(toggle);
	}

    /// <summary>
    /// Builds the face from parts. NORTEC and ITEM cards are cast to NortecCard to read cost; a
    /// cost of "0" hides the label and shows noCostImage. The anchored-position offsets below add
    /// to the current layout, so they assume a freshly instantiated view.
    /// </summary>
    public virtual void GenerateView()
    {
        ToggleStaticElements(true);
		centerpiece.sprite = CenterPiece();
		abilityToken.enabled = card.activeAbility && card.activeAbility.Exhausted;
		if (card.type == CardType.NORTEC || card.type == CardType.ITEM)
		{
			costLabel.text = ((NortecCard)card).cost.ToString();
			if (costLabel.text == "0")
			{
				costLabel.gameObject.SetActive(false);
				noCostImage.gameObject.SetActive(true);
			}
			xenoCostPanel.gameObject.SetActive(true);
		}
		else
		{
			xenoCostPanel.gameObject.SetActive(false);
		}

		if (card.type == CardType.NORTEC)
		{
	        cardFrame.sprite = troopFrame;
		}

        if (card.type == CardType.HIVE)
		{
            Material backMaterial = GetEnemyBackMaterial(card);
            this.GetComponent<Renderer>().material = backMaterial;
            // Dreadmire ids use the brood frame; other HIVE cards use the hive frame.
            cardFrame.sprite = CardIDEx.IsDreadmire(card.id) ? broodFrame : hiveFrame;

            Enemy enemy = card as Enemy;
            if (enemy.boss)
			{
				bossSymbol.gameObject.SetActive(true);
			}
			else
			{
				bossSymbol.gameObject.SetActive(false);
			}
        
            flavorTextLabel.rectTransform.anchoredPosition += Vector2.up * 2f;
		}
		else
		{
			bossSymbol.gameObject.SetActive(false);
		}
		
		if (card.type == CardType.ITEM)
		{
			cardFrame.sprite = itemFrame;
			ItemCard itemCard = card as ItemCard;
			for (int i = 0; i < itemCard.traits.Count; i++)
			{
				traitImages[i].sprite = traitSprites[(int)itemCard.traits[i]];
				traitImages[i].gameObject.SetActive(true);
			}
			
			// The text area moves up 21 and grows by 21 - 7 = 14, and the mask shifts 18 down.
			Vector2 offset = Vector2.up * 21f;
			RectTransform cardTextRT = cardTextGroup.transform as RectTransform;
            cardTextRT.anchoredPosition += offset;
			cardTextLabel.enabled = false;
			cardTextRT.SetSizeWithCurrentAnchors( RectTransform.Axis.Vertical,  cardTextRT.sizeDelta.y + offset.y - 7f);
			cardTextGroup.mask.OffsetMask(Vector2.up * -18f);
			cardTextLabel.enabled = true;
		}
		
		if (card.type == CardType.RESOURCE)
		{
	        cardFrame.sprite = oreFrame;
	
	        RectTransform cardTextRT = cardTextGroup.transform as RectTransform;
			// The text area moves down 35 and is resized to 470 by 130. Ore shows as "+value"; a
			// value of 6 moves the label down 53 and scales it to 1.2.
			cardTextRT.anchoredPosition += Vector2.down * 35f;	
			cardTextLabel.enabled = false;
			cardTextRT.SetSizeWithCurrentAnchors( RectTransform.Axis.Vertical,  130);
			cardTextRT.SetSizeWithCurrentAnchors( RectTransform.Axis.Horizontal,  470);
			cardTextLabel.enabled = true;
			ResourceCard rCard = this.Card as ResourceCard;
			oreLabel.text = "+"+rCard.value;
			oreLabel.gameObject.SetActive(true);
			if (rCard.value == 6)
			{
				oreLabel.rectTransform.anchoredPosition += Vector2.down*53f;
				oreLabel.rectTransform.localScale = Vector3.one*1.2f;
			}
		}
		else 
		{
			oreLabel.gameObject.SetActive(false);
		}
		
		// Power is hidden when the card has no power string, unless it is an item troop or HIVE.
		// Otherwise the base power is shown, not PowerString.
		if (card.PowerString == string.Empty && !CardIDEx.IsItemTroop(card.id) && card.type != CardType.HIVE)
		{
			powerPanel.gameObject.SetActive(false);
			powerLabel.gameObject.SetActive(false);
		}
		else
		{
			powerPanel.gameObject.SetActive(true);
			powerLabel.text = card.power.ToString();
		}

		if (card.HPString == string.Empty && !CardIDEx.IsItemTroop(card.id))
		{
			hpPanel.gameObject.SetActive(false);
			hpLabel.gameObject.SetActive(false);
		}
		else
		{
			hpPanel.gameObject.SetActive(true);
			hpLabel.text = card.hp.ToString();
		}
		
		string flavorStr = FormattedFlavorText();
		string textStr = FormattedText(false);
		
		// FormattedText(false) returns only the wave notice and the text. When both are empty, the
		// flavor text moves into the main text slot with the flavor font style, and the flavor
		// slot stays empty.
		if (string.IsNullOrEmpty(textStr))
		{
			textStr = flavorStr;
			flavorStr = string.Empty;
			cardTextLabel.fontStyle = flavorTextLabel.fontStyle;
		}
		
		if (!string.IsNullOrEmpty(flavorStr))
		{
			flavorTextLabel.fontSize = flavorTextSize;
			cardTextGroup.FlavorText = flavorStr;
			
		}
		cardTextGroup.CardText = textStr;
		cardTextGroup.Arrange();
		titleLabel.text = card.title.ToUpper();
	}
		
	protected virtual Sprite CenterPiece()
	{
		// Loads "CardArt/" + folder + id. When the sprite is missing it logs an error and returns
		// null.
		string path = "CardArt/" + Card.FolderForID(card.id) + card.id.ToString();
		Sprite result = null;
		result = Resources.Load<Sprite>(path);
		if (!result)
		{
			Debug.LogError("CenterPiece missing for path: " + path);
		}
		return result;
	}
	
	/// <summary>
	/// Used inside rich-text color tags. Substring(1, 8) drops the leading '#' to leave the eight
	/// hex digits HexToColor takes.
	/// </summary>
	private const string defaultTextColor = "#ffffffff";
	private const string nortecTextColor = "#3fc2efff";
	private const string hiveFlavorTextColor = "#d2222bff";
    private const string broodFlavorTextColor = "#40ae49ff";
	private const string resourceYellowColor = "#fece00ff";
	private const string pinkTextColor = "#ec008cff";
	private const string fogTextColor = "#bbb100ff";
	private const string nightTextColor = "#ec008cff";
	private const string monsoonTextColor = "#00adefff";
	private const string greenTextColor = "#40ae49ff";
	private const int flavorTextSize = 14;
	/// <summary>
	/// ITEM and NORTEC cards from wave 2 on, other than hero troops and Dreadmire, get a notice
	/// first; wave 3 gives "NOT AVAILABLE UNTIL WAVE 3+" followed by a blank line. Bracket tags
	/// become color tags, [/WHITE] also adds a blank line, and each "(W)" is coloured. GenerateView
	/// leaves out the flavor text; when it is included, it is italic and uppercase.
	/// </summary>
	private string FormattedText(bool includeFlavor = true)
	{
		string cardTextStr = string.Empty;
		string defaultColorStr = defaultTextColor;
        string realTextColor = nortecTextColor;

        if (card.type == CardType.ITEM || card.type == CardType.NORTEC)
        {
			if (card.wave > 1 && !CardIDEx.IsHeroTroop(card.id) && !CardIDEx.IsDreadmire(card.id))
        	{ 
	            cardTextStr += "<color=" + nortecTextColor + ">NOT AVAILABLE UNTIL WAVE "+card.wave+"+</color>\n\n";
			}
        }
		if (card.text != string.Empty)
		{
			cardTextLabel.color = defaultColorStr.Substring(1, 8).HexToColor(); 
			cardTextStr += card.text;
		}

        // Replaces the color tags in the card text with rich text colors.
        // For example: [BLUE] some blue text [/BLUE] will show up as blue text on the card.
		cardTextStr = cardTextStr.Replace("[WHITE]", "<color="+Color.white.ToHex()+">");
		cardTextStr = cardTextStr.Replace("[/WHITE]", "</color>\n\n");
		cardTextStr = cardTextStr.Replace("[BLUE]", "<color=" + nortecTextColor + ">");
		cardTextStr = cardTextStr.Replace("[/BLUE]", "</color>");
		cardTextStr = cardTextStr.Replace("[RED]", "<color=" + hiveFlavorTextColor + ">");
		cardTextStr = cardTextStr.Replace("[/RED]", "</color>");
		cardTextStr = cardTextStr.Replace("[YELLOW]", "<color=" + resourceYellowColor + ">");
		cardTextStr = cardTextStr.Replace("[/YELLOW]", "</color>");
		cardTextStr = cardTextStr.Replace("[GREEN]", "<color=" + greenTextColor + ">");
		cardTextStr = cardTextStr.Replace("[/GREEN]", "</color>");
		cardTextStr = cardTextStr.Replace("[FOG]", "<color=" + fogTextColor + ">");
		cardTextStr = cardTextStr.Replace("[/FOG]", "</color>");
		cardTextStr = cardTextStr.Replace("[NIGHT]", "<color=" + nightTextColor + ">");
		cardTextStr = cardTextStr.Replace("[/NIGHT]", "</color>");
		cardTextStr = cardTextStr.Replace("[MONSOON]", "<color=" + monsoonTextColor + ">");
		cardTextStr = cardTextStr.Replace("[/MONSOON]", "</color>");
		cardTextStr = cardTextStr.Replace("(W)", "<color=" + nightTextColor + ">(W)</color>");
		if (!includeFlavor)
		{
			return cardTextStr;
		}
		if (card.type == CardType.HIVE)
		{
			realTextColor = hiveFlavorTextColor;
		}
		if (!string.IsNullOrEmpty(card.flavorText))
		{
			cardTextStr += "<color=" + realTextColor + "><i>" + card.flavorText.ToUpper() + "</i></color>";
		}
		
		return cardTextStr;
	}
	
	/// <summary>
	/// Uppercase flavor text in nortecTextColor, or for HIVE in broodFlavorTextColor for Dreadmire
	/// and hiveFlavorTextColor otherwise. Empty when the card has no flavor text.
	/// </summary>
	private string FormattedFlavorText()
	{
        string cardTextStr = string.Empty;
        string realTextColor = nortecTextColor;

        if (card.type == CardType.HIVE)
		{
            realTextColor = CardIDEx.IsDreadmire(card.id) ? broodFlavorTextColor : hiveFlavorTextColor;
		}

		if (!string.IsNullOrEmpty(card.flavorText))
		{
			cardTextStr += "<color=" + realTextColor + ">" + card.flavorText.ToUpper() + "</color>";
		}
		
		return cardTextStr;
	}

	/// <summary>
	/// Order matters: GlowMaterial loads one material for each value before None by index. None has
	/// no material, so it turns the glow off. The names form resource paths such as
	/// "Materials/Glow/PlayableGlowMaterial".
	/// </summary>
	public enum GlowType
	{
		Playable,
		Acquirable,
		Targeted,
		Ability,
  	    Hovered,
		Casting,
  	    None
  	}

    /// <summary>
    /// The path comes from the expansion's enemyType and the wave; a wave 2 card loads
    /// "Cards/Materials/&lt;enemyType&gt;CardWave2".
    /// </summary>
    public static Material GetEnemyBackMaterial(Card card)
    {
        string matPath = string.Format("Cards/Materials/{0}CardWave{1}", ExpansionManager.GetByID(card.expansion).enemyType, card.wave);
        return Resources.Load<Material>(matPath);
    }

    /// <summary>
    /// Glow materials shared by all views, loaded on the first Get. The array length is
    /// (int)GlowType.None, which is 6.
    /// </summary>
    private static class GlowMaterial
    {
        private static Material[] materials;
        private static int GlowAlphaID;
        static GlowMaterial()
        {
            GlowAlphaID = Shader.PropertyToID("_GlowAlpha");
        }

        private static void LoadMaterials()
        {
            materials = new Material[(int)GlowType.None];
            for (int i = 0; i < materials.Length; i++)
            {
                string path = string.Format("Materials/Glow/{0}GlowMaterial", ((GlowType)i).ToString());
                materials[i] = Resources.Load<Material>(path);
            }
        }

        public static Material Get(GlowType type)
        {
            int index = (int)type;
            if (materials == null) LoadMaterials();

            if (index >= 0 && index < materials.Length)
            {
                return materials[index];
            }
            return null;
        }

        private static int lastUpdateFrame;
        /// <summary>
        /// Every view calls this from FixedUpdate, but the frameCount guard sets the value at most
        /// once per frame. The alpha 1.3 - |sin(1.5·time)| ranges from 0.3 to 1.3.
        /// </summary>
        public static void UpdateAlpha()
        {
            if (Time.frameCount <= lastUpdateFrame) return;
            lastUpdateFrame = Time.frameCount;
            

            float alpha = 1.3f - Mathf.Abs(Mathf.Sin(Time.realtimeSinceStartup * 1.5f));
            Shader.SetGlobalFloat(GlowAlphaID, alpha);
        }
    }

	GlowType _currentGlow = GlowType.None;
    protected GlowType CurrentGlow {
        get {
            return _currentGlow;
        }
        set
        {
            // A renderer is enabled only when a material exists, so None hides both glow
            // renderers.
            _currentGlow = value;
            Material material = GlowMaterial.Get(value);
            if (glowRenderer)
            {
                glowRenderer.material = material;
                glowRenderer.enabled = material;
            }
            if (imgGlow)
            {
                imgGlow.material = material;
                imgGlow.enabled = material;
            }
        }
    }

    /// <summary>
    /// Loaded once for all views and registered with PrefabPool.
    /// </summary>
    private static Transform DamageFXPrefab;
    private int damageCounter;
	/// <summary>
	/// Popups can overlap; damageCounter gives each one a different slot.
	/// </summary>
	public void TookDamage(int dmg)
	{
		StartCoroutine(AnimateDamage(dmg));
	}
	
	private IEnumerator AnimateDamage(int dmg)
	{
		Vector3 targetPosition = new Vector3(12, 300, 0);
		float totalTime = 0;
        if (!DamageFXPrefab)
        {
            DamageFXPrefab = Resources.Load<Transform>("DamageFX");
            PrefabPool.RegisterPrefab(DamageFXPrefab, -1);
        }

        if (DamageFXPrefab)
        {
            Transform dmgFX = PrefabPool.Spawn(DamageFXPrefab, DamageFXPrefab.position, DamageFXPrefab.rotation, canvas.transform);
            dmgFX.localScale = Vector3.one;
            Text txt = dmgFX.GetComponent<Text>();
            // Resets the pooled text to full alpha, then fades it out over 2 s.
            txt.CrossFadeAlpha(1, 0, true);
            // The sign is inverted for display: damage (dmg >= 0) shows "-5", and a negative
            // value, read as healing, shows "+" followed by its size, e.g. "+3".
            txt.text = (dmg >= 0 ? "-" : "+") + Mathf.Abs(dmg);
            txt.CrossFadeAlpha(0, 2, false);

            int dmgIndex = ++damageCounter;
            // Cycles through three slots: n%3 of 0, 1 and 2 gives loc -1, -0.3 and 0.4. For
            // example, the first hit (n=1) targets origin + (-24, 185) with offset (-9, 10.5). The
            // lerp starts 10% along the path, and the popup returns to the pool after 2 s.
            float loc = ((dmgIndex % 3) * .7f) - 1f;
            targetPosition = originalDamagePosition + new Vector3(loc * 80, 150 + (1 - Mathf.Abs(loc)) * 50, 0);
            Vector3 offset = new Vector3(loc * 30, (1 - Mathf.Abs(loc)) * 15);

            float time = 0;
            while (time < 2)
            {
                float t = Mathfx.Coserp(0, 1, time / 2);
                txt.rectTransform.anchoredPosition3D = Vector3.Lerp(originalDamagePosition, targetPosition, t * 0.9f + 0.1f) + offset;
                yield return null; 
                time += Time.deltaTime;
            }

            PrefabPool.Despawn(dmgFX);
            yield break;
        }
		
        // Fallback without the pooled prefab: the label rises to (12, 300) over 2 s, then is
        // hidden and reset.
        damageLabel.gameObject.SetActive(true);
		damageLabel.CrossFadeAlpha(1,0, true);
		damageLabel.text = (dmg >= 0 ? "-" : "+") + dmg;
		damageLabel.CrossFadeAlpha(0,2, false);		
		while (totalTime < 2)
		{
			totalTime += Time.deltaTime;
	        float t = totalTime / 2;
			t = Mathfx.Coserp(0, 1, t);
	        damageLabel.rectTransform.anchoredPosition = Vector3.Lerp(originalDamagePosition, targetPosition, t);
            yield return null; 
	    }
		
		damageLabel.gameObject.SetActive(false);
		damageLabel.rectTransform.anchoredPosition = originalDamagePosition;
	}

	/// <summary>
	/// Does nothing without a GameController. The glow camera is deactivated and reactivated before
	/// only the glow object changes layer.
	/// </summary>
	public void ChangeGlowLayer(int newLayer)
	{
        if (!GameController.instance) { return; }

		GameController.instance.glowCamera.gameObject.SetActive(false);
		GameController.instance.glowCamera.gameObject.SetActive(true);
		if (glowRenderer)
		{
			glowRenderer.gameObject.layer = newLayer;
		}
	}
}
