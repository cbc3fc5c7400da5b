using System.Collections.Generic;

/// <summary>
/// Messages of the in-game message panel. The first appended message is displayed; the panel pages
/// through the others with ShowNextMessage / ShowPreviousMessage, and closing clears the log.
/// </summary>
public class GameMessageLog
{
	public class GameMessage
	{
		public string Message;

		public GameMessage(string message)
		{
			Message = message;
		}
	}

	protected List<GameMessage> messages = new List<GameMessage>();
	protected int displayedIndex = -1;

	public bool IsDisplayingMessage { get { return displayedIndex >= 0; } }
	public bool HasNextMessage { get { return displayedIndex < messages.Count - 1; } }
	public bool HasPreviousMessage { get { return displayedIndex > 0; } }

	public GameMessage DisplayedMessage
	{
		get { return IsDisplayingMessage ? messages[displayedIndex] : null; }
	}

	/// <summary>
	/// Adds a message; it is displayed at once when no message is displayed.
	/// </summary>
	public void AppendMessage(string message)
	{
		messages.Add(new GameMessage(message));
		if (!IsDisplayingMessage)
		{
			displayedIndex = messages.Count - 1;
		}
	}

	public void ShowNextMessage()
	{
		if (HasNextMessage)
		{
			++displayedIndex;
		}
	}

	public void ShowPreviousMessage()
	{
		if (HasPreviousMessage)
		{
			--displayedIndex;
		}
	}

	public void ClearAllMessages()
	{
		messages.Clear();
		displayedIndex = -1;
	}
}
