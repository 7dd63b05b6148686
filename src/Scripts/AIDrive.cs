/*
 * Drives a car along chains of path nodes: each frame Update steers toward the current node, casts
 * forward sensor rays and accelerates, slows or brakes by what they hit, and advances node by
 * node, picking the next path near the end either at random or from an assigned route. Start
 * caches carScript, the main object and every path, snapshots the tunable values, then schedules
 * lateStart to choose a starting path and slowUpdate to poll inspector triggers. Virtual mode
 * turns physics off and slides the transform toward the node instead. Craziness levels enable
 * overtaking, where timed invokes probe the neighbouring lane and the target node is shifted
 * sideways; the Remembered fields hold values swapped out meanwhile.
 */
using UnityEngine;

public class AIDrive : MonoBehaviour {

	#region inspectorFieldsPublic

	[SerializeField]
	public path path;					// path that is to be followed
	[SerializeField]
	public bool randomRoads;			// if true, car is to take random paths

	/// <summary>
	/// When true, lateStart skips choosing a starting path, so a restored car keeps whatever path
	/// it already has.
	/// </summary>
	public bool deserialized = false;	// true if it was deserialized

	#endregion
	#region AI_Setting_fields_1

	/// <summary>
	/// Radius within which a node, or in virtual mode the cargo destination's zeroPorch, counts as
	/// reached; compared against straight-line distance.
	/// </summary>
	[SerializeField]
	private float distanceOfReaching = 0.1f;
	/// <summary>
	/// Throttle fraction passed to carScript.accelerate by goOn; slowDownGently and the turn
	/// slowdown scale it further, and overtaking or craziness 2 and 3 force it to 1.
	/// </summary>
	[SerializeField][Range(0,1)]
	public float maxFromCarTorque = 1;

	/// <summary>
	/// When set, Start switches on overrideSteering, brakesOnWeakTorquing and spinVWArtificially in
	/// carScript.
	/// </summary>
	[SerializeField]
	private bool switchCarScriptChecks;

	/// <summary>
	/// goOn does nothing unless this is true, so with it off this script never releases the brake
	/// through goOn.
	/// </summary>
	[SerializeField]
	private bool accelerateAutomatically;
	/// <summary>
	/// When set, lateStart calls findPath to start at the nearest node of any path instead of node
	/// 0 of path.
	/// </summary>
	[SerializeField]
	private bool autoFindPath;

	/// <summary>
	/// Snapshot taken in Start, retaken by startOvertaking and setCraziness only while craziness is
	/// below 2, and written back by stopOvertakingPhase2 and setCraziness levels 0 and 1.
	/// </summary>
	private float maxFromCarTorqueRemembered;

	/// <summary>
	/// Seconds over which Steer blends from prevSteering to the new target after each node change.
	/// </summary>
	[SerializeField]
	private float steeringTime;

	[Header("Slowing Down:")]
	[SerializeField]
	private bool slowBeforeTurns;
	private bool slowBeforeTurnsRemembered;

	/// <summary>
	/// How many nodes before a path's end the car slows (with slowBeforeTurns) and decides its next
	/// path. With 10 nodes and 3: goOn slows once nodeIndex is 7 or more, and reaching node 7 or 8
	/// triggers chooseWhereToTurn.
	/// </summary>
	[SerializeField]
	private int onNodesToEnd;

	/// <summary>
	/// Factor goOn applies to maxFromCarTorque near the path end.
	/// </summary>
	[SerializeField][Range(0,1)]
	private float BeforeTurnsMultiplier;

	/// <summary>
	/// Factor slowDownGently applies to maxFromCarTorque when an obstacle is beyond the critical
	/// distance.
	/// </summary>
	[SerializeField][Range(0,1)]
	private float onSensorMultiplier;
	private float onSensorMultiplierRemembered;

	private float sideSensorsAngleRemembered;

	public bool leftSideSensor;
	private bool leftSideSensorRemembered;
	private bool rightSideSensorRemembered;
 
	#endregion
	#region inspectorFieldsPublic_2
	[Header("Craziness:")]
	[Range(0,3)]
	public int craziness;
	/// <summary>
	/// Sideways distance used both to shift the target node into the other lane and to place the
	/// overtake probe rays; nextlane gives its sign along carTransform.right.
	/// </summary>
	public float overtakeLeftOffset;
	/// <summary>
	/// Range of the three parallel probe rays cast from the shifted lane.
	/// </summary>
	public float overtakeSensorLength;

	#endregion

	#region sensorsSettings

	[Header("Sensors:")]
	public float sensorLength = 0.8f;
	/// <summary>
	/// Forward offset of the ray origins from carTransform.
	/// </summary>
	public float frontSensorDistance = 0.13f;
	public float sensorsHeight = -0.02f;
	/// <summary>
	/// Lateral gap between the center origin and the right and left origins; each angled side ray
	/// starts from the matching right or left origin.
	/// </summary>
	public float sensorsOffset = 0.027f;
	/// <summary>
	/// Degrees added to steering for the right side ray and subtracted for the left one.
	/// </summary>
	public float sideSensorsAngle = 10f;
	public float sideSensorsLength = 0.6f;
	/// <summary>
	/// Obstacle distance below which the car brakes fully instead of slowing; measured from the car
	/// to the hit object's transform, not to the hit point.
	/// </summary>
	public float criticalDistance = 0.5f;
	/// <summary>
	/// For other cars only, scales the critical distance by maxFromCarTorque, e.g. 0.5 times 0.6
	/// gives 0.3.
	/// </summary>
	public bool CDDependsOnTorque = true;
	public bool centerSensor = true;
	public bool leftSensor = true;
	public bool rightSensor = true;
	public bool rightSideSensor = true;
	
