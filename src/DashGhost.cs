/*
 * Places one dash afterimage along the path, copies the sprite and scale it mirrors, then fires
 * its animation.
 */
using UnityEngine;

public class DashGhost : MonoBehaviour
{
    private SpriteRenderer sr;
    private Animator anim;


    // Start is called before the first frame update
    void Start()
    {
        sr = GetComponent<SpriteRenderer>();
        anim = GetComponent<Animator>();

    }

    public void SetDashGhost(int index, int total, Vector3 startPos, Vector3 endPos, SpriteRenderer sprite)
    {
        // Index runs from 1 to total; e.g. total 5 and index 3 give ratio 0.5, the midpoint.
        float ratio = Mathf.InverseLerp(1, total, index);
        transform.position = Vector3.Lerp(startPos, endPos, ratio);

        transform.localScale = sprite.transform.localScale;

        sr.sprite = sprite.sprite;

        anim.SetTrigger("Trigger");
    }
}
