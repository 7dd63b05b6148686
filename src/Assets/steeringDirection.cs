/*
 * Which way the steering is turned: left, right, or center.
 */
using UnityEngine;

public enum steeringDirection
{
    left, right, center
}
