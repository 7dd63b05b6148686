/*
 * Drives a wheeled vehicle through WheelColliders. Callers set goals with accelerate, steer,
 * brake, reverse and blink; each FixedUpdate moves the actual torque and steering toward them at
 * fixed rates, writes them to the wheels, poses visual wheels and steering rule, switches lights
 * and measures speed. Start ignores wheel-to-body collisions, picks visual axes and lowers the
 * center of mass; the collider and rigidbody getters call Start themselves if needed.
 */
using UnityEngine;

public class carScript : MonoBehaviour {

	[SerializeField] public GameObject bodyBase;

	public bool overrideSteering;

    /// <summary>
    /// Distance Start subtracts from the body rigidbody's centerOfMass along its local up axis; the
    /// gizmo previews the same shift in edit mode.
    /// </summary>
    [SerializeField] float lowerCenterOfMass;

    [Header("Dynamics:")]
    [SerializeField] public int initialCarMass = 15000;
	[SerializeField] public float maxTorque = 100;
	[SerializeField] public float maxBackTorque =10;
	/// <summary>
	/// torqueInc and torqueDec are rates per second: torquing rises toward a nonzero goal by
	/// torqueInc and falls toward zero by torqueDec.
	/// </summary>
	[SerializeField] float torqueInc = 10;
	[SerializeField] float torqueDec = 50;
	[SerializeField] float brakeTorque = 35;
	/// <summary>
	/// Torque goal reached at full steering lock when the goal is maxTorque; FixedUpdate blends
	/// linearly toward it as steering grows.
	/// </summary>
	[SerializeField] float steeringMaxTorque = 70;
	[SerializeField] float maxSteering = 50;
	[SerializeField] public float steeringInc = 150; /*in degrees/sec*/
    [SerializeField] public float steeringDec = 500; /*in degrees/sec. Should be bigger than steeringInc*/
    [SerializeField] public float compensationalSteering = 0.5f;

    /// <summary>
    /// steeringGoal, torqueGoal and braking are set by the public calls; steering and torquing are
    /// the current values FixedUpdate moves toward the goals.
    /// </summary>
    steeringDirection steeringGoal = steeringDirection.center;
    float steering;
	float torquing;
	float torqueGoal;
	float braking;
	bool reversing;

	[Header("Colliders:")]
    [SerializeField] WheelCollider[] allWheels;
    [SerializeField] WheelCollider[] torqueWheels;
    [SerializeField] WheelCollider[] steeringWheels;

    [Header("Visuals:")]
    [SerializeField] GameObject[] visualWheels;
    [SerializeField] GameObject[] visualSteeringWheels;
    /// <summary>
    /// When false the visual wheels copy the wheel colliders' world poses; when true they are
    /// turned by speed and steering around the chosen axes.
    /// </summary>
    public bool spinVWArtificially;
       [SerializeField] chooseAxis VWTorquingAxis;
       [SerializeField] chooseAxis VWSteeringAxis;
       [SerializeField] float VWSpinMultiplier;
    [SerializeField] GameObject visualRule;
       [SerializeField] chooseAxis visualRuleAxis;
       [SerializeField] float visualRuleMultiplier;
    [SerializeField] GameObject brakingLights;
       /// <summary>
       /// If set, brake lights also light whenever torquing is below brakesOnTorque.
       /// </summary>
       [SerializeField] public bool brakesOnWeakTorquing;
       [SerializeField] float brakesOnTorque;
    [SerializeField] GameObject reverseLights;
    [SerializeField] GameObject leftBlinker;
    [SerializeField] GameObject rightBlinker;
    [SerializeField] float blinkTime;
    Renderer[] renderers;
    float blinkerTimer;
    bool leftBlinking;
    bool rightBlinking;
        [SerializeField] bool hideInBeginning;
        [SerializeField] int unhideAfter;

    private Collider[] bodyColliders;
    private Rigidbody[] rigidbodies;
    private float speedInner;

    Vector3[] VWInitLocPosition;
    Vector3 VWTorquingAxisVector;
    Vector3 VWSteeringAxisVector;

    [Header("DEBUG:")]
    public bool OUT;
    public bool LINES;
    Vector3 previousPosition;