	#endregion

	[Header("Virtual movement:")]
	public float virtSpeedDenom;
	/// <summary>
	/// When leaving virtual mode, a participant closer than this makes the car jump this far
	/// forward.
	/// </summary>
	public float dropVirtMinDistance = 0.4f;

	#region debugSettingFields

	[Header("Debug:")]
	public bool OUT;
	public bool LINES;
	public bool NOT_SPAWNED;
	/// <summary>
	/// These three are one-shot triggers: slowUpdate runs the action and clears the flag.
	/// </summary>
	public bool SET_VIRTUAL;
	public bool DROP_VIRTUAL;
	public bool AUTO_PATH;
	public bool SET_CRAZINESS;
	#endregion

	#region debug_fields
	/// <summary>
	/// -1 or 1; sign of the lateral shift of the overtake probe rays. With -1 they lie left of the
	/// car, with 1 to its right.
	/// </summary>
	public int nextlane = -1;
	public int nodeIndex;			// number of node that is being observed
	public Vector3 nodePosition;
	public int numberOfNodes;
	/// <summary>
	/// Degrees; positive when the node lies to the car's right, since it comes from the node's
	/// local x.
	/// </summary>
	private float steering;
	/// <summary>
	/// Time since the last node change; reset by gotoNextPoint and assignNewPath to restart the
	/// steering blend.
	/// </summary>
	private float steeringTimePart;
	/// <summary>
	/// Last settled steering angle, the starting point of the next blend.
	/// </summary>
	private float prevSteering;
	private bool braking;

	/// <summary>
	/// Cleared only by craziness 3, after which stop signals are ignored.
	/// </summary>
	private bool stopsOnLights = true;

	public path [] paths;		//array of all the paths that is being followed one by one
	private path [] allExistingPaths; // all the paths, found by main, are cnetained here
	public int currentPath;		//number of currently observed path in paths array
	public bool virtualMovement;	// if true, the car does not move but passes

	private Collider[] wheelColliders;	//collider components of the wheels
	private Collider[] bodyColliders;	//collider cpomponent of the body of the car
	private Rigidbody[] rigidBodies;	//rigidbodies that should be set as kynematic on virtual passing


	private carScript carScript;
	private main main;
	public Transform carTransform;

	/// <summary>
	/// Set once nextPath is chosen so chooseWhereToTurn decides only once per path; cleared when
	/// the next path is assigned.
	/// </summary>
	public bool decidedWhereToTurn;
	public path nextPath;

	private participant thisPart;

	/// <summary>
	/// True while the target node is shifted into the other lane.
	/// </summary>
	public bool overtaking;
	/// <summary>
	/// setCraziness sets this for levels 1 to 3; it gates the overtake logic in Update and
	/// onFacingObstacle and the orange gizmos.
	/// </summary>
	private bool overtaker;		// if craziness>1 this is set true

	#endregion

