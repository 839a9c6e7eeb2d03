/*
 * Dialog box view that sets its label text, turning literal backslash-n pairs into line breaks,
 * and tells whether a new description would change it.
 */
using UnityEngine;
using System;
using TMPro;

public class FTUECharactersDialog : MonoBehaviour
{
	public TextMeshProUGUI Text;
	public GameObject Dialog;
	
	public void UpdateText(string description)
	{
		Text.text = description.Replace("\\n", "\n");
		Text.transform.localScale = Vector2.one;
	}

	public bool HasToUpdateDialog(string description)
	{
		return !Text.isActiveAndEnabled || !Text.text.Equals(description);
	}
}