    /// <summary>
    /// Sets the goal to full forward or reverse torque as a magnitude; FixedUpdate adds the minus
    /// sign when reversing, and false sets it to zero so torque decays.
    /// </summary>
    public void accelerate(bool input = true) {

		if (input == true) {
			if (reversing == false ){
				torqueGoal = maxTorque;
			} else {
				torqueGoal = maxBackTorque;
			}
		} else {
			torqueGoal = 0;
		}

	}

	/// <summary>
	/// Scales input by the active cap and clamps to plus or minus that cap; with maxTorque 100, 0.4
	/// gives 40 and 1.5 gives 100.
	/// </summary>
	public void accelerate (float input) {
		if (reversing == false ){
			if (input * maxTorque > maxTorque) {
				torqueGoal = maxTorque;
			} else if (input * maxTorque < maxTorque * -1) {
				torqueGoal = maxTorque * -1;
			} else {
				torqueGoal = input * maxTorque;
			}
		} else if (input * maxBackTorque > maxBackTorque) {
			torqueGoal = maxBackTorque;
		} else if (input * maxBackTorque < maxBackTorque * -1) {
			torqueGoal = maxBackTorque * -1;
		} else {
			torqueGoal = input * maxBackTorque;
		}

	}

	/// <summary>
	/// Mass becomes initialCarMass plus weight, not current mass plus weight, so repeated calls do
	/// not add up; 15000 with 3000 gives 18000.
	/// </summary>
	public void addWeight (int weight) {

		Rigidbody bodyBaseRigidbody = bodyBase.GetComponent<Rigidbody>();
		bodyBaseRigidbody.mass = initialCarMass + weight;
		Debug.Log("mass changed to " + initialCarMass + "+" + weight + "=" + bodyBaseRigidbody.mass);

	}

	public void resetWeight () {

		Rigidbody bodyBaseRigidbody = bodyBase.GetComponent<Rigidbody>();
		bodyBaseRigidbody.mass = initialCarMass;

	}

	public void steer(steeringDirection input) {
		steeringGoal = input;

    }

	/// <summary>
	/// Takes effect only while overrideSteering is set; FixedUpdate then clamps the angle to plus
	/// or minus maxSteering.
	/// </summary>
	public void steer (float input) {
		if (overrideSteering) {
			steering = input;
		}
	}

	public void brake(bool input = true) {
		
		if(input == true) {
			braking = brakeTorque;
		} else {
			braking = 0;
		}
		
	}

	public void reverse(bool input = true) {
		reversing = input;
	}

	public Transform carTransform {
		get { return bodyBase.transform; }
		set { 
            bodyBase.transform.position = value.position;
            bodyBase.transform.rotation = value.rotation;
		}
	}

    public float getFullMass() {
        Rigidbody carBodyrb = bodyBase.GetComponent<Rigidbody>();
        return carBodyrb.mass;
    }

    public float speed {

        get {
            return speedInner;
        }

    }

    /// <summary>
    /// Calling Start early fills the arrays; Unity still calls Start itself later.
    /// </summary>
    public Collider[] getBodyColliders() {
        if (bodyColliders == null)
            Start();

        return bodyColliders;
    }

    public Collider[] getWheelColliders() {
        if (allWheels == null)
            Start();

        return allWheels;
    }

    public Rigidbody[] getRigidBodies() {
        if (rigidbodies == null)
            Start();

        return rigidbodies;
    }

    public void blink(bool input) {
        leftBlinking = input;
        rightBlinking = input;
    }

    public void blink(blinkerSide input) {

        switch (input) {
            case blinkerSide.none:
                leftBlinking = false;
                rightBlinking = false;
                break;

            case blinkerSide.right:
                rightBlinking = true;
                leftBlinking = false;
                break;

            case blinkerSide.left:
                leftBlinking = true;
                rightBlinking = false;
                break;

            case blinkerSide.both:
                leftBlinking = true;
                rightBlinking = true;
                break;
        }

    }

