/*
 * Writes a fixed server label into its TextMeshPro text at start.
 */
using TMPro;
using UnityEngine;

public class VServer : MonoBehaviour {
	public TextMeshProUGUI Text;

	void Start () {
		Text.text = "Midelio";
	}
}
