/*
 * Lets a traffic controller tell vehicles whether to stop or proceed.
 */
using UnityEngine;

public interface trafficRegulator
{
    trafficRegulatorMessages getMessage();
}
public enum trafficRegulatorMessages { stop, proceed}
