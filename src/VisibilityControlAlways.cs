// Visibility Control - "Always Visible" script
// Attach to object with a VectorLine so it's not culled
// Doesn't check for dead object references; destroy object with either
// Destroy(object) or Vector.DestroyLine.

using UnityEngine;

[AddComponentMenu("Vectrosity/VisibilityControlAlways")]
public class VisibilityControlAlways : MonoBehaviour
{
    private RefInt m_objectNumber;
    public RefInt objectNumber {
        get { return m_objectNumber; }
    }

    private VectorLine vectorLine;

    public void Setup(VectorLine line)
    {
        // VisibilitySetup fills m_objectNumber, which OnDestroy needs; if Setup is never called,
        // OnDestroy uses a null reference.
        VectorManager.VisibilitySetup(transform, line, out m_objectNumber);
        // The line is drawn once here; this component does no culling of its own.
        VectorManager.DrawArrayLine2(m_objectNumber.i);
        vectorLine = line;
    }

    private bool destroyed = false;
    void OnDestroy()
    {
        // The flag makes the removal and the line destruction run only once, even if OnDestroy is
        // reached again.
        if (destroyed) return;
        destroyed = true;
        VectorManager.VisibilityRemove(m_objectNumber.i);
        Vector.DestroyLine(ref vectorLine);
    }
}
