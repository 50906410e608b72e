/*
 * Eases m_Target's local position from m_StartPos toward m_TargetTarget's local position with a
 * smoothstep over m_EffectiveMoveTime seconds, counted from m_Timer. ResetStartPos captures a
 * world position, and SetTargetTargetPosition applies it and restarts the ease from there.
 * SetNewTarget and ResetTarget re-parent the target container.
 */
using UnityEngine;

public class LeadingCameraTarget : MonoBehaviour 
{

	[SerializeField] private float m_MoveTime;
	private float m_EffectiveMoveTime;
	private float m_Timer;

	[SerializeField] private Transform m_TargetTarget;

	[SerializeField] private Transform m_Target;
	[SerializeField] private Transform m_TargetContainer;
	private Transform _originalParent;
	private Vector3 m_StartPos;
	private Vector3 m_Offset;
	private float m_Ratio;

	// Use this for initialization
	void Start () 
	{
		m_Offset = m_TargetTarget.localPosition;
		m_Timer = Time.time;
		m_EffectiveMoveTime = m_MoveTime / 2;
		_originalParent = m_TargetContainer.parent;

	}

	void Update()
	{
		m_Ratio = Mathf.InverseLerp(m_Timer, m_Timer + m_EffectiveMoveTime, Time.time);
		m_Ratio = Mathf.SmoothStep(0, 1, m_Ratio);
		m_Target.localPosition = Vector3.Lerp(m_StartPos, m_TargetTarget.localPosition, m_Ratio);
	}

	public void ResetStartPos()
	{
		m_StartPos = m_Target.position; 
	}

	public void SetTargetTargetPosition()
	{
		m_Target.position = m_StartPos;
		m_StartPos = m_Target.localPosition;
		// The new duration is the move time minus what was left of the old ease. For example, with
		// a move time of 2, an effective time of 1 and 0.4 seconds elapsed, the new duration is 2
		// − 0.6 = 1.4; a finished ease gives the full 2.
		m_EffectiveMoveTime = m_MoveTime - Mathf.Clamp(m_EffectiveMoveTime - (Time.time - m_Timer),0f,m_MoveTime);

		m_Timer = Time.time;
	}

	public void SetNewTarget(Transform target)
	{
		m_TargetContainer.position = target.position;
		m_TargetContainer.transform.parent = target;
	}

	public void ResetTarget()
	{
		m_TargetContainer.position = _originalParent.position;
		m_TargetContainer.transform.parent = _originalParent;
	}
}
