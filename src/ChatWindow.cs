/*
 * Draws the chat window's contents: every entry as a "sender: text" label in a 20-pixel row of a
 * scroll view sized to hold them all, then an input field and a Send button. A click sends only a
 * nonempty message that ChatFilter returns false for; it is applied locally, passed to GText with
 * the user's name, and the field is cleared.
 */
using System;
using UnityEngine;

public partial class Chat
{
	public virtual void ChatWindowGUI(int windowID)
	{
		scrollPosition = GUI.BeginScrollView(new Rect(10, 20, chatWindow.width - 20, chatWindow.height - 60), scrollPosition, new Rect(0, 0, chatWindow.width - 40, entries.Count * 20));
		for (int i = 0; i < entries.Count; i++)
		{
			ChatEntry entry = (ChatEntry)entries[i];
			GUI.Label(new Rect(0, i * 20, chatWindow.width - 40, 20), entry.sender + ": " + entry.text);
		}
		GUI.EndScrollView();
		inputField = GUI.TextField(new Rect(10, chatWindow.height - 35, chatWindow.width - 100, 25), inputField);
		if (GUI.Button(new Rect(chatWindow.width - 85, chatWindow.height - 35, 75, 25), "Send") && inputField.Length > 0 && !ChatFilter(inputField))
		{
			ApplyTextLocal(inputField);
			GText(inputField, Info.username);
			inputField = string.Empty;
		}
	}
}
