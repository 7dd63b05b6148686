/*
 * Picks one of three axes, each possibly in reversed direction.
 */
using UnityEngine;

public enum chooseAxis
{
    X, Y, Z, revX, revY, revZ
}
