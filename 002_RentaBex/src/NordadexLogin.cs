/*
 * Runs a popup-driven sign-in and sign-up flow for the player. A private State value records the
 * current step. Button handlers switch popups and start user searches, sign-up or authentication
 * requests. The shared web callbacks read State to decide which popup a reply belongs to. Login
 * input is sent to an e-mail or login search according to a regex. Account creation checks the
 * e-mail first, then runs delayed login-name availability checks while tracking password length.
 * Authentication results arrive through the manager's AuthenticationComplete event.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using RentaBex.AccountManagement.Samples.UI;
using RentaBex.Common.Plugin.Domain;
using RentaBex.Common.Plugin.Domain.Data;
using RentaBex.Common.Plugin.UI;
using RentaBex.CorePlugin.Web;
using RentaBex.IdentityAndLicensing;
using TorsaNix.Foundation;
using TorsaNix.OAuth2;
using TorsaNix.RestApi;
using TorsaNix.Web;
using Stores;
using UnityEngine;
using UnityEngine.UI;

public class NordadexLogin : MonoBehaviour
{
    /// <summary>
    /// Popup references used by every handler; as a public field of a [Serializable] class, Unity
    /// can set them in the inspector.
    /// </summary>
    public UI ui;

    /// <summary>
    /// Web callbacks route their results by this value, so each handler sets it before its request
    /// can return.
    /// </summary>
    private State state = State.DoYouHaveAnAccount;
    /// <summary>
    /// The account found by the last successful search; EnterPassword_ResetPassword and
    /// EnterPassword_Ok read its UserId and LoginName, and the cancel handlers clear it.
    /// </summary>
    private UserSearchResult user;
    /// <summary>
    /// Guards AddListeners and RemoveListeners so the event is subscribed once and unsubscribed
    /// only after that.
    /// </summary>
    private bool initialized = false;
    /// <summary>
    /// PasswordStrong compares the error text against this exact string, so only this message is
    /// cleared and login errors stay visible.
    /// </summary>
    private const string WEAK_PASSWORD_ERROR = "Password must be at least 6 characters long.";


    /// <summary>
    /// Both properties read NordadexManager.instance on every access, so the manager must exist
    /// whenever a search is built.
    /// </summary>
    private OAuthGate OAuthGate
    {
        get { return NordadexManager.instance.OAuthGate; }
    }
    private NetworkParameters NetworkParameters
    {
        get { return NordadexManager.instance.NetworkParameters; }
    }

    public static NordadexLogin instance { get; private set; }

    /// <summary>
    /// A second copy disables itself and leaves instance pointing at the first one; OnDestroy
    /// clears instance only for the registered copy.
    /// </summary>
    protected void Awake()
    {
        if(instance)
        {
            enabled = false;
            return;
        }

        instance = this;
    }

    protected void Start()
    {
        AddListeners();

        initialized = true;

    }

    protected void OnDestroy()
    {
        RemoveListeners();

        if(instance == this)
            instance = null;
    }

    /// <summary>
    /// Searches need a public token; without one, an error dialog is shown, and its OK button calls
    /// NordadexManager.instance.Init() but does not open the login popup, so this must be called
    /// again.
    /// </summary>
    public void ShowPopup()
    {
        if(!OAuthGate.HasPublicToken)
        {
            DialogBox.ShowDialog(new string[] { "OK" }, "ERROR", delegate (DialogBox box, Button button)
            {
                box.Dismiss();
                NordadexManager.instance.Init();
            }, Color.red, "There was an error connecting to the server. Please check your Internet connection.");
            return;
        }

        ui.DoYouHaveAnAccountPopup.Show();

        CoreApplication.Instance.AnalyticsManager.SetCurrentScreen("login", null, null);
    }

    /// <summary>
    /// Loads the prefab from Resources and creates it under MenuCanvas only when no instance
    /// exists, then shows the popup on the current instance.
    /// </summary>
    public static void ShowLoginPopup()
    {
        NordadexLogin prefab = null;

        if(!instance)
        {
            prefab              = Resources.Load<NordadexLogin>("UI/NordadexLogin");
            instance    = GameObject.Instantiate(prefab, GameObject.Find("MenuCanvas").transform, false);
        }

        instance.ShowPopup();        
    }

	/// <summary>
	/// The AccountCreation state makes the e-mail callbacks route results to the welcome popup.
	/// </summary>
	public void DoYouHaveAnAccount_No()
	{
        state = State.AccountCreation;

        ui.DoYouHaveAnAccountPopup.Hide();
        ui.WelcomePopup.Show();
    }

	/// <summary>
	/// The SearchLoginOrEmail state makes both search callbacks report into the login popup.
	/// </summary>
	public void DoYouHaveAnAccount_Yes()
	{
        state = State.SearchLoginOrEmail;

        ui.DoYouHaveAnAccountPopup.Hide();
        ui.LoginPopup.Show();
    }

	public void Login_Cancel()
	{
        state = State.DoYouHaveAnAccount;

        ui.LoginPopup.Hide();
        ui.DoYouHaveAnAccountPopup.Show();
    }

	public void Login_Ok()
	{
        print("Login_Ok " + state);
        var input = ui.LoginPopup.uiPopupInputField.InputField.text;

		if(input.Length < 2)
		{
			return;
		}
		
        const RegexOptions options = RegexOptions.IgnoreCase;
        // \A and \Z anchor the whole input, and IgnoreCase lets the lowercase classes accept
        // uppercase letters.
        bool isMail = Regex.IsMatch(input, @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z", options);

        try
        {
            if(isMail)
            {
                var endPoint = new SearchByEmailEndpoint(OAuthGate, NetworkParameters, input, Extras.None);
                endPoint.Execute(OnEmailFoundComplete);
            }
            else
            {
                var endPoint = new SearchByLoginEndpoint(OAuthGate, NetworkParameters, new string[] { input }, Extras.None, -1, -1);
                endPoint.Execute(OnLoginFoundComplete);
            }
        }
        catch(System.Exception e)
        {
            Debug.LogException(e);
        }
    }

	private void LoginOrMailFound(UserSearchResult user)
	{
        state = State.EnterPassword;
        this.user = user;

        ui.LoginPopup.Hide();
        ui.EnterPasswordPopup.Show();
    }

	private void LoginOrMailNotFound()
	{
        ui.LoginPopup.ShowError("Login or e-mail not found");
        ui.LoginPopup.SelectInputFieldContent();
    }

	/// <summary>
	/// Any edit clears the previous search error.
	/// </summary>
	public void Login_OnInputChange(string value)
	{
        ui.LoginPopup.ShowError(string.Empty);
    }

	/// <summary>
	/// The outcome arrives in OnPasswordResetComplete.
	/// </summary>
	public void EnterPassword_ResetPassword()
	{
        NordadexManager.instance.ResetPassword(user.UserId, OnPasswordResetComplete);
    }

	public void EnterPassword_Cancel()
	{
        state = State.SearchLoginOrEmail;

        user = null;
        ui.EnterPasswordPopup.Hide();
        ui.LoginPopup.Show();
    }

	/// <summary>
	/// Authenticate returns an error text at once when it rejects the input; an empty result means
	/// a request is under way, so the spinner shows, and the outcome arrives through
	/// OnAuthenticationComplete.
	/// </summary>
	public void EnterPassword_Ok()
	{
        string password = ui.EnterPasswordPopup.uiPopupInputField.InputField.text;
        string error = NordadexManager.instance.Authenticate(user.LoginName, password);

        if(string.IsNullOrEmpty(error))
		{
            NetworkManager.State = NetworkManager.NetStates.RestWaitingAuthentication;
            ui.EnterPasswordPopup.ShowSpinner(true);
            ui.EnterPasswordPopup.ShowError(string.Empty);
        }
		else
		{
            ui.EnterPasswordPopup.ShowError(error);
        }

    }

	public void EnterPassword_OnInputChange(string value)
	{
    }

	public void Welcome_Cancel()
	{
        state = State.DoYouHaveAnAccount;

        user = null;
        ui.WelcomePopup.Hide();
        ui.DoYouHaveAnAccountPopup.Show();
    }

	/// <summary>
	/// An invalid address shows an inline error and sends nothing. A valid one is searched with the
	/// state still AccountCreation. If the address exists, the player is moved to the password
	/// step; if not, the flow continues to choosing a login name.
	/// </summary>
	public void Welcome_SignUP()
	{
        string email = ui.WelcomePopup.uiPopupWelcome.Email.text;

        const RegexOptions options = RegexOptions.IgnoreCase;
        bool isMail = Regex.IsMatch(email, @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z", options);
        
        if(isMail == false)
        {
            ui.WelcomePopup.uiPopupWelcome.ErrorMessage.text = "The e-mail is invalid";
            ui.WelcomePopup.uiPopupWelcome.ErrorMessage.gameObject.SetActive(true);
            return;
        }
        
        try
        {
            var endPoint = new SearchByEmailEndpoint(OAuthGate, NetworkParameters, email, Extras.None);
            endPoint.Execute(OnEmailFoundComplete);
        }
        catch(System.Exception e)
        {
            Debug.LogException(e);
        }
    }

	/// <summary>
	/// Copies the address into the login field, so cancelling back to the login popup shows it
	/// already filled in.
	/// </summary>
	private void WelcomeEmailFound(UserSearchResult user)
	{
        state = State.EnterPassword;
        this.user = user;

        ui.WelcomePopup.Hide();
        ui.LoginPopup.uiPopupInputField.InputField.text = ui.WelcomePopup.uiPopupWelcome.Email.text;
        ui.EnterPasswordPopup.Show();
    }

	private void WelcomeContinueAccountCreation()
	{
        state = State.ChooseLoginName;

        ui.WelcomePopup.Hide();

        ui.ChooseALoginNamePopup.Show();
    }

	/// <summary>
	/// Sends the chosen login and password, the e-mail from the welcome popup and the subscribe
	/// flag; the OK button is interactable only when ChooseALogin_EnableOk allows it.
	/// </summary>
	public void ChooseALogin_OK()
	{
        var endpoint = new UserSignUpEndpoint(CoreApplication.Instance.OAuthGate, CoreApplication.Instance.NetworkParameters, 
            ui.ChooseALoginNamePopup.uiPopupChooseALogin.Login.text,ui.ChooseALoginNamePopup.uiPopupChooseALogin.Password.text,
            ui.WelcomePopup.uiPopupWelcome.Email.text, ui.ChooseALoginNamePopup.uiPopupChooseALogin.Subscribe.isOn);
        endpoint.Execute(OnAccountCreationRequestComplete);
    }

    /// <summary>
    /// Every edit first resets the availability toggle and the error text. Values under two
    /// characters stop there. Otherwise the countdown is restarted by name, so a search runs only
    /// 0.7 s after the last keystroke: typing "ab" then "abc" quickly sends one search, for "abc".
    /// </summary>
    public void ChooseALogin_OnInputChange(string value)
    {
        ResetChooseLogin();
        if(string.IsNullOrEmpty(value) || value.Length < 2)
		{
            return;
        }

        StopCoroutine("CheckLoginCountdown");
        StartCoroutine("CheckLoginCountdown");
    }

    /// <summary>
    /// Exceptions while building or starting the search are shown as the popup's error text.
    /// </summary>
    private IEnumerator CheckLoginCountdown()
    {
        yield return new WaitForSeconds(0.7f);

        // The name as sent; a reply that arrives after the field has changed is dropped, since
        // it answers for a name no longer shown.
        string input = ui.ChooseALoginNamePopup.uiPopupChooseALogin.Login.text;

        try
        {
            var endPoint = new SearchByLoginEndpoint(OAuthGate, NetworkParameters, new string[] { ui.ChooseALoginNamePopup.uiPopupChooseALogin.Login.text }, Extras.None, -1, -1);
            endPoint.Execute((result, webError) =>
            {
                if(input == ui.ChooseALoginNamePopup.uiPopupChooseALogin.Login.text)
                    OnLoginFoundComplete(result, webError);
            });
        }
        catch(System.Exception e)         
        {
            ResetChooseLogin(e.Message);
        }
    }

    /// <summary>
    /// Fewer than six characters counts as weak: "abcde" is weak, "abcdef" is strong.
    /// </summary>
    public void ChooseALogin_PasswordOnInputChange(string value)
    {
        if(value.Length < 6)
        {
            PasswordWeak();
            return;
        }

        PasswordStrong();
    }

	/// <summary>
	/// A match means the name is taken; ResetChooseLogin turns the availability toggle off, which
	/// keeps OK disabled.
	/// </summary>
	private void LoginFound(UserSearchResult user)
	{
        ResetChooseLogin("Login already in use.");
    }

    /// <summary>
    /// The LoginFound toggle is on when the name is free (LoginNotFound sets it), so resetting it
    /// blocks OK until a new check succeeds; the default empty error clears the message.
    /// </summary>
    private void ResetChooseLogin(string error = "")
    {
        ui.ChooseALoginNamePopup.uiPopupChooseALogin.LoginFound.isOn = false;

        ui.ChooseALoginNamePopup.uiPopupChooseALogin.ErrorMessage.text = error;

        ChooseALogin_EnableOk();
    }

	private void LoginNotFound()
    {
        ui.ChooseALoginNamePopup.uiPopupChooseALogin.LoginFound.isOn = true;

        ChooseALogin_EnableOk();
    }

    /// <summary>
    /// The weak-password message is shown only when the login is free and no other error is
    /// displayed, so a login error takes precedence.
    /// </summary>
    private void PasswordWeak()
    {
        ui.ChooseALoginNamePopup.uiPopupChooseALogin.PasswordOk.isOn = false;

        if(ui.ChooseALoginNamePopup.uiPopupChooseALogin.LoginFound.isOn && string.IsNullOrEmpty(ui.ChooseALoginNamePopup.uiPopupChooseALogin.ErrorMessage.text))
            ui.ChooseALoginNamePopup.uiPopupChooseALogin.ErrorMessage.text = WEAK_PASSWORD_ERROR;

        ChooseALogin_EnableOk();
    }

    private void PasswordStrong()
    {
        ui.ChooseALoginNamePopup.uiPopupChooseALogin.PasswordOk.isOn = true;

        if(ui.ChooseALoginNamePopup.uiPopupChooseALogin.ErrorMessage.text == WEAK_PASSWORD_ERROR)
        {
            ui.ChooseALoginNamePopup.uiPopupChooseALogin.ErrorMessage.text = string.Empty;
        }

        ChooseALogin_EnableOk();
    }

    /// <summary>
    /// Enables the popup's button at index 1 only when both the password toggle and the
    /// availability toggle are on.
    /// </summary>
    private void ChooseALogin_EnableOk()
    {
        bool readyForOk = ui.ChooseALoginNamePopup.uiPopupChooseALogin.PasswordOk.isOn && ui.ChooseALoginNamePopup.uiPopupChooseALogin.LoginFound.isOn;
        ui.ChooseALoginNamePopup.ui.Buttons[1].interactable = readyForOk;
    }

	private void AddListeners()
	{
        if(initialized)
            return;

        initialized = true;
        NordadexManager.instance.AuthenticationComplete += OnAuthenticationComplete; 
    }

	private void RemoveListeners()
	{
        if(!initialized)
            return;

        NordadexManager.instance.AuthenticationComplete -= OnAuthenticationComplete; 
    }

    #region Web Callbacks
    
    /// <summary>
    /// Shared by Login_Ok and CheckLoginCountdown. When TotalElement is above zero, only the first
    /// element is used. Errors that are ApiResponseError give their description; any other error
    /// gives "No Response". The message is shown in the popup the current State names; in other
    /// states it is dropped.
    /// </summary>
    public void OnLoginFoundComplete(PaginatedResult<UserSearchResult> result, WebError webError)
    {
        if(webError == null)
        {
            if(result.TotalElement > 0)
            {
                OnLoginFound(result.Elements[0]);
            }
            else
            {
                OnLoginNotFound();
            }
        }
        else
        {
            ApiResponseError responseError = webError as ApiResponseError;
            string error = responseError == null ? "No Response" : responseError.error_description;

            if(state == State.SearchLoginOrEmail)
                ui.LoginPopup.ShowError(error);
            else if(state == State.ChooseLoginName)
                ResetChooseLogin(error);
        }
    }

	/// <summary>
	/// In the login step a match leads to the password popup, and in the name-choice step it means
	/// the name is taken.
	/// </summary>
	private void OnLoginFound(UserSearchResult user)
    {
        if(state == State.SearchLoginOrEmail)
        {
            LoginOrMailFound(user);
        }
        else if(state == State.ChooseLoginName)
        {
            LoginFound(user);
        }
    }

	/// <summary>
	/// In the login step no match is an error, and in the name-choice step it means the name is
	/// free.
	/// </summary>
	private void OnLoginNotFound()
    {
        if(state == State.SearchLoginOrEmail)
        {
            LoginOrMailNotFound();
        }
        else if(state == State.ChooseLoginName)
        {
            LoginNotFound();
        }
    }

    /// <summary>
    /// Used by both Login_Ok and Welcome_SignUP; results are routed by whether State is
    /// SearchLoginOrEmail or AccountCreation, and errors in any other state are dropped.
    /// </summary>
    public void OnEmailFoundComplete(PaginatedResult<UserSearchResult> result, WebError webError)
    {
        if(webError == null)
        {
            if(result.TotalElement > 0)
            {
                OnEmailFound(result.Elements[0]);
            }
            else
            {
                OnEmailNotFound();
            }
        }
        else
        {
            ApiResponseError responseError = webError as ApiResponseError;
            string error = responseError == null ? "No Response" : responseError.error_description;

            if(state == State.SearchLoginOrEmail)
                ui.LoginPopup.ShowError(error);
            else if(state == State.AccountCreation)
            {
                ui.WelcomePopup.uiPopupWelcome.ErrorMessage.text = error;
                ui.WelcomePopup.uiPopupWelcome.ErrorMessage.gameObject.SetActive(true);
            }
        }
    }

	private void OnEmailFound(UserSearchResult user)
    {
        if(state == State.SearchLoginOrEmail)
        {
            LoginOrMailFound(user);
        }
        else if(state == State.AccountCreation)
        {
            WelcomeEmailFound(user);
        }
    }

	private void OnEmailNotFound()
    {
        if(state == State.SearchLoginOrEmail)
        {
            LoginOrMailNotFound();
        }
        else if(state == State.AccountCreation)
        {
            WelcomeContinueAccountCreation();
        }
    }

    /// <summary>
    /// On success the password popup closes, and the status message is skipped while State is still
    /// DoYouHaveAnAccount. On failure the spinner stops, the description is shown and the input is
    /// selected for retyping.
    /// </summary>
    private void OnAuthenticationComplete(OAuthError authError)
    {
        if(authError == null)
        {
            ui.EnterPasswordPopup.Hide();
            if(state != State.DoYouHaveAnAccount)
            {
                StatusPanel.ShowMessage("You have successfully logged in!", StatusMessageType.NORMAL, 1);
            }
        }
        else
        {
            ui.EnterPasswordPopup.ShowSpinner(false);
            ui.EnterPasswordPopup.ShowError(authError.error_description);
            ui.EnterPasswordPopup.SelectInputFieldContent();
        }
    }

    /// <summary>
    /// After the message is acknowledged, the password popup reopens in the EnterPassword state.
    /// Errors stay on the password popup.
    /// </summary>
    private void OnPasswordResetComplete(WebError webError)
    {
        if(webError == null)
        {
            ui.EnterPasswordPopup.Hide();

            ui.PopupMessage.Show("RESET PASSWORD", "We sent you an e-mail. Please follow the instructions to retrieve your password",
                () =>
                {
                    state = State.EnterPassword;
                    ui.EnterPasswordPopup.Show();
                });
        }
        else
        {
            ApiResponseError responseError = webError as ApiResponseError;

            ui.EnterPasswordPopup.ShowError(responseError == null ? "No Response" : responseError.error_description);
            ui.EnterPasswordPopup.SelectInputFieldContent();
        }
    }

    /// <summary>
    /// Reads the password and subscribe flag from the popup before hiding it, then authenticates
    /// with the login name returned by the server. That result arrives through
    /// OnAuthenticationComplete. Errors that are not ApiResponseError show webError.error instead.
    /// </summary>
    private void OnAccountCreationRequestComplete(ApiSignUpResponse response, WebError webError)
    {
        if(webError == null)
        {
            string password = ui.ChooseALoginNamePopup.uiPopupChooseALogin.Password.text;
            bool HasNewsletterSubscription = ui.ChooseALoginNamePopup.uiPopupChooseALogin.Subscribe.isOn;

            ui.ChooseALoginNamePopup.Hide();

            ui.PopupMessage.Show("ACCOUNT CREATED", "Thank you, you are now signed in.\nA confirmation e-mail was sent to you.");

            CoreApplication.Instance.AnalyticsManager.NordadexAccount(HasNewsletterSubscription);

            NordadexManager.instance.Authenticate(response.data.login_name, password);
        }
        else
        {
            ApiResponseError responseError = webError as ApiResponseError;

            ui.ChooseALoginNamePopup.uiPopupChooseALogin.ErrorMessage.text = responseError == null ? webError.error : responseError.error_description;
            ui.ChooseALoginNamePopup.uiPopupChooseALogin.ErrorMessage.gameObject.SetActive(true);
        }
    }
    #endregion

    #region Classes

    /// <summary>
    /// The steps of the flow; the web callbacks compare against these values to route their
    /// results.
    /// </summary>
    private enum State
    {
        DoYouHaveAnAccount,
        SearchLoginOrEmail,
        EnterPassword,
        Logged,
        AccountCreation,
        ChooseLoginName
    }

    /// <summary>
    /// Serializable so Unity shows these popup references in the inspector on the component's ui
    /// field.
    /// </summary>
    [Serializable]
    public class UI
    {
        public Popup DoYouHaveAnAccountPopup;

        public PopupInputField LoginPopup;
        public PopupInputField EnterPasswordPopup;
        public PopupChooseALogin ChooseALoginNamePopup;
        public PopupWelcome WelcomePopup;

        public Popup PopupMessage;
    }
    #endregion
}