	#region debugFunctions
	/// <summary>
	/// Draws the rays checkAnObstacle casts, plus the overtake probe rays when overtaker is set,
	/// for the selected car in the editor.
	/// </summary>
	private void OnDrawGizmosSelected() {
		if (LINES){
		try {
		Vector3 sensorStartPos = carTransform.position;
		sensorStartPos += frontSensorDistance*carTransform.forward;
		sensorStartPos += sensorsHeight*carTransform.up;
		Vector3 sensorEndPos = sensorStartPos + Quaternion.AngleAxis(steering, carTransform.up) * carTransform.forward * sensorLength;
		if (centerSensor)Gizmos.DrawLine(sensorStartPos, sensorEndPos);
		sensorStartPos += sensorsOffset*carTransform.right;
		sensorEndPos = sensorStartPos + Quaternion.AngleAxis(steering, carTransform.up) * carTransform.forward * sensorLength;
		if (rightSensor)Gizmos.DrawLine(sensorStartPos, sensorEndPos);
		sensorEndPos = sensorStartPos + Quaternion.AngleAxis(sideSensorsAngle+steering, carTransform.up) * carTransform.forward * sideSensorsLength;
		if (rightSideSensor)Gizmos.DrawLine(sensorStartPos, sensorEndPos);
		sensorStartPos -= sensorsOffset*2*carTransform.right;
		sensorEndPos = sensorStartPos + Quaternion.AngleAxis(steering, carTransform.up) * carTransform.forward * sensorLength;
		if (leftSensor)Gizmos.DrawLine(sensorStartPos, sensorEndPos);
		sensorEndPos = sensorStartPos + Quaternion.AngleAxis(-1f*sideSensorsAngle+steering, carTransform.up) * carTransform.forward * sideSensorsLength;
		if (leftSideSensor)Gizmos.DrawLine(sensorStartPos, sensorEndPos);

		//overtaking gizmos*************************************************************

		if (overtaker){
			Color color = new Color(1f,0.7f,0f,0.5f);
			Gizmos.color = color;
			// Three probe rays: one at the shifted origin, one sensorsOffset to its right and one
			// sensorsOffset to its left, matching startOvertaking.
			sensorStartPos = carTransform.position + sensorsHeight*carTransform.up+ overtakeLeftOffset*carTransform.right*nextlane;
			sensorEndPos = sensorStartPos + Quaternion.AngleAxis(steering, carTransform.up) * carTransform.forward * overtakeSensorLength;
			
			Gizmos.DrawLine(sensorStartPos, sensorEndPos);

			sensorStartPos += carTransform.right * sensorsOffset;
			sensorEndPos = sensorStartPos + Quaternion.AngleAxis(steering, carTransform.up) * carTransform.forward * overtakeSensorLength;
			
			Gizmos.DrawLine(sensorStartPos, sensorEndPos);

			sensorStartPos += carTransform.right * sensorsOffset*-2;
			sensorEndPos = sensorStartPos + Quaternion.AngleAxis(steering, carTransform.up) * carTransform.forward * overtakeSensorLength;
			
			Gizmos.DrawLine(sensorStartPos, sensorEndPos);
		}
	} catch {
		Vector3 sensorStartPos = transform.position; // this 'try-catch' needed for editor debug to work in any moment
		sensorStartPos += frontSensorDistance*transform.forward;						//so that gizmos are get drawnproperly in any editor mode
		sensorStartPos += sensorsHeight*transform.up;
		Vector3 sensorEndPos = sensorStartPos;
		sensorEndPos += sensorLength * transform.forward;
		if (centerSensor) Gizmos.DrawLine(sensorStartPos, sensorEndPos);
		sensorStartPos += sensorsOffset*transform.right;
		sensorEndPos = sensorStartPos;
		sensorEndPos += sensorLength * transform.forward;
		if (rightSensor)Gizmos.DrawLine(sensorStartPos, sensorEndPos);
		sensorEndPos = sensorStartPos;
		// Without a steering angle the side ray end is built from cos and sin: with 10 degrees and
		// length 0.6 it ends about 0.59 forward and 0.10 to the right.
		sensorEndPos +=  Mathf.Cos(Mathf.Deg2Rad*sideSensorsAngle)* sideSensorsLength * transform.forward;
		sensorEndPos +=  Mathf.Sin(Mathf.Deg2Rad*sideSensorsAngle)* sideSensorsLength * transform.right;
		if (rightSideSensor)Gizmos.DrawLine(sensorStartPos, sensorEndPos);
		sensorStartPos -= sensorsOffset*2*transform.right;
		sensorEndPos = sensorStartPos;
		sensorEndPos += sensorLength * transform.forward;
		if (leftSensor) Gizmos.DrawLine(sensorStartPos, sensorEndPos);
		sensorEndPos =sensorStartPos;
		sensorEndPos += Mathf.Cos(Mathf.Deg2Rad*sideSensorsAngle)* sideSensorsLength * transform.forward;
		sensorEndPos -=  Mathf.Sin(Mathf.Deg2Rad*sideSensorsAngle)* sideSensorsLength * transform.right;
		if (leftSideSensor) Gizmos.DrawLine(sensorStartPos, sensorEndPos);

		//overtaking gizmos*************************************************************

		if (overtaker){
			Color color = new Color(1f,0.7f,0f,0.5f);
			Gizmos.color = color;
			sensorStartPos = transform.position + sensorsHeight*transform.up+ overtakeLeftOffset*transform.right*nextlane;
			sensorEndPos = sensorStartPos + Quaternion.AngleAxis(steering, transform.up) * transform.forward * overtakeSensorLength;
			
			Gizmos.DrawLine(sensorStartPos, sensorEndPos);

			sensorStartPos += transform.right * sensorsOffset;
			sensorEndPos = sensorStartPos + Quaternion.AngleAxis(steering, transform.up) * transform.forward * overtakeSensorLength;
			
			Gizmos.DrawLine(sensorStartPos, sensorEndPos);

			sensorStartPos += transform.right * sensorsOffset*-2;
			sensorEndPos = sensorStartPos + Quaternion.AngleAxis(steering, transform.up) * transform.forward * overtakeSensorLength;
			
			Gizmos.DrawLine(sensorStartPos, sensorEndPos);
		}
	}
	}
	}

	#endregion
	/// <summary>
	/// carTransform comes from carScript, so carScript must be fetched first; the Remembered
	/// snapshot is taken before any craziness change can alter the values.
	/// </summary>
	void Start () {
		carScript = GetComponent<carScript>();
		carTransform = carScript.carTransform;
		main = GameObject.Find("GAME").GetComponent<main>();
		allExistingPaths = main.pathsObject.GetComponentsInChildren<path>();
		maxFromCarTorqueRemembered = maxFromCarTorque;
		onSensorMultiplierRemembered = onSensorMultiplier;
		slowBeforeTurnsRemembered = slowBeforeTurns;
		sideSensorsAngleRemembered = sideSensorsAngle;
		leftSideSensorRemembered = leftSideSensor;
		rightSideSensorRemembered = rightSideSensor;
		if(switchCarScriptChecks){
		carScript.overrideSteering = true;
		carScript.brakesOnWeakTorquing = true;
		carScript.spinVWArtificially = true;

		}
		// thisPart stays null when no participant is attached, which makes checkVirtualArrived do
		// nothing.
		try{
			thisPart = GetComponent<participant>();
		} catch{
			thisPart = null;
		}
		// lateStart runs once 0.3 s later; slowUpdate repeats every second from 1 s on.
		Invoke("lateStart", 0.3f);
		InvokeRepeating("slowUpdate", 1, 1);

	}

