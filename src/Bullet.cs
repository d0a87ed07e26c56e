/*
 * Moves a projectile straight forward every frame and destroys it once its travelled distance
 * reaches MaxDistance. On any trigger contact it passes its damage to an IHealth component, if the
 * other collider has one, and then destroys itself.
 */
using UnityEngine;

public class Bullet : MonoBehaviour
{
    [SerializeField] private float BulletSpeed;
    [SerializeField] private LayerMask TargetLayer;
    [SerializeField] private int LayerNPC;
    [SerializeField] private int LayerPlayer;
    [SerializeField] private Rigidbody rb;
    [SerializeField] private float MaxDistance = 200f;
    float _currentDistance;
    private int _Damage;
    private bool _IsForPlayer;

    void Update()
    {
        MoveBullet();
        // Distance is summed from speed and frame time rather than measured; for example, at speed
        // 50 it reaches the default 200 after 4 seconds.
        _currentDistance += BulletSpeed * Time.deltaTime;
        if (_currentDistance >= MaxDistance) Destroy(gameObject);
    }

    /// <summary>
    /// A speed of zero or less keeps the prefab's BulletSpeed, and Weapon passes 0, so only the
    /// damage changes there.
    /// </summary>
    public void SetParammeters(float s, int d)
    {
        if (s > 0) BulletSpeed = s;
        _Damage = d;
    }

    public void MoveBullet()
    {
        transform.Translate(Vector3.forward * BulletSpeed * Time.deltaTime);
    }

    private void OnTriggerEnter(Collider other)
    {
        IHealth target = other.GetComponent<IHealth>();

        if (target != null)
        {
            target.GetHit(_Damage);
        }

        Destroy(gameObject);
    }

}
