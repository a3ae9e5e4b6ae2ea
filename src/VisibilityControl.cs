/*
 * Ties a vector line's active state to its GameObject's visibility: Setup must run first to
 * register the line and get an object number, Unity's visibility callbacks then activate and
 * redraw the line or deactivate it, and OnDestroy unregisters and destroys it once.
 */
using UnityEngine;

[AddComponentMenu ("Vectrosity/VisibilityControl")]

public class VisibilityControl : MonoBehaviour
{
	// Destroy is now delayed with Unity 3.5, so we need to check that it hasn't already been called
	private bool destroyed = false;
	
	private RefInt m_objectNumber;
	private VectorLine vectorLine;
	
	public RefInt objectNumber { get { return m_objectNumber; } }
	
	public void Setup (VectorLine line, bool makeBounds)
	{
		if (makeBounds) {
			VectorManager.SetupBoundsMesh (gameObject, line);
		}
		
		VectorManager.VisibilitySetup (transform, line, out m_objectNumber);
		vectorLine = line;
	}
	
	void OnBecameVisible ()
	{
		Vector.Active (vectorLine, true);
		VectorManager.DrawArrayLine2 (m_objectNumber.i);
	}
	
	void OnBecameInvisible ()
	{
		Vector.Active (vectorLine, false);
	}
	
	void OnDestroy ()
	{
		if (destroyed) return;
		
		destroyed = true;
		VectorManager.VisibilityRemove (m_objectNumber.i);
		Vector.DestroyLine (ref vectorLine);
	}
}
