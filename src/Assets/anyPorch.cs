/*
 * An empty interface: a type implementing it takes on no members.
 */
using UnityEngine;

public interface anyPorch
{
}