	/// <summary>
	/// Picks the starting path unless deserialized, then goOn starts the car moving.
	/// </summary>
	private void lateStart(){
		if (!deserialized){
			if (autoFindPath) {
				findPath();
			} else {
				assignNewPath(path);
			}
		}
		goOn();
	}

	/// <summary>
	/// Each flag is cleared before its action so the action fires once per tick of the inspector
	/// toggle.
	/// </summary>
	private void slowUpdate(){
		if (SET_VIRTUAL){
			SET_VIRTUAL = false;
			setVirtual();
		}
		if (DROP_VIRTUAL){
			DROP_VIRTUAL = false;
			dropVirtual();
		}
		if (SET_CRAZINESS){
			SET_CRAZINESS = false;
			setCraziness(craziness);
		}
	}
	
	/// <summary>
	/// The node override runs first so Steer aims at the shifted position. When no sensor hits,
	/// goOn resumes and any queued startOvertaking is cancelled. The node reach check runs in both
	/// physical and virtual modes.
	/// </summary>
	void Update () {

		//override node Position to the middle thing when overtaking.
		if (overtaker){
			ifMoveNodeWhileOvertaking();
		}

		if (!virtualMovement){
			Steer();
			RaycastHit leftSensorsHit; Vector3 leftSensorStartPos;
			if (checkAnObstacle(out leftSensorStartPos, out leftSensorsHit)){
				if (OUT) Debug.Log(leftSensorsHit.collider.gameObject.tag+Vector3.Distance(leftSensorStartPos, carTransform.position));
				onFacingObstacle(leftSensorStartPos, leftSensorsHit);
			} else{
				goOn();
				if (overtaker) CancelInvoke("startOvertaking");
			}

		} else {
			moveVirtually();
			checkVirtualArrived();
		}
		checkIfWeReachTheNode();
		Debug.DrawLine(carTransform.position, nodePosition, new Color(1f,1f,1f,0.2f));
		if (OUT) Debug.Log("nodeindex: "+  nodeIndex);
	}



	/// <summary>
	/// Reloads nodePosition from the path, then while overtaking shifts it left of the node's
	/// orientation by overtakeLeftOffset, e.g. 0.2 units toward -x for a node facing +z, and
	/// schedules stopOvertakingPhase1 to poll every 0.1 s after 4 s.
	/// </summary>
	private void ifMoveNodeWhileOvertaking(){
		
		nodePosition = path.getNodePosition(nodeIndex);
		if (overtaking){
			InvokeRepeating("stopOvertakingPhase1", 4, 0.1f);
			Quaternion diffRotation = path.getOrientationInNode(nodeIndex);
			Vector3 diffV = diffRotation*Vector3.left;
			nodePosition += diffV*overtakeLeftOffset;
		}

	}

	/// <summary>
	/// Target angle is x over distance times 90: 0 for a node straight ahead, ±90 for one directly
	/// to the side. For steeringTime after a node change it blends linearly from prevSteering:
	/// steeringTime 0.5, elapsed 0.25, target 40, prev 10 gives 20 plus 5 = 25.
	/// </summary>
	private void Steer(){
		Vector3 relativeVector = carTransform.InverseTransformPoint(nodePosition);
		if (steeringTimePart > steeringTime)
		{
			steering = relativeVector.x / relativeVector.magnitude * 90f;
			prevSteering = steering;
		}
		else
		{
			steeringTimePart += Time.deltaTime;
			steering = relativeVector.x / relativeVector.magnitude * 90f * (steeringTimePart / steeringTime)+prevSteering*((steeringTime-steeringTimePart)/steeringTime);
		}
		carScript.steer(steering);
	}

	/// <summary>
	/// Step is maxTorque times maxFromCarTorque times initialCarMass over full mass, divided by
	/// virtSpeedDenom, times dt, so loading slows the car. Example: 100, 1, 0.5, 50, 0.02 gives
	/// 0.02 units per frame. LookAt points it straight at the node.
	/// </summary>
	private void moveVirtually(){
		float dt = Time.deltaTime;
		float magnitude = carScript.initialCarMass/carScript.getFullMass();
		float deltaDistance =  carScript.maxTorque*maxFromCarTorque*magnitude/virtSpeedDenom*dt;
		carTransform.LookAt(nodePosition);
		carTransform.position += ( deltaDistance * carTransform.forward);
	}

	/// <summary>
	/// Only a participant carrying cargo is checked; within distanceOfReaching of the destination's
	/// zeroPorch it hands control to onVirtualReach.
	/// </summary>
	private void checkVirtualArrived(){
		if(thisPart!=null && thisPart.cargo != null){
			zeroPorch z = thisPart.cargo.destination.zeroPorch;
			if( Vector3.Distance(z.transform.position, carTransform.position) < distanceOfReaching){
				z.onVirtualReach(this);
			}
		}
	}
	
