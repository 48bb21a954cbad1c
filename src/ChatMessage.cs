/*
 * Fills one chat row from a conversation entry and grows the row's minimum height so long messages
 * get more lines.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatMessage : MonoBehaviour
{
	public Image Dp;

	public Text senderName;

	public Text messageTxt;

	public Text msgTimeTxt;

	public LayoutElement layout;

	private int minChar = 39;

	public void Init(ChatGetCall.ConversationList conversation)
	{
		// Extra lines are the message length divided by 39, rounded up, and only past 39
		// characters: an 80-character message gives 2 remainder 2, so 3 lines and minHeight grows
		// by 90.
		int extraLines = 0;
		if (conversation.message.Length > this.minChar)
		{
			extraLines = conversation.message.Length / this.minChar;
			if (conversation.message.Length % this.minChar > 0)
			{
				extraLines++;
			}
		}
		this.layout.minHeight += extraLines * 30;
		this.senderName.text = conversation.name;
		this.messageTxt.text = conversation.message;
		this.msgTimeTxt.text = conversation.elapsed_time;
	}
}
