// The chat log: game log lines (no sender) and lobby chat (with the sender's name), shown by every ChatPanel.
using System;
using System.Collections.Generic;

public static class Chat
{
	const int MaxMessages = 100;
	static readonly List<ChatMessage> messages = new List<ChatMessage>();

	/// <summary>The kept messages, oldest first.</summary>
	public static IList<ChatMessage> Messages { get { return messages.AsReadOnly(); } }

	/// <summary>Raised with each new message, and with null when the log is cleared.</summary>
	public static event Action<ChatMessage> MessageAdded;

	/// <summary>Starts an empty log for a new game.</summary>
	public static void Initialize()
	{
		messages.Clear();
		MessageAdded?.Invoke(null);
	}

	/// <summary>A game log line.</summary>
	public static void SystemMsg(string text)
	{
		Add(new ChatMessage(text, null));
	}

	/// <summary>A lobby chat line; from is "YOU" for the local player, else the sender's name.</summary>
	public static void ReceiveLobbyChat(string text, string from)
	{
		Add(new ChatMessage(text, from));
	}

	static void Add(ChatMessage m)
	{
		messages.Add(m);
		if (messages.Count > MaxMessages)
			messages.RemoveAt(0);
		MessageAdded?.Invoke(m);
	}
}

public class ChatMessage
{
	public readonly string text;
	/// <summary>The sender's name; null for a game log line.</summary>
	public readonly string from;

	public ChatMessage(string text, string from)
	{
		this.text = text;
		this.from = from;
	}

	/// <summary>True for a message someone sent (not a game log line).</summary>
	public bool sender { get { return from != null; } }

	public override string ToString()
	{
		return from != null ? from + ": " + text : text;
	}
}
