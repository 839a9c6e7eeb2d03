/*
 * Subclasses implement PanelShown, which the panel controller calls each time it shows the panel.
 */
using UnityEngine;

public abstract class PooledPanel : MonoBehaviour
{
	// Public methods

	public abstract void PanelShown();

}