	void Start () {

        // Every body collider ignores every wheel collider, so the wheels never hit their own car
        // body.
        bodyColliders = bodyBase.GetComponentsInChildren<Collider>();
        foreach(WheelCollider oneWheel in allWheels) {
            foreach(Collider oneCollider in bodyColliders) {
                Physics.IgnoreCollision(oneCollider, oneWheel);
            }
        }
        rigidbodies = GetComponentsInChildren<Rigidbody>();

        foreach (Collider oneCollider in bodyColliders) {
            oneCollider.gameObject.tag = "movingCar";
        }

        VWInitLocPosition = new Vector3[visualWheels.Length];
        foreach (GameObject oneVWheel in visualWheels) {
            VWInitLocPosition[System.Array.IndexOf(visualWheels, oneVWheel)] = oneVWheel.transform.localPosition;
        }

        switch (VWTorquingAxis) {
		case chooseAxis.revX: VWTorquingAxisVector = new Vector3(-1, 0, 0);break;
		case chooseAxis.revY: VWTorquingAxisVector = new Vector3(0, -1, 0);break;
		case chooseAxis.revZ: VWTorquingAxisVector = new Vector3(0, 0, -1);break;
		case chooseAxis.X: VWTorquingAxisVector = new Vector3(1, 0, 0);break;
		case chooseAxis.Y: VWTorquingAxisVector = new Vector3(0, 1, 0);break;
		case chooseAxis.Z: VWTorquingAxisVector = new Vector3(0, 0, 1);break;
		}

		switch (VWSteeringAxis) {
		case chooseAxis.revX: VWSteeringAxisVector = new Vector3(-1, 0, 0);break;
		case chooseAxis.revY: VWSteeringAxisVector = new Vector3(0, -1, 0);break;
		case chooseAxis.revZ: VWSteeringAxisVector = new Vector3(0, 0, -1);break;
		case chooseAxis.X: VWSteeringAxisVector = new Vector3(1, 0, 0);break;
		case chooseAxis.Y: VWSteeringAxisVector = new Vector3(0, 1, 0);break;
		case chooseAxis.Z: VWSteeringAxisVector = new Vector3(0, 0, 1);break;
		}

        // centerOfMass is in the body's local space, so the shift is along the body's own up axis;
        // each run of Start lowers it again.
        Vector3 CoM = bodyBase.GetComponent<Rigidbody>().centerOfMass;
        CoM = CoM - Vector3.up * lowerCenterOfMass;
        bodyBase.GetComponent<Rigidbody>().centerOfMass = CoM;

        if (hideInBeginning) {
            hideForAWhile();
        }

    }

    /// <summary>
    /// Keeps the renderers of active game objects so unHide re-enables the same set; the timed
    /// unhide is scheduled only when hideInBeginning is set.
    /// </summary>
    public void hideForAWhile() {

        renderers = gameObject.GetComponentsInChildren<Renderer>(false);
        foreach (Renderer oneRenderer in renderers) {
            oneRenderer.enabled = false;
        }

        if (hideInBeginning) {
            this.Invoke("unHide", unhideAfter);
        }
	}

    void unHide() {
        foreach (Renderer oneRenderer in renderers) {
            oneRenderer.enabled = true;
        }
    }

