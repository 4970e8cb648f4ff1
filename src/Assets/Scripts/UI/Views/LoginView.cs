/*
 * Shows the login screen and drives the mobile login form through the web service, with the title
 * menu as the next screen. Show always displays the mobile layout at its first state and hides the
 * desktop layout. On the mobile form, Continue disables its buttons and calls WebManager.Login.
 * For a verified account, the view then hides and registers stats before opening the title menu.
 * Otherwise the buttons are re-enabled with an error or unverified message. The desktop buttons
 * only call out to the hosting web page.
 */
using UnityEngine;
using UnityEngine.UI;
using Filament;
using Filament.Audio;
using Utils;

public class LoginView : BaseView {

    /// <summary>
    /// state1 holds the opening choices and state2 the credential form. Once the form is open,
    /// exactly one of the three message objects is shown at a time.
    /// </summary>
    [System.Serializable]
    public class MobileContainer {
        public Transform        container;
        public Button           buttonLogin;
        public Button           buttonNoThanks;
        public Button           buttonContinue;
        public Button           buttonCancel;
        public InputField       userField;
        public InputField       passField;
        public Transform        state1;
        public Transform        state2;
        public Transform        errorMessage;
        public Transform        unverifiedMessage;
        public Transform        helpMessage;
    }

    [System.Serializable]
    public class DesktopContainer {
        public Transform        container;
        public Button           buttonLogin;
        public Button           buttonRegister;
        public Button           buttonNoThanks;
    }

    // Serialized
    [SerializeField] private MobileContainer     _mobileLogin;
    [SerializeField] private DesktopContainer    _desktopLogin;

    // Setup

    private void Awake () {
        _mobileLogin.buttonLogin.onClick.AddListener( HandleMobileLoginClick );
        _mobileLogin.buttonNoThanks.onClick.AddListener( HandleNoThanksClick );
        _mobileLogin.buttonContinue.onClick.AddListener( HandleMobileContinueClick );
        _mobileLogin.buttonCancel.onClick.AddListener( HandleMobileCancelClick );

        _desktopLogin.buttonLogin.onClick.AddListener( HandleDesktopLoginClick );
        _desktopLogin.buttonRegister.onClick.AddListener( HandleDesktopRegisterClick );
        _desktopLogin.buttonNoThanks.onClick.AddListener( HandleNoThanksClick );
    }

    private void Update () {

    }

    public override bool Show () {
        if (!base.Show()) {
            return false;
        }

        _mobileLogin.container.gameObject.SetActive(true);
        _mobileLogin.state1.gameObject.SetActive(true);
        _mobileLogin.state2.gameObject.SetActive(false);
        _desktopLogin.container.gameObject.SetActive(false);

        return true;
    }

#region Callbacks

    /// <summary>
    /// Opens the form fresh: help text shown, old messages hidden, both fields emptied.
    /// </summary>
    private void HandleMobileLoginClick () {
        _mobileLogin.state1.gameObject.SetActive(false);
        _mobileLogin.state2.gameObject.SetActive(true);

        _mobileLogin.errorMessage.gameObject.SetActive(false);
        _mobileLogin.unverifiedMessage.gameObject.SetActive(false);

        _mobileLogin.helpMessage.gameObject.SetActive(true);

        _mobileLogin.userField.text = string.Empty;
        _mobileLogin.passField.text = string.Empty;
    }

    private void HandleMobileCancelClick () {
        _mobileLogin.state1.gameObject.SetActive(true);
        _mobileLogin.state2.gameObject.SetActive(false);

        _mobileLogin.buttonCancel.interactable = true;
        _mobileLogin.buttonContinue.interactable = true;
    }

    private void HandleMobileContinueClick () {
        // Both buttons stay disabled until a login callback runs, so the form cannot send a second
        // request while one is pending.
        _mobileLogin.buttonCancel.interactable = false;
        _mobileLogin.buttonContinue.interactable = false;

        WebManager.instance.Login( _mobileLogin.userField.text, _mobileLogin.passField.text, Login_Success, Login_Failure );
    }

    private void Login_Success () {
        // check is verified
        if (WebManager.instance.isVerified) {

            Hide();

            // Stat registration leads to the title menu whether it succeeds or fails.
            WebManager.instance.RegisterStats(RegisterStats_Success_Failure, RegisterStats_Success_Failure);
        }
        else {

            // An unverified account is not kept logged in. The session is dropped and a fresh
            // connection is made, and the form shows the unverified message whichever way that
            // connection ends.
            WebManager.instance.Disconnect();

            WebManager.instance.Connect( Login_Unverified_Reconnect_Success_Failure, Login_Unverified_Reconnect_Success_Failure );
        }
    }

    private void Login_Unverified_Reconnect_Success_Failure () {
        _mobileLogin.buttonCancel.interactable = true;
        _mobileLogin.buttonContinue.interactable = true;
        // Only the password is cleared, so the user name stays for the next try.
        _mobileLogin.passField.text = string.Empty;

        _mobileLogin.unverifiedMessage.gameObject.SetActive(true);
        _mobileLogin.errorMessage.gameObject.SetActive(false);
        _mobileLogin.helpMessage.gameObject.SetActive(false);

    }

    private void Login_Failure () {
        _mobileLogin.buttonCancel.interactable = true;
        _mobileLogin.buttonContinue.interactable = true;

        // As in the unverified case, only the password is cleared and just the error message is
        // shown.
        _mobileLogin.passField.text = string.Empty;

        _mobileLogin.unverifiedMessage.gameObject.SetActive(false);
        _mobileLogin.errorMessage.gameObject.SetActive(true);
        _mobileLogin.helpMessage.gameObject.SetActive(false);
    }

    private void RegisterStats_Success_Failure () {
        ViewManager.instance.GetView<TitleMenuView>().Show(true);
    }



    private void HandleDesktopLoginClick () {
        // Application.ExternalCall calls the named JavaScript function on the page hosting the
        // player, here with an empty string argument.
        Application.ExternalCall( "goToLogin", "" );
    }

    private void HandleDesktopRegisterClick () {
        Application.ExternalCall( "goToRegister", "" );
    }

    private void HandleNoThanksClick () {
        // Skipping login goes straight to the title menu.
        Hide();
        ViewManager.instance.GetView<TitleMenuView>().Show(true);
    }

#endregion
}