	/// <summary>
	/// At the last node the car switches path; at an earlier node within onNodesToEnd of the end it
	/// first decides the next path, then advances.
	/// </summary>
	private void checkIfWeReachTheNode(){
		if(Vector3.Distance(nodePosition, carTransform.position) < distanceOfReaching){
			if (nodeIndex == numberOfNodes-1){
				gotoNextPath();
			} else {
				if(nodeIndex > numberOfNodes - onNodesToEnd - 1){
					chooseWhereToTurn();
				}
				gotoNextPoint();
			}
			
		}
	
	}
	/// <summary>
	/// numberOfNodes is re-read from the path and the steering blend restarts.
	/// </summary>
	private void gotoNextPoint(){ 
		nodeIndex++;
		if (OUT) Debug.Log("nodeindex is set due to gotoNextPoint ");
		steeringTimePart = 0f;
		nodePosition = path.getNodePosition(nodeIndex);
		numberOfNodes = path.getNumberOfNodes();
	}


	/// <summary>
	/// Caches colliders and rigidbodies from carScript, then disables carScript and physics so
	/// moveVirtually can move the transform directly. The guard makes repeated calls no-ops;
	/// dropVirtual reuses these cached arrays, so it relies on a prior setVirtual.
	/// </summary>
	public void setVirtual(){
		if (!virtualMovement){
			wheelColliders = carScript.getWheelColliders();
			bodyColliders = carScript.getBodyColliders();
			rigidBodies = carScript.getRigidBodies();

			virtualMovement = true;
			GetComponent<carScript>().enabled = false;
			foreach (Rigidbody rb in rigidBodies){
				rb.isKinematic = true;
			}
			foreach (WheelCollider wc in wheelColliders){
				wc.enabled = false;
			}
			foreach (Collider bC in bodyColliders){
				bC.enabled = false;
			}
			

		}
	}

	/// <summary>
	/// Finds the nearest other participant, using -1 as "none found yet", and if it is closer than
	/// dropVirtMinDistance moves the car that far forward before physics is re-enabled. Example:
	/// nearest 0.25 with 0.4 set, so the car jumps 0.4 forward.
	/// </summary>
	public void dropVirtual(){
		if (virtualMovement){
		if (OUT) Debug.Log(gameObject.name+" drops virtual");
		participant [] participants = main.participantsObject.GetComponentsInChildren<participant>();
		float minDistance = -1f;
		foreach (participant p in participants){
			Vector3 pos = p.gameObject.GetComponent<carScript>().carTransform.position;
			if (OUT) Debug.Log(p.gameObject.name+": "+ Vector3.Distance(carTransform.position,pos));
			if (p.gameObject!=gameObject && (Vector3.Distance(carTransform.position,pos) < minDistance || minDistance == -1f)){
				minDistance = Vector3.Distance(carTransform.position,pos);
			}
		}
		if (OUT) Debug.Log("Distance to Another Participant: "+minDistance);

		if (minDistance != -1f && minDistance < dropVirtMinDistance){
			Vector3 pos = carTransform.position;
			pos += dropVirtMinDistance*carTransform.forward;
			carTransform.position = pos;
		}

		GetComponent<carScript>().enabled = true;
		virtualMovement = false;
		foreach (Rigidbody rb in rigidBodies){
				rb.isKinematic = false;
			}
		foreach (WheelCollider wc in wheelColliders){
			wc.enabled = true;
		}
		foreach (Collider bC in bodyColliders){
				bC.enabled = true;
			}
		}
	}

	/// <summary>
	/// Reacts by tag, using the distance to the hit object's transform. A stop signal slows or
	/// brakes unless stopsOnLights is false; proceed resumes. For another car, its own colliders
	/// are skipped; overtakers keep their throttle when far but still brake when close, then queue
	/// startOvertaking (after 2 s, every 0.1 s) or, if already overtaking, try to end it. Any other
	/// tag resumes.
	/// </summary>
	private void onFacingObstacle(Vector3 sensorStartPos, RaycastHit hit){
		Debug.DrawLine(sensorStartPos, hit.point);
		GameObject o = hit.collider.gameObject;
		float distance = Vector3.Distance(carTransform.position, o.transform.position);
		switch (o.tag){
			case "trafficRegulator":
				switch (o.GetComponent<stopper_try1>().getMessage()){
					case trafficRegulatorMessages.stop:
						if (stopsOnLights){
							if (distance > criticalDistance){
								slowDownGently(distance);
							} else {
								stopImmediately();
							}
						}
						break;
					case trafficRegulatorMessages.proceed:
						goOn();
						break;

				}
				break;
			case "movingCar":

				GameObject goc = o.GetComponentInParent<carScript>().gameObject;
				if (!(goc==gameObject)) {
					float CD = criticalDistance;
					if (CDDependsOnTorque) {
						CD *= maxFromCarTorque;
					}
					if (distance > CD){
						if (!overtaker){
							slowDownGently(distance);
						}
					} else {
						stopImmediately();
					}
					if (overtaker){
						if (!overtaking){
							InvokeRepeating("startOvertaking", 2, 0.1f);
				if (OUT){
					GameObject goot = o.GetComponentInParent<carScript>().gameObject;
					Debug.Log("waiting to overtake due to "+goot.name);
					if(goot.name=="ZIL1_retouch") Debug.Break();
				}
						} else {
							stopOvertakingPhase1();
				if (OUT) Debug.Log("Cancelling overtaking from onobstacle");
						}
					}
				}
				break;
			default:
				goOn();
				break;
		}
	}