	/// <summary>
	/// Runs per physics step, where Time.deltaTime equals the fixed step, so every rate below is
	/// per second.
	/// </summary>
	void FixedUpdate () {

        //calculating torquing
		if (torqueGoal == 0) {
			// With torqueDec 50 and a 0.02 s step, torquing 30 becomes 29; anything under 1 snaps
			// to 0 instead of crossing sign.
			if (System.Math.Abs(torquing) < torqueDec * Time.deltaTime) {
				torquing = 0;
			} else {
				torquing -= (torqueDec * Time.deltaTime) * (torquing / System.Math.Abs(torquing));
			}
		} else {
			//steering causes the torquing decrease
			float reallyTorquingGoal = torqueGoal * ((maxSteering - System.Math.Abs(steering)) / maxSteering) + torqueGoal * ( steeringMaxTorque / maxTorque) * ( System.Math.Abs(steering) / maxSteering);

			// The goal above blends toward torqueGoal times steeringMaxTorque over maxTorque as
			// steering grows: goal 100, max 100, steeringMaxTorque 70, maxSteering 50, steering 25
			// gives 50 + 35 = 85. Reversing flips its sign.
			if (reversing) {
				reallyTorquingGoal *= -1;
			}

			// Steps by at most torqueInc per second: with 10 and 0.02 s that is 0.2 per step, so 0
			// to 85 takes 425 steps, 8.5 s.
			if (System.Math.Abs(reallyTorquingGoal - torquing) < torqueInc * Time.deltaTime) {
				torquing = reallyTorquingGoal;
			} else {
				torquing += (torqueInc * Time.deltaTime) * ((reallyTorquingGoal - torquing) / System.Math.Abs(reallyTorquingGoal - torquing));
           }
        }
        
        //calculating steering
        if (overrideSteering == false) {

            if (steeringGoal == steeringDirection.right) {
                // May overshoot maxSteering by one increment before the next step clamps it: with
                // 150 and 0.02 s, 48 then 51, then 50.
                if (steering < maxSteering) {
                    steering += steeringInc * Time.deltaTime;
				} else {
					if (steering > maxSteering) {
						steering = maxSteering;
					}
				}
			} else if(steeringGoal == steeringDirection.left) {
                if (steering > -1 * maxSteering) {
                    steering -= steeringInc * Time.deltaTime;
				} else {
					if (steering < maxSteering * -1) {
						steering = maxSteering * -1;
					}
				}
			} else if (steeringGoal == steeringDirection.center) {
                // With steeringDec 500 and 0.02 s, 10 degrees per step, so 50 returns to 0 in 5
                // steps.
                if (System.Math.Abs(steering) > steeringDec * Time.deltaTime) {
                    steering -= steeringDec * Time.deltaTime * (steering / System.Math.Abs(steering));
                } else {
                    steering = 0;
                }
			}
		} else {

			if (steering > maxSteering) {
				steering = maxSteering;
			} else if (steering < maxSteering * -1) {
				steering = maxSteering * -1;
			}
        }
        
        //applying the torquing and braking
        foreach (WheelCollider oneTorqueWheel in torqueWheels) {
            oneTorqueWheel.motorTorque = torquing;
            oneTorqueWheel.brakeTorque = braking;
        }

       //applying the steering
        foreach (WheelCollider oneSteeringWheel in steeringWheels) {
            oneSteeringWheel.steerAngle = steering + compensationalSteering;
        }

       //applying the torquing and steering of body colliders to body visuals
        if (spinVWArtificially == false) {
            // visualWheels[i] must belong to allWheels[i], and visualWheels needs at least as many
            // entries.
            for (int i = 0; i < allWheels.Length; i++) {
                Vector3 newPos;
                Quaternion newRot;

                allWheels[i].GetWorldPose(out newPos, out newRot);

                visualWheels[i].transform.position = newPos;
                visualWheels[i].transform.rotation = newRot;
            }
        } else {
            foreach (GameObject oneVSWheel in visualSteeringWheels) {
                oneVSWheel.transform.localRotation = Quaternion.AngleAxis(steering, VWSteeringAxisVector);
            }
            foreach (GameObject oneVWheel in visualWheels) {
                // Position is reset, then the wheel turns by speed times VWSpinMultiplier degrees
                // this step, so spin accumulates; speed is unsigned, so reversing gives the
                // direction.
                oneVWheel.transform.localPosition = VWInitLocPosition[System.Array.IndexOf(visualWheels,oneVWheel)];

                float reversed = speed;
                if (reversing) {
                    reversed *= -1;
                }

                oneVWheel.transform.Rotate(VWTorquingAxisVector * reversed * VWSpinMultiplier, Space.Self);
            }
        }

        //applying the steering of body colliders to rules' visuals
        if (visualRule) {
			Vector3 visualRuleAxisVector;
			switch (visualRuleAxis) {
				case chooseAxis.revX: visualRuleAxisVector = new Vector3(-1, 0, 0); break;
				case chooseAxis.revY: visualRuleAxisVector = new Vector3(0, -1, 0); break;
				case chooseAxis.revZ: visualRuleAxisVector = new Vector3(0, 0, -1); break;
				case chooseAxis.X: visualRuleAxisVector = new Vector3(1, 0, 0); break;
				case chooseAxis.Y: visualRuleAxisVector = new Vector3(0, 1, 0); break;
				default: visualRuleAxisVector = new Vector3(0, 0, 1); break;
			}
            // Z is used for chooseAxis.Z and any value not matched above.
            visualRule.transform.localRotation = Quaternion.AngleAxis(steering * visualRuleMultiplier, visualRuleAxisVector);
        }

        //switching on or off the braking lights
		if (braking > 0 || ((torquing < brakesOnTorque) && (brakesOnWeakTorquing == true))) {
			// Reversing makes torquing negative, so with brakesOnWeakTorquing and a positive
			// threshold the brake lights stay on while reversing.
			if(brakingLights != null) brakingLights.SetActive(true);
		} else {
			if(brakingLights != null) brakingLights.SetActive(false);
		}

        //switching on or off the revering lights
		if (reversing == true) {
			if(reverseLights != null) reverseLights.SetActive(true);
		} else {
			if(reverseLights != null) reverseLights.SetActive(false);
        }

        //blinking
        if (rightBlinker != null && leftBlinker != null) {
            // The timer runs from 0 to blinkTime and resets; lights are off for the first half and
            // follow the flags in the second, so with blinkTime 1 a blinker is lit from 0.5 s to 1
            // s.
            if (blinkerTimer > blinkTime) {
                blinkerTimer = 0;
            } else {
                blinkerTimer += Time.deltaTime;

                if (blinkerTimer > blinkTime / 2) {

                    if (rightBlinking == true) {
                        rightBlinker.SetActive(true);
                    } else {
                        rightBlinker.SetActive(false);
                    }

                    if (leftBlinking == true) {
                        leftBlinker.SetActive(true);
                    } else {
                        leftBlinker.SetActive(false);
                    }

                } else {

                    rightBlinker.SetActive(false);
                    leftBlinker.SetActive(false);
                }
            }
        }

        //calculating speed
        if (previousPosition != Vector3.zero) {
            // Distance since the previous step over the step time; while previousPosition is the
            // zero vector, as on the first step, speed is left unchanged.
            speedInner = Vector3.Distance(previousPosition, carTransform.position)/Time.deltaTime;
        }
        previousPosition = carTransform.position;
    }


