// The project's own SDK UI (not a stand-in): the account popups built from the UI types (Text, InputField,
// Toggle, Button). A popup shows and hides its object; Hide runs the callback given to Show, so a message
// popup's OK button calls Hide.
using System;
using RentaBex.Common.Plugin.UI;
using UnityEngine;
using UnityEngine.UI;

namespace RentaBex.Common.Plugin.UI
{
    public class Popup : MonoBehaviour
    {
        [Serializable]
        public class PopupUI
        {
            public Text Title;
            public Text Message;
            public Button[] Buttons;
        }

        public PopupUI ui;
        Action onClosed;

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Show(string title, string message, Action onClosed = null)
        {
            ui.Title.text = title;
            ui.Message.text = message;
            this.onClosed = onClosed;
            Show();
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            Action closed = onClosed;
            onClosed = null;
            if (closed != null)
                closed();
        }
    }
}

namespace RentaBex.AccountManagement.Samples.UI
{
    public class PopupInputField : Popup
    {
        [Serializable]
        public class UIPopupInputField
        {
            public InputField InputField;
            public Text ErrorMessage;
            public GameObject Spinner;
        }

        public UIPopupInputField uiPopupInputField;

        public void ShowError(string error)
        {
            uiPopupInputField.ErrorMessage.text = error;
            uiPopupInputField.ErrorMessage.gameObject.SetActive(!string.IsNullOrEmpty(error));
        }

        public void ShowSpinner(bool show)
        {
            uiPopupInputField.Spinner.SetActive(show);
        }

        public void SelectInputFieldContent()
        {
            uiPopupInputField.InputField.Select();
            uiPopupInputField.InputField.ActivateInputField();
        }
    }

    public class PopupChooseALogin : Popup
    {
        [Serializable]
        public class UIPopupChooseALogin
        {
            public InputField Login;
            public InputField Password;
            public Toggle Subscribe;
            public Toggle LoginFound;
            public Toggle PasswordOk;
            public Text ErrorMessage;
        }

        public UIPopupChooseALogin uiPopupChooseALogin;
    }

    public class PopupWelcome : Popup
    {
        [Serializable]
        public class UIPopupWelcome
        {
            public InputField Email;
            public Text ErrorMessage;
        }

        public UIPopupWelcome uiPopupWelcome;
    }
}
