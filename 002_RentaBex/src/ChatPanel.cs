// A chat panel: shows the chat log and tells its owner of each new message; the input is the owner's to send.
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class ChatPanel : MonoBehaviour
{
	public InputField chatInput;
	/// <summary>The text showing the log.</summary>
	public Text messagesLabel;

	public event Action<ChatPanel, ChatMessage> OnNewMessage;

	void Awake()
	{
		Chat.MessageAdded += MessageAdded;
		// A sent or cancelled line leaves the input empty for the next one.
		if (chatInput)
			chatInput.onEndEdit.AddListener(s => chatInput.text = string.Empty);
		Show();
	}

	void OnDestroy()
	{
		Chat.MessageAdded -= MessageAdded;
	}

	void MessageAdded(ChatMessage m)
	{
		if (!this)
			return;
		Show();
		if (m != null && OnNewMessage != null)
			OnNewMessage(this, m);
	}

	void Show()
	{
		if (!messagesLabel)
			return;
		var sb = new StringBuilder();
		foreach (ChatMessage m in Chat.Messages)
			sb.Append(sb.Length > 0 ? "\n" : "").Append(m);
		messagesLabel.text = sb.ToString();
	}
}