	/// <summary>
	/// Throttle is onSensorMultiplier times maxFromCarTorque, e.g. 0.5 times 0.8 = 0.4; the brake
	/// is not released here.
	/// </summary>
	private void slowDownGently(float inputDistance){
		carScript.accelerate(onSensorMultiplier*maxFromCarTorque);
	}
	private void stopImmediately(){
		carScript.accelerate(false);
		carScript.brake(true);
	}
	/// <summary>
	/// Releases the brake and applies full throttle, or, within onNodesToEnd of the path end with
	/// slowBeforeTurns, throttle times BeforeTurnsMultiplier, e.g. 0.8 times 0.5 = 0.4.
	/// </summary>
	private void goOn(){
		if (accelerateAutomatically){
			carScript.brake(false);
			if (nodeIndex>=numberOfNodes-onNodesToEnd && slowBeforeTurns){
				carScript.accelerate(maxFromCarTorque*BeforeTurnsMultiplier);
			}else{
			carScript.accelerate(maxFromCarTorque);
			}
		}
	}

	/// <summary>
	/// Random mode turns left when the roll exceeds percentDistribution, so 0.7 means right 70% of
	/// the time. Route mode advances currentPath first, so paths[0] is taken as the path already
	/// driven; past the end it switches to random mode without deciding, so the next call rolls
	/// instead. The blinker follows the chosen side where the path allows it.
	/// </summary>
	private void chooseWhereToTurn(){
		if (!decidedWhereToTurn){
			if (randomRoads){
				float rnd = Random.Range(0f,1f);
				if (rnd > path.GetComponent<path>().percentDistribution){
					nextPath = path.nextPathOnLeft;
					decidedWhereToTurn = true;
					if (path.leftSwitchesBlinker){
						carScript.blink(blinkerSide.left);
					}
				} else{
					nextPath = path.nextPathOnRight;
					decidedWhereToTurn = true;
					if (path.rightSwitchesBlinker){
						carScript.blink(blinkerSide.right);
					}
				}
			} else{
				currentPath++;
				if (currentPath == paths.Length){
					randomRoads = true;
					if (OUT) Debug.Log("Arrived!");
				} else{
					nextPath = paths[currentPath];
					decidedWhereToTurn = true;
					if (path.leftSwitchesBlinker && nextPath == path.nextPathOnLeft){
						carScript.blink(blinkerSide.left);
					} else if (path.rightSwitchesBlinker && nextPath == path.nextPathOnRight){
						carScript.blink(blinkerSide.right);
					}
				}
			}
		}
	}

    /// <summary>
    /// Ensures a decision exists, moves to it from node 0, clears the decision and stops blinking.
    /// </summary>
    private void gotoNextPath(){
		if (!decidedWhereToTurn){
			chooseWhereToTurn();
		}
		assignNewPath(nextPath);
		decidedWhereToTurn = false;
		carScript.blink(false);
	}
	/// <summary>
	/// Does not clear decidedWhereToTurn; gotoNextPath does that after calling it.
	/// </summary>
	public void assignNewPath(path inputPath){
		path = inputPath;
		nodeIndex = 0;
		if (OUT) Debug.Log("nodeindex is set due to assignNewPath(path) ");
		nodePosition = path.getNodePosition(0);
		numberOfNodes = path.getNumberOfNodes();
		steeringTimePart=0f;
	}

	/// <summary>
	/// Also clears the decision and immediately runs the reach check, so a car already at the
	/// starting node advances at once.
	/// </summary>
	public void assignNewPath(path inputPath, int startingNodeIndex){
		path = inputPath;
		nodeIndex = startingNodeIndex;
		if (OUT) Debug.Log("nodeindex is set due to assignNewPath(path, start) ");
		nodePosition = path.getNodePosition(nodeIndex);
		numberOfNodes = path.getNumberOfNodes();
		steeringTimePart=0f;
		decidedWhereToTurn = false;
		checkIfWeReachTheNode();
	}

	/// <summary>
	/// The current path is kept; the route takes effect at the next decision.
	/// </summary>
	public void assignRoute(path [] input){
		paths = input;
		currentPath = 0;
		randomRoads = false;
		decidedWhereToTurn = false;
	}
	/// <summary>
	/// Only switches to random choices; the stored route array stays.
	/// </summary>
	public void dropRoute(){
		randomRoads = true;
	}

	/// <summary>
	/// Picks the path whose findClosest distance is smallest, with -1 as "none yet" and ties kept
	/// first. With no paths it stays on path at node 0.
	/// </summary>
	public void findPath(){
		Vector3 carPosition = carTransform.position;
		float lowestDistance = -1;
		int chosenNodeIndex = 0;
		path chosenPath = path;
		
		foreach (path p in allExistingPaths){
			float d;
			int ni = p.findClosest(carPosition, out d);
			if (d < lowestDistance || lowestDistance == -1)
				{
					lowestDistance = d; 
					chosenPath = p; 
					chosenNodeIndex = ni;
					if (OUT) Debug.Log(p+" #"+ni+": "+d);
				}
		}

		if (OUT) Debug.Log("Chosen:"+chosenPath+" #"+chosenNodeIndex+": "+lowestDistance);
		assignNewPath(chosenPath, chosenNodeIndex);
	}


