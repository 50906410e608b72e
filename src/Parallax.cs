/*
 * Moves a layer from its start by the tracked object's travel divided by per-axis scales; an axis
 * with scale 0 stays fixed.
 */
using UnityEngine;

public class Parallax : MonoBehaviour
{
    public GameObject toTrack;

    Vector3 startPosition;
    Vector3 toTrackStartPosition;

    public float movementScaleX;
    public float movementScaleY;

    // Start is called before the first frame update
    void Start()
    {
        startPosition = transform.position;
        toTrackStartPosition = toTrack.transform.position;
    }

    // Update is called once per frame
    void Update()
    {
        // Example: scale X 4 with the tracked object 8 units right of its start puts the layer 2
        // units right of its own start.
        Vector3 travelDistance = toTrack.transform.position - toTrackStartPosition;

        // Each zero check keeps that axis out of the division, and both zero leave the layer where
        // it is.
        if (movementScaleX == 0 && movementScaleY == 0)
        {
            transform.position = transform.position;
        }
        else if (movementScaleX == 0)
        {
            transform.position = startPosition + new Vector3(0f, travelDistance.y * 1 / movementScaleY, 0f);
        }
        else if (movementScaleY == 0)
        {
            transform.position = startPosition + new Vector3(travelDistance.x * 1 / movementScaleX, 0f, 0f);
        }
        else
        {
            transform.position = startPosition + new Vector3(travelDistance.x * 1 / movementScaleX, travelDistance.y * 1 / movementScaleY, 0f);
        }

    }    
}
