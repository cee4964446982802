using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ColorTwist {
	/// <summary>
	/// Hides platforms that lie between the camera and the ball, or the next platforms, and shows
	/// them again once they are clear.
	/// </summary>
	public class CameraController : MonoBehaviour {

		[SerializeField]
		protected Transform MainCamera;

		[SerializeField]
		protected PlayerBall Ball;

		[SerializeField]
		protected GameManager GManager;

		/// <summary>
		/// Split across every cast per cycle and divided by ball speed (at least 1), so a faster ball
		/// is checked more often.
		/// </summary>
		[Tooltip("Duration in seconds for iteration. Bigger value - less load on CPU. Will be scaled with ball speed.")]
		[SerializeField]
		protected float WaitDuration = 0.2f;

		[Tooltip("Spherecast radius for ball")]
		[SerializeField]
		protected float BallHitAreaSize = 0.4f;

		[Tooltip("Spherecast radius for platforms")]
		[SerializeField]
		protected float PlatformHitAreaSize = 1f;

		[Tooltip("Platforms around cast target that will not be deactivated")]
		[SerializeField]
		protected float NearestPlatforms = 7f;

		[Tooltip("Platforms around overlaping platform that will be deactivated")]
		[SerializeField]
		protected int DeactivationNearest = 5;

		[SerializeField]
		protected int DebugRenderSteps = 40;

		[SerializeField]
		protected bool CastToNextPlatform = true;

		[SerializeField]
		protected bool CastToNextRotatable = true;

		[SerializeField]
		protected bool DebugOverlaps = true;

		protected List<Platform> OptimizedPlatforms = new List<Platform>();

		void Start() {
			StartCoroutine(ProcessOverlaps());
		}

		IEnumerator ProcessOverlaps() {
			// Temporary objects that will be updated on each iteration.

			List<Platform> platformsToShow = new List<Platform>(); // used in deactivation IF.
			List<Platform> foundPlatforms = new List<Platform>();

			// Keeps the found list free of duplicates, since neighbouring ranges overlap.
			System.Action<Platform> addFound = p =>
			{
				if (!foundPlatforms.Contains(p)) {
					foundPlatforms.Add(p);
				}
			};

			// Distances are squared and compared only to each other, but the squared target
			// distance is also passed as the cast length, which reaches further than the target.
			System.Action<Vector3, int, float> collectHits = (targetPos, pathPosition, radius) => {
				Vector3 cameraPos = MainCamera.position;
				float targetDistance = (targetPos - cameraPos).sqrMagnitude;

				RaycastHit[] hits = CastSphere(targetPos, targetDistance, radius);
				foreach (RaycastHit hit in hits) {
					GameObject hitGo = hit.transform.gameObject;
					if (hitGo.tag != Settings.PlatformTag) continue;

					Vector3 hitPos = hitGo.transform.position;
					// Skips the target platform itself, matched by exact position.
					if (hitPos == targetPos) continue;

					float hitDistance = (hitPos - cameraPos).sqrMagnitude;
					// Only platforms nearer the camera than the target can block the view.
					if (hitDistance > targetDistance) continue;

					Platform platform = hitGo.GetComponent<Platform>();
					// Platforms within NearestPlatforms path steps of the target stay visible even
					// when they block it.
					bool skipDeactivation = platform.PathIdx <= NearestPlatforms + pathPosition && platform.PathIdx >= pathPosition - NearestPlatforms;
					if (skipDeactivation) continue;
					addFound(platform);

					// add platforms around the found one to platforms to deactivate
					for (int i = platform.PathIdx - DeactivationNearest; i < platform.PathIdx + DeactivationNearest; i++) {
						Platform nearbyPlatform = GManager.GetPlatformByIdx(i);
						if (nearbyPlatform == null) continue;

						addFound(nearbyPlatform);
					}
				}
			};

			// Stops only when the ball is destroyed; each cast is followed by a wait to spread the
			// work over frames.
			while (true) {
				if (Ball == null) {
					yield break;
				}

				// Made once per cycle, so a speed change takes effect from the next cycle.
				YieldInstruction wait = CalculateWaitDuration();
				foundPlatforms.Clear(); // Remove prevous results.

				collectHits(Ball.CachedTransform.position, Ball.PathPosition, BallHitAreaSize);
				yield return wait;

				if (CastToNextPlatform) {
					// Path index of the ball plus one is the next platform; a null result skips
					// that cast and its wait.
					Platform nextPlatform = GManager.GetPlatformByIdx(Ball.PathPosition + 1);
					if (nextPlatform) {
						collectHits(nextPlatform.CachedTransform.position, nextPlatform.PathIdx, PlatformHitAreaSize);
						yield return wait;
					}
				}

				if (CastToNextRotatable) {
					Platform nextRotatable = GManager.GetNextRotatablePlatform();
					if (nextRotatable) {
						collectHits(nextRotatable.CachedTransform.position, nextRotatable.PathIdx, PlatformHitAreaSize);
						yield return wait;
					}
				}

				// process overlaps, Decide which platforms will reamin active
				platformsToShow.Clear();

				// Deactivation IF - Cycle all the cached platforms.
				foreach (Platform platform in OptimizedPlatforms) {
					if (foundPlatforms.Contains(platform)) {
						// Platform was found it will be deactivated in the next IF.
						continue;
					}
					// Destroyed platforms are skipped with the Unity null check.
					if (platform) {
						platform.Show();
					}

					// This will make sure that all the cached platforms won't be deactivated in the next IF.
					platformsToShow.Add(platform);
				}

				// update active platforms
				if (foundPlatforms.Count > 0) {
					// Deactivation IF - deactivate hitted items, remove activated from Optimized list, add deactivated to list.
					foreach (Platform platform in foundPlatforms) {
						if (platform) {
							platform.Hide();
						}
					}

					// Remove properly shown platforms
					OptimizedPlatforms.RemoveAll(platform => platformsToShow.Contains(platform));

					// Cache waiting for deactivation
					foreach (Platform platform in foundPlatforms) {
						if (OptimizedPlatforms.Contains(platform) || platformsToShow.Contains(platform)) {
							continue;
						}
						OptimizedPlatforms.Add(platform);
					}
				}

				yield return wait;
			}
		}

		/// <summary>
		/// With both extra casts enabled: 0.2 / 4 / speed 2 = 0.025 seconds per wait.
		/// </summary>
		private YieldInstruction CalculateWaitDuration() {
			float count = 2; // ball, hide current platforms

			if (CastToNextPlatform) count++;
			if (CastToNextRotatable) count++;

			// Speeds below 1 count as 1, so a stopped ball (the tutorial sets speed 0) still waits a
			// finite time.
			return new WaitForSeconds(WaitDuration / count / Mathf.Max(Ball.Speed, 1f));
		}

		RaycastHit[] CastSphere(Vector3 position, float distance, float radius) {
			Ray ray = new Ray(MainCamera.position, position - MainCamera.position);
			return Physics.SphereCastAll(ray, radius, distance);
		}

		void OnDrawGizmos() {
			if (!Application.isPlaying) return;
			if (!Ball) return;
			if (!DebugOverlaps) return;

			Gizmos.color = Color.blue;

			Vector3 ballPos = Ball.CachedTransform.position;
			Vector3 camPos = MainCamera.position;

			DrawCameraLook(camPos, ballPos, BallHitAreaSize);

			Platform nextPlatform = GManager.GetPlatformByIdx(Ball.PathPosition + 1);
			if (nextPlatform) {
				DrawCameraLook(camPos, nextPlatform.CachedTransform.position, PlatformHitAreaSize);
			}

			Platform nextRotatable = GManager.GetNextRotatablePlatform();
			if (nextRotatable) {
				DrawCameraLook(camPos, nextRotatable.CachedTransform.position, PlatformHitAreaSize);
			}
		}

		/// <summary>
		/// Draws DebugRenderSteps spheres along the cast line from the camera, stopping short of
		/// the target.
		/// </summary>
		private void DrawCameraLook(Vector3 from, Vector3 to, float radius) {
			for (int i = 0; i < DebugRenderSteps; i++) {
				Vector3 pos = Vector3.Lerp(from, to, (float)i / DebugRenderSteps);
				Gizmos.DrawWireSphere(pos, radius);
			}
		}
	}
}