	#region overtake stuff
	/// <summary>
	/// Casts up to five rays, the straight ones turned by steering and the side ones by steering ±
	/// sideSensorsAngle, from center, right and left origins. The first hit is always taken; later
	/// ones replace it only when nearer to the car's position, so the caller gets the closest hit
	/// and its ray origin.
	/// </summary>
	private bool checkAnObstacle(out Vector3 closestSensorStartPos, out RaycastHit closestHit){
		RaycastHit hit;
		Vector3 sensorStartPos = carTransform.position;
		closestSensorStartPos = carTransform.position;
		bool haveHit = false;
		float currentLengthOfVectorToHit = 0;
		closestHit = new RaycastHit();
		sensorStartPos += frontSensorDistance*carTransform.forward;
		sensorStartPos += sensorsHeight*carTransform.up;
		if (centerSensor && Physics.Raycast(sensorStartPos, Quaternion.AngleAxis(steering, carTransform.up) * carTransform.forward, out hit, sensorLength))
		{
		
			if (Vector3.Distance(carTransform.position, hit.point) < currentLengthOfVectorToHit && haveHit || !haveHit)
			{
				currentLengthOfVectorToHit = Vector3.Distance(carTransform.position, hit.point);
				closestHit = hit;
				closestSensorStartPos = sensorStartPos;
			}
			haveHit = true;
		}
		sensorStartPos += sensorsOffset*carTransform.right;
		if (rightSensor && Physics.Raycast(sensorStartPos, Quaternion.AngleAxis(steering, carTransform.up) * carTransform.forward, out hit, sensorLength))
		{
			if (Vector3.Distance(carTransform.position, hit.point) < currentLengthOfVectorToHit && haveHit || !haveHit)
			{
				currentLengthOfVectorToHit = Vector3.Distance(carTransform.position, hit.point);
				closestHit = hit;
				closestSensorStartPos = sensorStartPos;
			}
			haveHit = true;
		}
		if (rightSideSensor && Physics.Raycast(sensorStartPos, Quaternion.AngleAxis(sideSensorsAngle+steering, carTransform.up) * carTransform.forward, out hit, sideSensorsLength))
		{
			
			if (Vector3.Distance(carTransform.position, hit.point) < currentLengthOfVectorToHit && haveHit || !haveHit)
			{
				currentLengthOfVectorToHit = Vector3.Distance(carTransform.position, hit.point);
				closestHit = hit;
				closestSensorStartPos = sensorStartPos;
			}
			haveHit = true;
		}
		sensorStartPos -= sensorsOffset*2*carTransform.right;
		if (leftSensor && Physics.Raycast(sensorStartPos, Quaternion.AngleAxis(steering, carTransform.up) * carTransform.forward, out hit, sensorLength))
		{
		
			if (Vector3.Distance(carTransform.position, hit.point) < currentLengthOfVectorToHit && haveHit || !haveHit)
			{
				currentLengthOfVectorToHit = Vector3.Distance(carTransform.position, hit.point);
				closestHit = hit;
				closestSensorStartPos = sensorStartPos;
			}
			haveHit = true;
		}
		if (leftSideSensor&&Physics.Raycast(sensorStartPos, Quaternion.AngleAxis( -1f*sideSensorsAngle + steering, carTransform.up) * carTransform.forward, out hit, sideSensorsLength))
		{
			
			if (Vector3.Distance(carTransform.position, hit.point) < currentLengthOfVectorToHit && haveHit || !haveHit)
			{
				currentLengthOfVectorToHit = Vector3.Distance(carTransform.position, hit.point);
				closestHit = hit;
				closestSensorStartPos = sensorStartPos;
			}
			haveHit = true;
		}
		return haveHit;
	}

	/// <summary>
	/// Begins only when all three probe rays from the shifted lane are clear. Below craziness 2 it
	/// snapshots then switches to the aggressive settings, which levels 2 and 3 already hold.
	/// nextlane becomes 1 so the same rays now probe the original lane for stopOvertakingPhase1,
	/// and polling stops.
	/// </summary>
	private void startOvertaking(){

		Vector3 sensorStartPos = carTransform.position + sensorsHeight*carTransform.up+ overtakeLeftOffset*carTransform.right*nextlane;

		if (!Physics.Raycast(sensorStartPos, Quaternion.AngleAxis(steering, carTransform.up) * carTransform.forward, out RaycastHit opposLanehit, overtakeSensorLength) 
			&& !Physics.Raycast(sensorStartPos + carTransform.right * sensorsOffset, Quaternion.AngleAxis(steering, carTransform.up) * carTransform.forward, out opposLanehit, overtakeSensorLength) 
			&& !Physics.Raycast(sensorStartPos + carTransform.right * sensorsOffset*-2, Quaternion.AngleAxis(steering, carTransform.up) * carTransform.forward, out opposLanehit, overtakeSensorLength)){

			overtaking = true;
			if (craziness<2){
				maxFromCarTorqueRemembered = maxFromCarTorque;
				onSensorMultiplierRemembered = onSensorMultiplier;
				slowBeforeTurnsRemembered = slowBeforeTurns;
				sideSensorsAngleRemembered = sideSensorsAngle;
				leftSideSensorRemembered = leftSideSensor;
				rightSideSensorRemembered = rightSideSensor;
				maxFromCarTorque = 1;
				onSensorMultiplier = 1;
				sideSensorsAngle *= 0.5f;
				slowBeforeTurns = false;
				leftSideSensor=false;
				rightSideSensor=false;
			}

			nextlane = 1;
			carScript.blink(blinkerSide.left);
			CancelInvoke("startOvertaking");
		}

	}

