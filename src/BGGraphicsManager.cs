/*
 * Keeps up to three background clouds drifting across the screen, all driven from Update with no
 * other state than the tagged scene objects. Each frame it gathers every object tagged Clouds,
 * possibly spawns one, then slides each cloud toward a point Y_OFFSET below EndPoint and destroys
 * it once it passes X_TIME_TO_DIE.
 */
using UnityEngine;
using System;

public class BGGraphicsManager : MonoBehaviour {
		public GameObject[] Clouds = new GameObject[3];
		const float Y_OFFSET = 2f;
		const float Y_RANDOM_OFFEST = 0.7f; 
		const float X_OFFSET = 1f;
		const float X_SPAWN_LIMIT = -2.15f; 
		const float X_TIME_TO_DIE = 7.9f;

		public GameObject StartPoint;
		public GameObject EndPoint;

		private Vector3 end;
		public float CloudMoveSpeed=1.6f;
		private float inverseMoveTime;


		void Start () {
			
		end = EndPoint.transform.position;
		end = new Vector3 (end.x, end.y - Y_OFFSET, end.z);
		// Used as a speed, not a time: with CloudMoveSpeed 1.6 a cloud moves at most 0.625 units
		// per second toward end.
		inverseMoveTime = 1f / CloudMoveSpeed;
		
		}
		

	void Update () {
		bool createCloud = false;
		GameObject[] cloudsArr = GameObject.FindGameObjectsWithTag("Clouds");
		if (cloudsArr.Length > 0) {
			GameObject[] besideStart = Array.FindAll (cloudsArr, 
				gm => (gm.transform.position.x < X_SPAWN_LIMIT)
			);
			//no clouds beside start! -> new cloud
			if (besideStart.Length == 0) {
				createCloud = true;
			}
		} else {
			// None exist, create one
			createCloud = true;
		}
		
		// The count is taken before spawning, so at most three clouds exist; a cloud spawned this
		// frame is not in cloudsArr and starts moving next frame.
		if (cloudsArr.Length < 3 && createCloud) {
			Instantiate (Clouds [UnityEngine.Random.Range(0, Clouds.Length)], new Vector3 (StartPoint.transform.position.x + X_OFFSET, StartPoint.transform.position.y - Y_OFFSET + UnityEngine.Random.Range(-Y_RANDOM_OFFEST, Y_RANDOM_OFFEST) , 0), Quaternion.identity);
		}
		
		foreach (GameObject go in cloudsArr) {
			Vector3 newPosition = Vector3.MoveTowards(go.transform.position, end, inverseMoveTime * Time.deltaTime);
			Rigidbody2D rb2d = go.GetComponent<Rigidbody2D>();
			rb2d.MovePosition(newPosition);
			//cloud passed the end
			if (newPosition.x > X_TIME_TO_DIE) {
				Destroy(go);
			}
		}
	}
}
