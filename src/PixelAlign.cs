/*
 * Snaps this object's x and y to the pixel grid, either once in Start or every frame in
 * LateUpdate, reading the position from itself or from its parent.
 */
using UnityEngine;

public class PixelAlign : MonoBehaviour
{
    enum AlignTypes
    {
        constant,
        onStart
    }
    [SerializeField] AlignTypes m_AlignType;
    [SerializeField] private float m_PixelPerUnit = 16;
    [SerializeField] private bool m_UseParent;
    private Transform m_ToAlignTo;
    private float m_RoundedX, m_RoundedY;

    void Start()
    {
        m_ToAlignTo = m_UseParent ? transform.parent : transform;
        if (m_AlignType == AlignTypes.onStart)
        {
            Align();
        }
    }
    void LateUpdate()
    {
        if (m_AlignType == AlignTypes.constant)
        {
            Align();
        }
    }

    private void Align()
    {
        // Example at 16 pixels per unit: x = 1.03 gives 16.48, which rounds to 16 and divides back
        // to 1.0. The z value is kept as it is.
        m_RoundedX = Mathf.Round(m_ToAlignTo.position.x * m_PixelPerUnit) / m_PixelPerUnit;
        m_RoundedY = Mathf.Round(m_ToAlignTo.position.y * m_PixelPerUnit) / m_PixelPerUnit;

        transform.position = new Vector3(m_RoundedX, m_RoundedY, transform.position.z);
    }
}