	//when the wat to oncoming lane is free
	private void stopOvertakingPhase1(){
		// With nextlane at 1 the rays probe right of the car; when clear, overtaking ends,
		// nextlane returns to -1, the right blinker signals the return and phase 2 follows a
		// second later.
		Vector3 sensorStartPos = carTransform.position + sensorsHeight*carTransform.up+ overtakeLeftOffset*carTransform.right*nextlane;
		if (!Physics.Raycast(sensorStartPos, Quaternion.AngleAxis(steering, carTransform.up) * carTransform.forward, out RaycastHit opposLanehit, overtakeSensorLength) 
			&& !Physics.Raycast(sensorStartPos + carTransform.right * sensorsOffset, Quaternion.AngleAxis(steering, carTransform.up) * carTransform.forward, out opposLanehit, overtakeSensorLength) 
			&& !Physics.Raycast(sensorStartPos + carTransform.right * sensorsOffset*-2, Quaternion.AngleAxis(steering, carTransform.up) * carTransform.forward, out opposLanehit, overtakeSensorLength)){

			overtaking = false;
			nextlane = -1;
			carScript.blink(blinkerSide.right);
			Invoke("stopOvertakingPhase2", 1f);
			CancelInvoke("stopOvertakingPhase1");
		}

	}

	//when car has returned to its lane
	private void stopOvertakingPhase2(){

			// Restores the snapshot only below craziness 2, because levels 2 and 3 keep those
			// settings permanently.
			if (craziness<2){
			maxFromCarTorque = maxFromCarTorqueRemembered;
			onSensorMultiplier = onSensorMultiplierRemembered;
			sideSensorsAngle = sideSensorsAngleRemembered;
			slowBeforeTurns = slowBeforeTurnsRemembered;
			rightSideSensor = rightSideSensorRemembered;
			leftSideSensor = leftSideSensorRemembered;
			}
		carScript.blink(blinkerSide.none);
	}

	/// <summary>
	/// Levels 0 and 1 restore the snapshot. Levels 2 and 3 snapshot only when the previous level
	/// was below 2, so going 2 to 3 does not store aggressive values. The angle is halved from the
	/// snapshot, e.g. 10 to 5, so repeated calls do not keep halving it. Other levels change
	/// nothing but are still stored.
	/// </summary>
	public void setCraziness(int level){
		switch (level){
			case 0:
				overtaker = false;
				stopsOnLights = true;
				maxFromCarTorque = maxFromCarTorqueRemembered;
				onSensorMultiplier = onSensorMultiplierRemembered;
				sideSensorsAngle = sideSensorsAngleRemembered;
				slowBeforeTurns = slowBeforeTurnsRemembered;
				rightSideSensor = rightSideSensorRemembered;
				leftSideSensor = leftSideSensorRemembered;
				break;
			case 1:
				overtaker = true;
				stopsOnLights = true;
				maxFromCarTorque = maxFromCarTorqueRemembered;
				onSensorMultiplier = onSensorMultiplierRemembered;
				sideSensorsAngle = sideSensorsAngleRemembered;
				slowBeforeTurns = slowBeforeTurnsRemembered;
				rightSideSensor = rightSideSensorRemembered;
				leftSideSensor = leftSideSensorRemembered;
				break;
			case 2:
				overtaker = true;
				stopsOnLights = true;
				if (craziness<2){
				maxFromCarTorqueRemembered = maxFromCarTorque;
				onSensorMultiplierRemembered = onSensorMultiplier;
				slowBeforeTurnsRemembered = slowBeforeTurns;
				sideSensorsAngleRemembered = sideSensorsAngle;
				leftSideSensorRemembered = leftSideSensor;
				rightSideSensorRemembered = rightSideSensor;}
				maxFromCarTorque = 1;
				onSensorMultiplier = 1;
				sideSensorsAngle = sideSensorsAngleRemembered*0.5f;
				slowBeforeTurns = false;
				leftSideSensor = false;
				rightSideSensor = false;
				break;
			case 3:
				overtaker = true;
				stopsOnLights = false;
				if (craziness<2){
				maxFromCarTorqueRemembered = maxFromCarTorque;
				onSensorMultiplierRemembered = onSensorMultiplier;
				slowBeforeTurnsRemembered = slowBeforeTurns;
				sideSensorsAngleRemembered = sideSensorsAngle;
				leftSideSensorRemembered = leftSideSensor;
				rightSideSensorRemembered = rightSideSensor;}
				maxFromCarTorque = 1;
				onSensorMultiplier = 1;
				sideSensorsAngle = sideSensorsAngleRemembered*0.5f;
				slowBeforeTurns = false;
				leftSideSensor = false;
				rightSideSensor = false;
				break;
		}
		// Assigned last because the cases above test the previous level.
		craziness = level;
	}

	#endregion

}
