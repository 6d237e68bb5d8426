/*
 * Keeps open dialogues on a stack whose top is the active one; Current returns null when none are
 * open.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DialogueManager : BaseManager<DialogueManager>
{
	public YesNoDialogue DlgYesNo;
	public IconDialogue DlgIconSmall;
	public IconDialogue DlgIconBig;
	public Stack<IUIDialogue> DialogueStack = new Stack<IUIDialogue> ();
	
	public IUIDialogue Current {
		get { 
			if (DialogueStack.Count == 0)
				return null; 
			return DialogueStack.Peek ();
		}
	}
	
	public void PushDialogue (IUIDialogue dialogue)
	{
		DialogueStack.Push (dialogue);
	}
	
	/// <summary>
	/// Closes the top active dialogue.
	/// </summary>
	public void CloseTop ()
	{
		// Stack.Pop throws when the stack is empty, so this must only run while a dialogue is
		// open.
		IUIDialogue dlg = DialogueStack.Pop ();
		dlg.Close ();
	}
}
