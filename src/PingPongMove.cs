/*
 * Moves an object at a constant speed from a random starting direction and bounces it off walls,
 * using four probe transforms that are point-tested against the wall layers each frame. A bounce
 * reverses the axis of the wall that was hit and can also turn the object away from the player on
 * the other axis. A small random nudge each frame keeps the path from repeating.
 */
using UnityEngine;

public class PingPongMove : MonoBehaviour
{
    Vector2 bottomLeft = new Vector2();
    Vector2 topRight = new Vector2();
    [SerializeField] Transform _top;
    [SerializeField] Transform _bot;
    [SerializeField] Transform _left;
    [SerializeField] Transform _right;
    [SerializeField] LayerMask _wallLayers;
    [SerializeField] float speed;
    [SerializeField] private float _variance;
    Vector2 _direction;
    [SerializeField] Vector2 scale;
    [SerializeField] SpriteRenderer _sr;


    Transform _transform;
    Transform _player;
    void Start()
    {
        _transform = transform;
        _player = PublicVars.instance.Player;

        // Each axis keeps or flips its sign with even odds, because Random.Range(0, 2) returns 0
        // or 1.
        scale = new Vector2(Random.Range(0, 2) == 1 ? scale.x : -scale.x, Random.Range(0, 2) == 1 ? scale.y : -scale.y);

        _direction = new Vector2(Random.value - 0.5f, Random.value - 0.5f).normalized * speed;
    }

    void Update()
    {
        _transform.position += (Vector3)(_direction * Time.deltaTime);

        if (Physics2D.OverlapPoint(_top.position, _wallLayers) || Physics2D.OverlapPoint(_bot.position,_wallLayers))
        {
            // True when the velocity's x sign points at the player; e.g. object at x 0, player at
            // x 5, velocity x +2 gives true, so x flips to -2.
            bool towardsPlayer = (_transform.position.x - _player.transform.position.x < 0) != (_direction.x < 0);

            _direction = new Vector2(_direction.x * (towardsPlayer == true ? -1 : 1), -_direction.y);
        }

        if (Physics2D.OverlapPoint(_left.position, _wallLayers) || Physics2D.OverlapPoint(_right.position, _wallLayers))
        {
            bool towardsPlayer = (_transform.position.y - _player.transform.position.y < 0) != (_direction.y < 0);

            _direction = new Vector2(-_direction.x, _direction.y * (towardsPlayer == true ? -1 : 1));

        }
        // The nudge only ever adds leftward and upward amounts, scaled by frame time and
        // _variance.
        _direction += Vector2.left * Random.value * Time.deltaTime * _variance  + Vector2.up * Random.value * Time.deltaTime * _variance;
        // Renormalizing after the nudge keeps the speed fixed at speed.
        _direction = _direction.normalized * speed;

        _sr.flipX = _direction.x < 0;
    }
}
