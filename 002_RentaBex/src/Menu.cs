using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// A simple menu that animates entrace and exit using Unity's <a href="http://docs.unity3d.com/ScriptReference/Animation.html">Animation Component</a>.
/// </summary>
public class Menu : MonoBehaviour {
	/// <summary>
	/// Create fade animations if there are no clips set
	/// </summary>
	[Tooltip("Create fade animations if there are no clips set")]
	public bool createFadeAnimations = true;
	/// <summary>
	/// If <c>true</c>, this Menu will hide the main elements (logos, exit button and background).
	/// </summary>
	public bool hidesMainElements = false;
	/// <summary>
	/// If <c>true</c>, this Menu will hide the Status Panel.
	/// </summary>
	public bool hidesStatusPanel = false;
	/// <summary>
	/// Hide <see cref="MonoBehaviour.gameObject"/> when finished playing the exit animation.
	/// </summary>
	public bool autoDisable = false;
	/// <summary>
	/// The background image to fade in and out.
	/// </summary>
	public Image backgroundPanel;
	/// <summary>
	/// The entrance animation.
	/// </summary>
	public AnimationClip entranceAnim;
	/// <summary>
	/// The exit animation.
	/// </summary>
	public AnimationClip exitAnim;
	/// <summary>
	/// The name of the previous menu to set when pressing <c>Escape</c>.
	/// </summary>
	public string previousMenu;
	/// <summary>
	/// Legacy Animation component this menu plays its clips on; every clip added here must be
	/// marked legacy or it will not play.
	/// </summary>
	protected Animation animation;

	/// <summary>
	/// If true, the app will listen to game invitations from the online service and try to display them, if possible
	/// </summary>
	public bool acceptInvitations = false;

	/// <summary>
	/// Awake this instance.
	/// </summary>
	protected virtual void Awake(){
		
		// Must exist before the fade clips below are added to it, so this GameObject needs an
		// Animation component whenever clips are used.
		animation = GetComponent<Animation>();
		
		// The inspector colour is kept as the fade-in target, so later fades always return to it
		// rather than to a faded value.
		if(backgroundPanel)
			targetColor = backgroundPanel.color;
		
		if(createFadeAnimations){
			
			if(!entranceAnim){
				entranceAnim = new AnimationClip();
				entranceAnim.name = name+"_entrance";
				entranceAnim.legacy = true;
				// Animates the CanvasGroup alpha from 0 to 1 over a third of a second; the empty
				// path targets this same GameObject, which therefore needs a CanvasGroup.
				entranceAnim.SetCurve( string.Empty, typeof( CanvasGroup), "m_Alpha", AnimationCurve.Linear( 0, 0, .33333f, 1 ) );
				animation.AddClip( entranceAnim, entranceAnim.name );
			}
			
			if(!exitAnim){
				exitAnim = new AnimationClip();
				exitAnim.name = name+"_exit";
				exitAnim.legacy = true;
				// Mirror of the entrance clip: alpha 1 to 0 over a third of a second.
				exitAnim.SetCurve( string.Empty, typeof( CanvasGroup), "m_Alpha", AnimationCurve.Linear( 0, 1, .33333f, 0 ) );
				animation.AddClip( exitAnim, exitAnim.name );
			}
		}
		
	}
	
	/// <summary>
	/// Calls <see cref="MenuController.ShowMenu(System.String)"/>. Called by <see cref="MenuController"/>
	/// </summary>
	/// <param name="buttonName">Name of the <see cref="UnityEngine.GameObject"/> clicked.</param>
	public virtual void OnButtonClick( string buttonName ){
		MenuController.ShowMenu( buttonName );
	}
	
	/// <summary>
	/// Plays the exit animation.
	/// </summary>
	public void AnimateExit(){
		// StartCoroutine fails on an inactive object, so an already hidden menu just skips its
		// exit.
		if(gameObject.activeInHierarchy) {
			StartCoroutine(DoAnimateExit());
		}
	}
	
	/// <summary>
	/// Handles the exit animation and disabling
	/// </summary>
	public IEnumerator DoAnimateExit() {
		if(backgroundPanel)
			StartCoroutine(FadeOutBG());
		
		if(exitAnim){
			animation.clip = exitAnim;
			animation.Rewind();
			animation.Play ();
			
			// Waits so autoDisable only hides the object after the fade finishes.
			while(animation.isPlaying)
				yield return null;
		}
		
		if(autoDisable){ 
			gameObject.SetActive (false);
		}
	}
	
	/// <summary>
	/// Plays the entrance animation.
	/// </summary>
	public IEnumerator AnimateEntrance(){
		gameObject.SetActive (true);
		
		if(backgroundPanel)
			StartCoroutine( FadeInBG() );
		
		if(entranceAnim){
			animation.clip = entranceAnim;
			animation.Rewind ();
			animation.Play ();
		}
		// Also waits when no entrance clip exists, so a menu with no clips returns as soon as
		// nothing is playing.
		while(animation.isPlaying)
			yield return null;
		
	}
	
	/// <summary>
	/// Final target background color
	/// </summary>
	private Color targetColor;
	
	/// <summary>
	/// Fades the background in.
	/// </summary>
	protected IEnumerator FadeInBG(){
		
		float accTime = 0;
		
		// Starts from the current colour with zero alpha, so the fade runs 0 to full over half a
		// second, e.g. at 0.25s alpha is half the target.
		Color originalColor = new Color (backgroundPanel.color.r, backgroundPanel.color.g, backgroundPanel.color.b, 0);
		
		while(accTime<.5f){
			
			float step = accTime/.5f;
						
			backgroundPanel.color = Color.Lerp( originalColor, targetColor, step );
			
			yield return null;
			// Time is added after the yield, so the first frame always draws the fully transparent
			// colour.
			accTime += Time.deltaTime;
		}
		
		// Snaps to the exact target because the loop exits before step reaches 1.
		backgroundPanel.color = targetColor;
		
		yield return null;
	}
	
	/// <summary>
	/// Fades the background out.
	/// </summary>
	protected IEnumerator FadeOutBG(){

		float accTime = 0;
		
		Color originalColor = backgroundPanel.color;
		
		Color finalColor = new Color (backgroundPanel.color.r, backgroundPanel.color.g, backgroundPanel.color.b, 0);
		
		
		// Shorter than the fade-in: 0.3s, e.g. at 0.15s alpha is half the start value.
		while(accTime<.3f){
			
			float step = accTime/.3f;
			
			backgroundPanel.color = Color.Lerp( originalColor, finalColor, step );
			
			yield return null;
			accTime += Time.deltaTime;
		}
		
		backgroundPanel.color = finalColor;
		
	}
		
	/// <summary>
	/// Checks for <see cref="KeyCode.Escape"/>
	/// </summary>
	protected virtual void Update(){
		// Key up rather than key down, so one press triggers a single back step.
		if(Input.GetKeyUp( KeyCode.Escape )){
			OnBackButton ();
		}
	}
	
	/// <summary>
	/// Goes back a menu
	/// </summary>
	protected virtual void OnBackButton(){
		if(!string.IsNullOrEmpty( previousMenu ))
			OnButtonClick (previousMenu);
	}

	/// <summary>
	/// Subclasses may override to allow or deny invitation dialogs depending on their own state.
	/// </summary>
	public virtual bool CanAcceptInvitations {
		get {
			return acceptInvitations;
		}
	}
}
