/*
 * Animates a tutorial arrow. The passive image pulses its alpha, and the active image swings back
 * and forth along one axis around its start position.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialTooltipController : MonoBehaviour {

	public Image ArrowActive;
	public Image ArrowPassive;
	public float ArrowGlowPeriod = 1;
	public float ArrowMovePeriod = 1.5f;
	public bool IsVertical;
	public float ArrowShiftSize;

	private float _timeStart;
	Vector3 _startposition;
	float _currentFractionGlow;
	float _currentFractionMove;


	void Start() {
		_timeStart = Time.time;
		// Captured once; each frame's position is an offset from this start point.
		_startposition = ArrowActive.GetComponent<RectTransform>().anchoredPosition;
	}

	void Update() {
		// Alpha is (sin(π·t/ArrowGlowPeriod)+1)/2, which stays between 0 and 1, and a full pulse
		// takes 2 × ArrowGlowPeriod; at t = 0.5 with a period of 1, alpha is 1.
		_currentFractionGlow = (Mathf.Sin(Mathf.PI * ((Time.time - _timeStart) / ArrowGlowPeriod)) + 1) / 2;
		ArrowPassive.color = new Color(255, 255, 255, _currentFractionGlow);
		ArrowActive.color = new Color(255, 255, 255, 1);
		// Movement takes ArrowMovePeriod. The offset stays within ±0.5 × ArrowShiftSize.
		_currentFractionMove = Mathf.Sin(Mathf.PI * ((Time.time - _timeStart) / ArrowMovePeriod)) * 0.5f;

		// IsVertical picks the axis to move along; the other coordinate stays at its start value.
		if (!IsVertical)
			ArrowActive.GetComponent<RectTransform>().anchoredPosition = new Vector2(_startposition.x + ArrowShiftSize * _currentFractionMove, _startposition.y);
		else
			ArrowActive.GetComponent<RectTransform>().anchoredPosition = new Vector2(_startposition.x, _startposition.y + ArrowShiftSize * _currentFractionMove);
	}
}
