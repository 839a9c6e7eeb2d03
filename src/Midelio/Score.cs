/*
 * Component holding a name and a score as text, both hidden from the inspector.
 */
using UnityEngine;

namespace Midelio
{
	public class Score : MonoBehaviour
	{
		[HideInInspector]
		public string Name;
		[HideInInspector]
		public string PlayerScore;

    }
}
