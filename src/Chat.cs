/*
 * Stores chat entries and places the chat window over the bottom half of the screen. Local text is
 * stored with sender "Me". GText sends text to every other peer, and their ApplyTextGlobal RPC
 * stores it with the given sender. Both store paths set a huge scroll offset so the view jumps to
 * the newest entry.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class ChatEntry
{
	public string text;
	public string sender;

	public ChatEntry()
	{
		text = string.Empty;
		sender = string.Empty;
	}
}

[Serializable]
public partial class Chat : MonoBehaviour
{
	public Rect chatWindow;
	private Vector2 scrollPosition;
	private string inputField;
	private ArrayList entries;

	public Chat()
	{
		chatWindow = new Rect(0, 0, 0, 0);
		inputField = string.Empty;
		entries = new ArrayList();
	}

	public virtual void OnGUI()
	{
		chatWindow = GUI.Window(1, chatWindow, ChatWindowGUI, "Chat");
	}

	public virtual void ApplyTextLocal(string newText)
	{
		ChatEntry chatEntry = new ChatEntry();
		chatEntry.text = newText;
		chatEntry.sender = "Me";
		entries.Add(chatEntry);
		scrollPosition.y = 1000000;
	}

	[RPC]
	public virtual void ApplyTextGlobal(string newText, string sender)
	{
		ChatEntry chatEntry = new ChatEntry();
		chatEntry.text = newText;
		chatEntry.sender = sender;
		entries.Add(chatEntry);
		scrollPosition.y = 1000000;
	}

	public virtual void Awake()
	{
		chatWindow = new Rect(0, Screen.height / 2, Screen.width, Screen.height / 2);
	}

	public virtual bool ChatFilter(string msg)
	{
		// The empty check must come first, because Substring(0, 1) throws on an empty string; only
		// slash-prefixed text returns true.
		if (!string.IsNullOrEmpty(msg) && msg.Substring(0, 1) == "/")
		{
			return true;
		}
		return false;
	}

	public virtual void GText(string newText, string sender)
	{
		networkView.RPC("ApplyTextGlobal", RPCMode.Others, newText, sender);
	}
}
