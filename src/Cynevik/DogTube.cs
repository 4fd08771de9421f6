/*
 * Keeps a trail of world positions behind the head mesh end, newest first, and feeds every tenth
 * one to a TubeRenderer to draw the dog's body. Each LateUpdate applies queued growth, pushes the
 * head position in front, drops the tail unless growth is pending, and tests the head against the
 * body and the level fence. StartExtendAnimation queues a coroutine that swells the tube radii as
 * a bulge runs toward the tail. When the bulge reaches the end, it queues growth, which the next
 * LateUpdate turns into larger tube arrays and frames in which the tail is kept. A postprocess
 * hook can overwrite tube vertices with the head and rear skinned meshes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Cynevik
{
	public class DogTube : MonoBehaviour
	{
		/// <summary>
		/// Receives the growth time in seconds, one point per frame at 60 fps; for example, 10
		/// added points give 10/60, about 0.17 s.
		/// </summary>
		public delegate void ExtendEventHandler (float duration);

		const int REAR_TUBE_POINT_COUNT = 1;
		// 末尾から尻尾の先端までの点数
		const int REAR_POINT_COUNT = 10;
		/// <summary>
		/// GetTubePointCount(41) = (41 - 10) / 10 + 1 = 4 tube points.
		/// </summary>
		const int INITIAL_POINT_COUNT = 41;
		const int POINTS_PER_TUBE_POINT = 10;
		const float TUBE_POINTS_PER_POINT = 1f / POINTS_PER_TUBE_POINT;
		const float SWALLOW_PULSE_AMPLITUDE = 0.45f;
		const int SWALLOW_PULSE_LENGTH = 2;

		// Set in the inspector
		public Transform dogHead;
		public Transform dogHeadMeshEnd;
		public Transform dogHeadModel;
		public Transform dogRear;
		public Transform dogRearMeshEnd;
		public Transform dogRearModel;
		public Transform dogArmature;
		public Vector2[] intersection;
		/// <summary>
		/// Compared with squared distances, so 50 means a radius of about 7.07 m.
		/// </summary>
		public float collisionDistanceSq = 50; // meter^2
		/// <summary>
		/// This many points nearest the head are skipped in the body test, so the head is not
		/// reported as hitting the trail right behind it.
		/// </summary>
		public int collisionIgnoredPointsCount = 50;
		public bool debug;
		public bool move = true;
		public bool attachHead;
		public bool attachRear;

		private Transform tf;
		private TubeRenderer tube;
		private GameManager gameManager;
		private SkinnedMesh dogHeadSkinnedMesh;
		private SkinnedMesh dogRearSkinnedMesh;
		private DogHeadBase dogHeadBase;
		private DogRearBase dogRearBase;
		public Material material;
		private int pointsToExtend;

		// 点列。
		private LinkedList<Vector3> points = new LinkedList<Vector3>();
		/// <summary>
		/// Frames left in which Move keeps the tail point, so the list grows by one per frame; Move
		/// decrements it once per call.
		/// </summary>
		private int newPointCount;
		private Vector3[] dogHeadVertices;
		private List<IEnumerator> swallowFoodEffects = new List<IEnumerator>();
		private float tubeInitialY;
		private float frameDuration;
		private int[] dogHeadTriangles;
		public event ExtendEventHandler Extended;

		public int vertexStart;
		public int vertexEnd;
		private Vector3 _tubeEndPosition;
		private Quaternion _tubeEndRotation;

		/// <summary>
		/// Tube-point offset from the end; the rear kick fires when a swallow bulge reaches that
		/// point.
		/// </summary>
		public int rearKickPointEndOffset;

		// velocity of the food in the tube
		public float FOOD_VELOCITY = 1f;

		public Vector3 tubeEndPosition => _tubeEndPosition;
		public Quaternion tubeEndRotation => _tubeEndRotation;

		/// <summary>
		/// Example: 41 points give 0.5 + 0.5 * 30 / 30 = 1.0 m; each 30 extra points adds 0.5 m.
		/// </summary>
		public float dogLengthMeters => 0.5f + 0.5f * (points.Count - REAR_POINT_COUNT - 1) / 30;

		public bool extending => newPointCount > 0;

		static int GetTubePointCount (int pointCount)
		{
			// Integer division: 41 points give 3 + 1 = 4 and 51 give 5, so partial groups of ten
			// add no tube point.
			return (pointCount - REAR_POINT_COUNT) / POINTS_PER_TUBE_POINT + 1;
		}

		// Use this for initialization
		void Start ()
		{
			tube = gameObject.AddComponent<TubeRenderer>();
			tf = transform;

			dogHeadSkinnedMesh = dogHeadModel.GetComponent<SkinnedMesh>();
			dogRearSkinnedMesh = dogRearModel.GetComponent<SkinnedMesh>();

			dogHeadBase = dogHead.gameObject.GetComponent<DogHeadBase>();
			dogRearBase = dogRear.gameObject.GetComponent<DogRearBase>();

			gameManager = GameManager.instance;

			// A fixed 60 fps step, used only to turn point counts into seconds for Extended.
			frameDuration = 1f / 60f;

			tubeInitialY = tf.localPosition.y;

			int tubeInitialPointCount = GetTubePointCount(INITIAL_POINT_COUNT);
			tube.GetComponent<Renderer>().sharedMaterial = material;
			// The width is one unit per gap between tube points, so the initial 4 points give 3.
			UpdateUVRect(tubeInitialPointCount);
			tube.radius = 1f;
			tube.edgeCount = POINTS_PER_TUBE_POINT;
			tube.customCircle = intersection;
			tube.caps = TubeRenderer.CapMode.None;
			tube.MarkDynamic();
			tube.uvRectCap = new Rect(0f, 0f, 1f / 3f, 1f / 3f);
			// Sized for the initial tube points; Extend resizes both arrays as the dog grows.
			tube.points = new Vector3[tubeInitialPointCount];
			tube.radiuses = new float[tubeInitialPointCount];

			Vector3 initialPos = dogHeadMeshEnd.position;

			// Seeds a straight line running back along -Z from the head end, MoveHead.SPEED apart,
			// so the first node is the head end and the last is the tail.
			for (int i = 0; i < INITIAL_POINT_COUNT; i++) {
				points.AddLast(initialPos - new Vector3(0, 0, i * MoveHead.SPEED));
			}

			tube.ForceUpdate();

			dogHeadVertices = dogHeadModel.GetComponent<SkinnedMeshRenderer>().sharedMesh.vertices;
			// debug
			dogHeadTriangles = dogHeadModel.GetComponent<SkinnedMeshRenderer>().sharedMesh.triangles;

			// Lets the attachHead and attachRear flags replace generated tube vertices with mesh
			// vertices.
			tube.AddPostprocess(PostprocessTube);
		}

		void UpdateUVRect (int tubePointCount)
		{
			tube.uvRect = new Rect(0f, 0f, tubePointCount - 1, 1);
		}

		void OnTriggerEnter (Collider col)
		{
			Debug.Log(col);
		}

		// Update is called once per frame
		void LateUpdate ()
		{
			if (move) {
				// Growth is applied before Move so that Move sees the raised newPointCount and
				// keeps the tail in the same frame.
				FillExtendRequest();
				Move();
				CheckCollision();
			}
			// Radii go back to 1 each frame before the swallow effects add their bulges; without
			// this, the bulges would pile up from frame to frame.
			ResetRadiuses();
			// Advances every swallow coroutine one step and removes those that have finished, that
			// is, after they have called RequestExtend.
			swallowFoodEffects.RemoveAll(e => !e.MoveNext());

			ComputeTubeEndTransform();
			SetTubeHeight();
		}

		void SetTubeHeight ()
		{
			Vector3 newDogPosition = tf.localPosition;
			newDogPosition.y = tubeInitialY + dogHeadBase.tubeDeltaPosY;
			tf.localPosition = newDogPosition;
		}

		void FillExtendRequest ()
		{
			if (pointsToExtend > 0) {
				Extend(pointsToExtend);
				pointsToExtend = 0;
			}
		}

		/// Front Pointの追加を行う
		void Move ()
		{
			points.AddFirst(dogHeadMeshEnd.position);

			// Only while growth is pending is the tail kept; otherwise one point is added and one
			// removed, so the count never drops below 41.
			if (newPointCount == 0) {
				points.RemoveLast();
			}

			var tubePoints = tube.points;
			int totalPoints = points.Count;
			int j = 0;
			// Only the first count - 20 points are sampled, one every tenth; the remaining slots
			// repeat the last point enumerated. With 41 points, indices 0, 10 and 20 fill slots
			// 0–2, and slot 3 repeats point 20.
			int numModels = totalPoints - POINTS_PER_TUBE_POINT - POINTS_PER_TUBE_POINT;
			var e = points.GetEnumerator();
			for (int i = 0; i < numModels; i++) {
				e.MoveNext();
				var currentPoint = e.Current;
				if (i % POINTS_PER_TUBE_POINT == 0) {
					tubePoints[j] = currentPoint;
					j++;
				}
			}
			for (; j < tubePoints.Length; j++) {
				tubePoints[j] = e.Current;
			}
			tube.points = tube.points;

			if (newPointCount > 0) {
				newPointCount--;
			}

		if (debug) {
				e = points.GetEnumerator();
				Vector3 prev = Vector3.zero;
				for (int i = 0; i < totalPoints; i++) {
					e.MoveNext();
					var point = e.Current;
					// Cyan marks the sampled range; green marks the trailing 20 points.
					Color linkColor = (i < numModels)? Color.cyan : Color.green;

					if (prev != Vector3.zero) {
						Debug.DrawLine(prev, point, linkColor);
					}
					prev = point;
				}
			}
		}

		void ComputeTubeEndTransform ()
		{
			var lastPosition = points.Last.Value;
			var renderedTubeEnd = GetLastRenderedPoint().Value;
			// Flattened to the XZ plane so the end rotation stays upright and only yaws from the
			// tail toward the last rendered point.
			var direction = (renderedTubeEnd - lastPosition);
			direction.y = 0;
			_tubeEndPosition = renderedTubeEnd;
			_tubeEndRotation = Quaternion.LookRotation(direction, Vector3.up);
			Debug.DrawLine(renderedTubeEnd, lastPosition);
		}

		private LinkedListNode<Vector3> GetLastRenderedPoint ()
		{
			LinkedListNode<Vector3> node = points.Last;
			LinkedListNode<Vector3> result = node;
			const int JUMP = POINTS_PER_TUBE_POINT;
			// Walks nine links back from the tail, so it returns the tenth node from the end; the
			// list always holds at least 41 nodes.
			for (int i = 1; i < JUMP; i++) {
				result = result.Previous;
			}
			return result;
		}

		public void StartExtendAnimation (int pointsToExtend)
		{
			// Each call runs its own coroutine, so several swallows can overlap and their bulges
			// add up.
			swallowFoodEffects.Add(SwallowFoodEffect(pointsToExtend));
		}

		// アニメーションの終了時に呼ばれる
		void RequestExtend (int pointsToExtend)
		{
			// Adds to the amount already queued, so swallows that finish in the same frame are all
			// applied by FillExtendRequest.
			this.pointsToExtend = this.pointsToExtend + pointsToExtend;
		}

		// 点の追加を行う
		void Extend (int additionalPoints)
		{
			// Counts points still pending from earlier calls; for example, 41 points with none
			// pending plus 10 give 51, which is 5 tube points.
			int totalPoints = points.Count + newPointCount + additionalPoints;
			int totalTubePoints = GetTubePointCount(totalPoints);
			Vector3[] tubePoints = tube.points;
			Array.Resize(ref tubePoints, totalTubePoints);
			UpdateUVRect(totalTubePoints);
			tube.points = tubePoints;
			// A fresh zero array; ResetRadiuses fills it with 1 later in the same LateUpdate.
			tube.radiuses = new float[totalTubePoints];
			newPointCount += additionalPoints;

			if (Extended != null) {
				Extended(additionalPoints * frameDuration);
			}
		}

		void PrintLL (LinkedList<Vector3> list)
		{
			var str = new System.Text.StringBuilder();
			int i = 0;
			foreach (var item in points) {
				str.Append(item).Append("\n");
				i++;
			}
			Debug.Log(str.ToString());
		}

		/// 犬の胴体の当たり判定を行う
		void CheckCollision()
		{
			// On a hit, both ends start their collision handling, and clearing move stops later
			// Move and CheckCollision calls.
			if (CheckCollisions(null)) {
				dogHeadBase.StartCollision();
				dogRearBase.StartCollision();
        move = false;
			}
		}

		void OnDrawGizmos()
		{
			if (tube != null) {
				Gizmos.color = Color.gray;
				foreach (var point in tube.points) {
					Gizmos.DrawSphere(point, TUBE_POINTS_PER_POINT);
				}
			}
			if (dogHeadBase == null) {
				// Fetched here as well because gizmos can be drawn before Start has run.
				dogHeadBase = dogHead.gameObject.GetComponent<DogHeadBase>();
			}
			CheckCollisions((head, point) => {
				Gizmos.DrawLine(head, point);
			});
		}

		bool CheckCollisions(Action<Vector3, Vector3> act = null)
		{
			Vector3 headPosition = dogHeadBase.head.position;
			// The non-short-circuit | runs both tests every time.
			return CollidedWithTube(act, headPosition) | CollidedWithFence(act, headPosition);
		}

		bool CollidedWithTube (Action<Vector3, Vector3> act, Vector3 headPosition)
		{
			int currentPoint = 0;
			bool collided = false;
			// Does not return at the first hit, so act is called for every close point when gizmos
			// draw them.
			foreach (var point in points) {
				if (currentPoint < collisionIgnoredPointsCount) {
					currentPoint++;
					continue;
				}
				float distanceSq = (point - headPosition).sqrMagnitude;
				if (distanceSq < collisionDistanceSq) {
					if (act != null) {
						act(headPosition, point);
					}
					collided = true;
				}
				currentPoint++;
			}
			return collided;
		}

		bool CollidedWithFence (Action<Vector3, Vector3> act, Vector3 headPosition)
		{
			if (gameManager == null) {
				return false;
			}
			float dogHeadThickness = 1f;
			Rect bounds = gameManager.levelBounds;
			// Shrinks the level rect by one unit on each side; for example, bounds (0, 0, 100,
			// 100) become (1, 1, 98, 98).
			Rect fenceBounds = new Rect(bounds.x + dogHeadThickness,
			                            bounds.y + dogHeadThickness,
			                            bounds.width - 2 * dogHeadThickness,
			                            bounds.height - 2 * dogHeadThickness);
			// The rect's x and y map to world x and z, so a head at x = 0.5 in that example is
			// outside and counts as a collision.
			return !fenceBounds.Contains(new Vector2(headPosition.x, headPosition.z));
		}

		void PostprocessTube (Vector3[] vertices, Vector3[] normals, Vector4[] tangents) {
			if (attachHead) {
				AttachTubeToHead(vertices, normals, tangents);
			}
			if (attachRear) {
				AttachTubeToRear(vertices, normals, tangents);
			}
		}

	void AttachTubeToHead (Vector3[] vertices, Vector3[] normals, Vector4[] tangents ) {
			// Subtracts the tube's local position to turn the skinned mesh positions into the
			// tube's vertex space.
			Vector3 tubePosition = tf.localPosition;
			Vector3[] dogHeadWorldVertices = dogHeadSkinnedMesh.vertices;
			Vector3[] dogHeadWorldNormals = dogHeadSkinnedMesh.normals;

			// The loop includes index Length, which wraps to 0, so the slot after the head
			// vertices repeats vertex 0.
			for (var i = 0; i <= dogHeadWorldVertices.Length; i++) {
				vertices[i] = (dogHeadWorldVertices[i % dogHeadWorldVertices.Length] - tubePosition);
			}
			for (var i = 0; i <= dogHeadWorldNormals.Length; i++) {
				normals[i] = dogHeadWorldNormals[i % dogHeadWorldNormals.Length];
			}
		}

		void HeadDebug (Vector3[] vertices, Vector3[] normals, Color c) {
			var tubePosition = tf.localPosition;
			for (var i = 0; i < 1; i++) {
				var color = i == 0 ? c : Color.white;
				Debug.DrawRay(vertices[i] + tubePosition , normals[i], color);
			}
		}

		void AttachTubeToRear (Vector3[] vertices, Vector3[] normals, Vector4[] tangents ) {
			Vector3 tubePosition = tf.localPosition;
			// Shifts which rear vertex lands in each slot by the tube point count plus 8, wrapping
			// with modulo.
			int indexToMatch = tube.points.Length + 8;
			var dogRearWorldVertices = dogRearSkinnedMesh.vertices;
			var dogRearWorldNormals = dogRearSkinnedMesh.normals;

			int i = vertices.Length - 1;
			// Fills the last rear-vertex-count + 1 slots backwards from the end of the tube
			// vertices.
			int j = i - dogRearWorldVertices.Length;
			for (; i >= j; i--) {
				vertices[i] = (dogRearWorldVertices[(i + indexToMatch) % dogRearWorldVertices.Length] - tubePosition);
			}
			i = vertices.Length - 1;
			for (; i >= j; i--) {
				normals[i] = dogRearWorldNormals[(i + indexToMatch) % dogRearWorldNormals.Length];
			}
		}

		void ResetRadiuses ()
		{
			float[] radiuses = tube.radiuses;
			for (int i = 0; i < radiuses.Length; i++) {
				radiuses[i] = 1f;
			}
		}

		IEnumerator SwallowFoodEffect (int pointsToExtend)
		{
			float startTime = Time.time;
			bool rearKicked = false;
			int max;
			float time;

			do {
				// Read again each frame because Extend can resize the tube while the bulge is
				// moving.
				max = tube.points.Length;
				time = Time.time - startTime;
				const float decayPoints = POINTS_PER_TUBE_POINT;
				float decayStart = max - decayPoints;
				for (int x = 0; x < max; x++) {
					// 以下は swallow の再生速度
					float angle = SwallowFoodAngle(time, x);
					angle = Mathf.Clamp(angle, 0f, Mathf.PI);
					// Lerp clamps its t, so points before the last ten get full height, then it
					// falls toward 0.5. With only 4 tube points, decayStart is -6 and point 0
					// already gets 0.7.
					float decay = Mathf.Lerp(1f, 0.5f, (x - decayStart) / decayPoints);
					float amplitude = SWALLOW_PULSE_AMPLITUDE * decay;
					float radius = amplitude * Mathf.Sin(angle);
					tube.radiuses[x] += radius;
				}
				// The flag makes the rear kick fire only once, when the pulse first passes max -
				// rearKickPointEndOffset.
				if (SwallowFoodAngle(time, max - rearKickPointEndOffset) > 0 && !rearKicked) {
					dogRearBase.StartRearKick();
					rearKicked = true;
				}
				yield return null;
			} while (SwallowFoodAngle(time, max) < 0);

			// Runs after the pulse front reaches the tube end; the queued growth is applied in the
			// next LateUpdate.
			RequestExtend(pointsToExtend);
		}

		float SwallowFoodAngle (float time, int x)
		{
			return FOOD_VELOCITY * time - x;
		}

		void ShiftForward<T> (T[] array)
		{
			// Moves every element up one slot and drops the last one; index 0 keeps its old value.
			for (int i = array.Length - 1; i > 0; i--) {
				array[i] = array[i - 1];
			}
		}
	}
}
