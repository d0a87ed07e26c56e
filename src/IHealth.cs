/*
 * Contract for objects that take integer damage and can die.
 */
using UnityEngine;

public interface IHealth
{
    void GetHit(int damage);
    void Death();
}
