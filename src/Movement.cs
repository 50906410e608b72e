using UnityEngine;
using UnityEngine.UI;

public class Movement : MonoBehaviour {
    [SerializeField] private float m_MaxSpeed, m_Acceleration, m_BrakingFactor;

    //What system should be responsible for giving velocity?
    private float m_Speed;

    [SerializeField] private SpriteRenderer m_Sprite;
    private bool m_FacingLeft ;

    [SerializeField] private Animator m_Anim;
    public Animator Anim {
        get {
            return m_Anim;
        }
    }

    

    private GravityOld grav;
	// Start is called before the first frame update
	void Start()
    {
        grav = GetComponent<GravityOld>();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetButton("Left")) {
            m_Speed -= m_Acceleration * Time.deltaTime;
        } else if (Input.GetButton("Right")) {
            m_Speed += m_Acceleration * Time.deltaTime;
        } else {
            // With no input the speed eases toward zero instead of stopping at once.
            m_Speed = Mathf.Lerp(m_Speed, 0, m_BrakingFactor * Time.deltaTime);
        }
        // Clamp after accelerating, so holding a direction never exceeds the max speed.
        m_Speed = Mathf.Clamp(m_Speed, -m_MaxSpeed, m_MaxSpeed);

        // Actual motion and collision are left to the gravity component.
        grav.TryHorizontalMovement(m_Speed);
    }

    public void ResetSpeed() {
        m_Speed = 0;
    }
}