    ///debug
    void OnDrawGizmosSelected() {

        // Draws three 0.1-unit lines from the center of mass along forward, right and up; any
        // exception, such as a missing Rigidbody, is swallowed and nothing is drawn.
        if (LINES) {
            if (Application.isPlaying) {
                try {
                    Vector3 ahAlpha = bodyBase.transform.position + bodyBase.GetComponent<Rigidbody>().centerOfMass;
                    Vector3 ahOmegaForward = bodyBase.transform.position + bodyBase.GetComponent<Rigidbody>().centerOfMass + 0.1f * bodyBase.transform.forward;
                    Vector3 ahOmegaRight = bodyBase.transform.position + bodyBase.GetComponent<Rigidbody>().centerOfMass + 0.1f * bodyBase.transform.right;
                    Vector3 ahOmegaUp = bodyBase.transform.position + bodyBase.GetComponent<Rigidbody>().centerOfMass + 0.1f * bodyBase.transform.up;

                    Gizmos.color = Color.grey;
                    Gizmos.DrawLine(ahAlpha, ahOmegaForward);
                    Gizmos.DrawLine(ahAlpha, ahOmegaRight);
                    Gizmos.DrawLine(ahAlpha, ahOmegaUp);

                }
                catch { }

            } else {
                // Outside play mode Start has not lowered the center of mass, so the lines are
                // shifted down by lowerCenterOfMass to preview it.
                try {
                    Vector3 ahAlpha = bodyBase.transform.position + bodyBase.GetComponent<Rigidbody>().centerOfMass - bodyBase.transform.up * lowerCenterOfMass;
                    Vector3 ahOmegaForward = bodyBase.transform.position + bodyBase.GetComponent<Rigidbody>().centerOfMass + 0.1f * bodyBase.transform.forward - bodyBase.transform.up * lowerCenterOfMass;
                    Vector3 ahOmegaRight = bodyBase.transform.position + bodyBase.GetComponent<Rigidbody>().centerOfMass + 0.1f * bodyBase.transform.right - bodyBase.transform.up * lowerCenterOfMass;
                    Vector3 ahOmegaUp = bodyBase.transform.position + bodyBase.GetComponent<Rigidbody>().centerOfMass + 0.1f * bodyBase.transform.up - bodyBase.transform.up * lowerCenterOfMass;

                    Gizmos.color = Color.grey;
                    Gizmos.DrawLine(ahAlpha, ahOmegaForward);
                    Gizmos.DrawLine(ahAlpha, ahOmegaRight);
                    Gizmos.DrawLine(ahAlpha, ahOmegaUp);
                 
                }
                catch { }

            }

        }
    }


}
