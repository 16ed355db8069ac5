/*
 * Turns left-mouse presses on 3D colliders into repeated OnReceive messages sent to a controller
 * object found by name. Update first resolves the camera and the controller by name. It then
 * raycasts when the button goes down, while it is held and when it is released, and each pass
 * keeps the hit whose transform has the lowest z. While the button stays held over the object
 * first pressed, that object's name is sent every 0.2 seconds of real time.
 */
#pragma warning disable 0219
#pragma warning disable 0162

using UnityEngine;

public class InputManager3D : MonoBehaviour {

	private const float RAYCAST_RANGE = 100;

	public static InputManager3D instance;

	public string TargetCameraName;
	public string TargetControllerName;
	public Camera targetCam;
	public GameObject targetController;

	public GameObject ObjAtDown;
	public GameObject ObjAtPusing;
	public GameObject ObjAtUp;
	
	private Ray ray;
	private RaycastHit[] hits;
	private bool pressed;

	private float pushTimer;
	private float pushInterval = 0.2f;

	/// <summary>
	/// Keeps one instance across scene loads; any later copy destroys its own GameObject.
	/// </summary>
	void Start(){
		if (InputManager3D.instance != null){
			Destroy (this.gameObject);
			return;
		}
		InputManager3D.instance = this;
		DontDestroyOnLoad (this.gameObject);
		this.gameObject.name = GetType().ToString ();
	}


	// Update is called once per frame
	void Update () {

		// Each lookup retries every frame until the named object exists. The frame that finds it
		// still returns, so input handling starts one frame later.
		if ( targetCam == null){
			GameObject camObj = GameObject.Find(TargetCameraName);
			if (camObj != null){
				targetCam = camObj.GetComponent<Camera>();
			}
			return;
		} 



		if (targetController == null) {
			targetController = GameObject.Find (TargetControllerName);
			return;
		}

		//Pusing
		if (pressed == true && pushTimer < Time.realtimeSinceStartup) {
			// This runs before this frame's raycasts, so it compares against last frame's held
			// object. The first message arrives one interval after the press.
			if (ObjAtDown != null) {
				if (ObjAtDown == ObjAtPusing)
					targetController.SendMessage ("OnReceive", ObjAtDown.name);
				pushTimer = Time.realtimeSinceStartup + pushInterval;
			}
		}

		if (Input.GetMouseButtonDown (0)) {	//Down

			ray = targetCam.ScreenPointToRay (Input.mousePosition);
			hits = Physics.RaycastAll (ray, RAYCAST_RANGE);
			for (int i = 0; i < hits.Length; i++){
				// A hit replaces the current pick only if its z is smaller, so the pick is the hit
				// with the smallest transform z, not necessarily the nearest along the ray.
				if(hits[i].collider != null && ObjAtDown!=null){
					if(ObjAtDown.transform.position.z <= hits[i].transform.position.z){
						continue;
					}
				}
				ObjAtDown = hits [i].collider.gameObject;
				if (ObjAtDown) {
					pressed = true;
					pushTimer = Time.realtimeSinceStartup + pushInterval;
				}
			}
				
		}
		
		if (Input.GetMouseButton (0)) {	//Pushing
			ray = targetCam.ScreenPointToRay (Input.mousePosition);
			hits = Physics.RaycastAll(ray, RAYCAST_RANGE);
			ObjAtPusing = null;
			for (int i = 0; i < hits.Length; i++){
				if(hits[i].collider != null && ObjAtPusing!=null){
					if(ObjAtPusing.transform.position.z <= hits[i].transform.position.z){
						continue;
					}
				}
				ObjAtPusing = hits [i].collider.gameObject;
					
			}
		}
		
		// Releasing clears both press targets, which stops the repeat even if pressed remains set.
		if (Input.GetMouseButtonUp (0)) {  //Up
			ObjAtDown = null;
			ObjAtPusing = null;

			ray = targetCam.ScreenPointToRay (Input.mousePosition);
			hits = Physics.RaycastAll(ray, RAYCAST_RANGE);
			for (int i = 0; i < hits.Length; i++){
				if(hits[i].collider != null && ObjAtUp!=null){
					if(ObjAtUp.transform.position.z <= hits[i].transform.position.z){
						continue;
					}
				}
				ObjAtUp = hits [i].collider.gameObject;
				if (ObjAtUp) {
					pressed = false;
				}
			}
		}
	}
}
