/*
 * Moves a player object sideways by mouse drag and eases it toward a target position each frame.
 * It also drives the camera, the score popup, the combo particles, the fail marker and the
 * background flash. Update reads input only while GameController.instance.playing is true. It
 * turns the pointer's horizontal position into targetX, then lerps the cached playerPos and writes
 * it back, with the camera offset by shakeVector. Start caches the transforms and text components
 * that the effect methods rely on. Flashes tween dummyMaterial's color and copy it to the camera
 * background and the fog.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class PlayerController : MonoBehaviour {
	bool mouseDown = false;
	float targetX = 0f, posDiff = 0f;
	float targetY = 0f;
	Vector3 camPos;
	Vector3 playerPos;
	public Camera cam;
	Transform camTransform, playerTransform;
	public Transform fail;
	public Cloth playerNet;
	int currentNetCollider = 0;
	ClothSphereColliderPair[] playerNetColliders;
	public ParticleSystem perfectRing;

	public List<ParticleSystem> comboEffects;

	public Transform scoreField;
	public Transform scoreFieldText;
	TextMesh scoreFieldTextText;
	MeshRenderer scoreFieldTextRenderer;
	public Material dummyMaterial;
	public Color defaultBgColor;
	public Color defaultFlashColor,
				 defaultBallFlashColor,
				 defaultScoreTextColor;

	float mousePositionDelta;

	float damping = 3.5f;

	public GameObject hoop;
	public SkinnedMeshRenderer net;

	public bool inversedControls;

	[HideInInspector]
	public bool useGradientFlash;
	[HideInInspector]
	public Gradient gradientFlash;
	public Color perfectRingColor;

	void Start() {
		scoreFieldTextText = scoreFieldText.GetComponent<TextMesh>();
		scoreFieldTextRenderer = scoreFieldText.GetComponent<MeshRenderer>();

		camTransform = cam.transform;
		playerTransform = transform;

		camPos = camTransform.position;
		playerPos = playerTransform.position;

		ResetComboEffects();
		ResetScoreEffect();

		defaultBgColor = cam.backgroundColor;
		dummyMaterial.color = defaultBgColor;
		UpdateBgAndFogColor();

		Reset();
		PutAside(2f);

		AdjustFOV();
	}

	float designFOV = 60f;
	public float fov;
	/// <summary>
	/// Screens narrower than 9:16 get a wider vertical FOV so the design's horizontal view is kept.
	/// At aspect 0.5, the 60-degree design gives a horizontal FOV of about 36 degrees at 0.5625,
	/// which needs about 66 degrees vertically.
	/// </summary>
	public void AdjustFOV() {
		float desiredAspect = 0.5625f;
		float aspect = Screen.width * 1f / Screen.height;

		if (aspect < desiredAspect) {
			float vFOVrad = designFOV * Mathf.Deg2Rad;
			float hFOVrad = 2 * Mathf.Atan(Mathf.Tan(vFOVrad / 2) * desiredAspect);
			cam.fieldOfView = 2 * Mathf.Atan(Mathf.Tan(hFOVrad / 2) / aspect) * Mathf.Rad2Deg;
		}
		else {
			cam.fieldOfView = designFOV;
		}

		fov = cam.fieldOfView;
	}

	public void Reset() {
		mouseDown = false;
		targetX = posDiff = targetY = 0f;
		mousePositionDelta = 0f;
		fail.gameObject.SetActive(false);
		shakeVector.x = shakeVector.y = 0f;
	}

	/// <summary>
	/// Pops the marker in over 1 s and starts HideFail 1.25 s later, which scales it back to zero;
	/// Reset is what deactivates it.
	/// </summary>
	public void ShowFail(Vector3 pos) {
		fail.gameObject.SetActive(true);
		fail.transform.position = pos;
		fail.localScale = Vector3.zero;
		fail.DOScale(1f, 1f).SetEase(Ease.OutElastic);
		DOVirtual.DelayedCall(1.25f, () => HideFail());
	}

	public void HideFail() {
		fail.DOScale(0f, 1f).SetEase(Ease.InBack);
	}

	void UpdateBgAndFogColor() {
		cam.backgroundColor = dummyMaterial.color;
		RenderSettings.fogColor = dummyMaterial.color;
	}

	public void PlayScoreEffect(GameController.GameComboState combo, int extra = 0) {
		scoreField.gameObject.SetActive(true);

		// Shows the combo's integer value plus extra plus one, so combo 0 with no extra shows
		// "+1".
		scoreFieldTextText.text = "+" + ((int) combo + extra + 1);

		// Killing the running tweens lets a quick repeat score restart the fade and punches from
		// fresh values.
		DOTween.Kill(scoreFieldTextRenderer.material);
		DOTween.Kill(scoreFieldText);

		scoreFieldText.localRotation = Quaternion.Euler(Vector3.zero);

		Color c = ((int) combo == 0) ? defaultScoreTextColor : Color.white;
		scoreFieldTextRenderer.material.color = c;
		scoreFieldTextRenderer.material.DOFade(0f, 0.2f).SetDelay(0.3f).SetEase(Ease.OutSine);

		if ((int) combo > 1)
			scoreFieldText.DOPunchRotation(new Vector3(0f, 0f, (combo == GameController.GameComboState.FIRE) ? 20 : 10), 0.5f, vibrato: 10);

		// punchRatio is capped at 0.6, so extra 1 gives a scale of 1.275 and extra 2 or more gives
		// 1.3.
		if ((int) combo >= 3) {
			float punchRatio = Mathf.Min(0.5f + extra * 0.05f, 0.6f);
			scoreFieldText.localScale = Vector3.one * (1f + punchRatio / 2f);
			scoreFieldText.DOPunchScale(Vector3.one * 0.5f, 0.5f, vibrato: 10);
		}
		else scoreFieldText.localScale = Vector3.one;

		DOTween.Kill(scoreField);
		scoreField.localPosition = Vector3.up;
		scoreField.DOLocalMoveY(2.5f, 0.5f).SetEase(Ease.OutSine);

		if ((int) combo > 0) {
			// Completing the previous flash first means the new flash color replaces a finished
			// tween rather than fighting it.
			DOTween.Kill(dummyMaterial, true);
			if(useGradientFlash) {
				defaultBallFlashColor = gradientFlash.Evaluate(UnityEngine.Random.value);
			}
			dummyMaterial.color = (combo == GameController.GameComboState.FIRE) ? defaultBallFlashColor : defaultFlashColor;
			// OnUpdate pushes each tweened color to the background and the fog.
			dummyMaterial.DOColor(defaultBgColor, 1.5f).SetEase(Ease.OutSine).OnUpdate(UpdateBgAndFogColor);
		}
	}

	public void PlayComboEffect(GameController.GameComboState combo) {
		ResetComboEffects();
		// The list is indexed by the combo value minus one, so combo must be at least 1; FIRE also
		// plays the effect one slot lower.
		comboEffects[(int) combo - 1].Play();

		if (combo == GameController.GameComboState.FIRE)
			comboEffects[(int) combo - 2].Play();

	}

	public void ResetComboEffects() {
		for (int i = 0; i < comboEffects.Count; ++i) {
			comboEffects[i].Stop();
		}
	}

	void ResetScoreEffect() {
		scoreField.gameObject.SetActive(false);
	}

	/// <summary>
	/// Fills a three-slot ring of cloth collider pairs, so the fourth registration overwrites the
	/// first, and reassigns the array to the cloth each time.
	/// </summary>
	public void RegisterNetCollider(SphereCollider c) {
		if (playerNetColliders == null) {
			playerNetColliders = new ClothSphereColliderPair[3];
		}

		playerNetColliders[currentNetCollider].first = c;
		playerNet.sphereColliders = playerNetColliders;
		currentNetCollider++;
		if (currentNetCollider == playerNetColliders.Length) {
			currentNetCollider = 0;
		}
	}

	void Update() {
		if (GameController.instance.playing) {
			if (Input.GetMouseButtonDown(0) && !mouseDown) {
				mouseDown = true;
				// Storing the press offset from screen centre makes newPosX equal 0.5 at press, so
				// targetX starts at posDiff and the drag continues from the last release without a
				// jump.
				mousePositionDelta = Input.mousePosition.x / Screen.width - 0.5f;
			}
			else if (Input.GetMouseButton(0) && mouseDown) {

			}
			else if (Input.GetMouseButtonUp(0) && mouseDown) {
				mouseDown = false;
				posDiff = targetX;
			}

			if (mouseDown) {
				float limitScreen = 1f;
				float newPosX = (Input.mousePosition.x / Screen.width) - mousePositionDelta;

				// convert
				float removeL = (1f - limitScreen) / 2f;
				float maxX = 4f;
				// With limitScreen 1, a pointer a quarter screen right of the press point gives
				// (8*0.75-4)*-1 = -2 plus posDiff, then it is clamped to ±4.
				targetX = (maxX * 2 * ((newPosX - removeL) / limitScreen) - maxX) * -1 + posDiff;
				targetX = Mathf.Sign(targetX) * Mathf.Clamp(Mathf.Abs(targetX), 0f, maxX);
			}
		}

		// targetX drives world z (negated when inversedControls is set) and targetY drives x, at a
		// lerp rate of 14 per second.
		playerPos.z = Mathf.Lerp(playerPos.z, inversedControls ? -targetX : targetX, damping * 4.0f * Time.deltaTime);
		playerPos.x = Mathf.Lerp(playerPos.x, targetY, damping * 4.0f * Time.deltaTime);

		// Y is read back from the transform so the PutAside/PutBack height tweens aren't
		// overwritten.
		playerPos.y = playerTransform.position.y;
		playerTransform.position = playerPos;

		camPos.y = 7.3f + shakeVector.x;
		camTransform.position = camPos + Vector3.forward * shakeVector.y * 0.5f;
	}

	public void ShakeCamera() {
		DOTween.Kill(shakeTweenId);
		shakeVector = Vector3.zero;
		// A 1 s shake of strength 0.5; killing the previous shake first keeps overlapping shakes
		// from stacking.
		shakeTweenId = DOTween.Shake(() => shakeVector, x => shakeVector = x, 1f, 0.5f, 10, 10f).SetId(this).id;
	}

	object shakeTweenId;
	Vector3 shakeVector = Vector3.zero;

	/// <summary>
	/// Clearing the targets recentres the player while it is tweened to the new height.
	/// </summary>
	public void PutAside(float height) {
		playerTransform.DOMoveY(height, 0.5f).SetEase(Ease.OutBack);
		targetX = 0f;
		posDiff = 0f;
		targetY = 0f;
	}

	public void PutBack() {
		playerTransform.DOMoveY(0f, 0.5f).SetEase(Ease.OutBack);
		targetX = 0f;
		posDiff = 0f;
		targetY = 0f;
	}

	public void ShowPerfectRing() {
		ParticleSystem.MainModule main = perfectRing.main;
		// The color is set before Emit so the single emitted particle takes it.
		main.startColor = perfectRingColor;
		perfectRing.Emit(1);
	}
}
