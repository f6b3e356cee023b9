using UnityEngine;

/// <summary>
/// Resizes a scroll view panel's clip rect from pinch gestures. The size eases toward a target that
/// stays within minScaleAmount..maxScaleAmount.
/// </summary>
public class UIPinchToScale : MonoBehaviour {
	public Vector3 scaleWeights = Vector3.one; ///< Per-axis weights for scaling
	public float minScaleAmount = 1f;		///< How small the object can get
	public float maxScaleAmount = 2f;		///< How large the object can stretch
	public float sensitivity = 1f;			///< How much the pinch affects scale
	public float smoothingSpeed = 12f;		///< Higher values make scaling more responsive

	float idealScaleAmount = 1f;
	float scaleAmount = 1f;
    
    [SerializeField] private UIScrollView scrollView;

	Vector3 baseScale = Vector3.one;

	/// <summary>
	/// Custom scale amount. Will apply only to the selected scale weights.
	/// Allows one set of weights to be used for instant changes, and a different set for smoothed changes.
	/// </summary>

	public float ScaleAmount {
		get {
			return scaleAmount;
		} set {
			value = Mathf.Clamp(value, minScaleAmount, maxScaleAmount);
			// The panel is only resized when the clamped value changes, so repeating the same
			// value costs nothing.
			if (value != scaleAmount) {
				scaleAmount = value;

				// Example: baseScale (2,3,1), scaleAmount 1.5 and weights (1,1,1) give a rect 3
				// wide and 4.5 high.
				var scale = scaleAmount * baseScale;

				scale.x *= scaleWeights.x;
				scale.y *= scaleWeights.y;
				scale.z *= scaleWeights.z;
				scrollView.GetComponent<UIPanel>().SetRect(0f,0f,scale.x, scale.y);
			}
		}
	}

	/// <summary>
	/// General scale amount, that goes between minimum and maximum scale.
	/// Allows one set of weights to be used for instant changes, and a different set for smoothed changes.
	/// </summary>

	public float IdealScaleAmount {
		get {
			return idealScaleAmount;
		} set {
			idealScaleAmount = Mathf.Clamp(value, minScaleAmount, maxScaleAmount);
		}
	}

	void Start () {
		baseScale = transform.localScale;
		// The target starts equal to the current amount, so nothing animates on the first frame.
		IdealScaleAmount = ScaleAmount;
	}

	void Update () {
		if (smoothingSpeed > 0){
			// The ease depends on frame rate. With smoothingSpeed 12 at 60 fps, each frame closes
			// 20% of the remaining gap.
			ScaleAmount = Mathf.Lerp(ScaleAmount, IdealScaleAmount, Time.deltaTime * smoothingSpeed);
		}else {
			ScaleAmount = IdealScaleAmount;
		}
	}

	void OnPinch (PinchGesture gesture) {
        // The delta is in centimetres, so the same physical pinch scales the same on any screen
        // density.
        IdealScaleAmount += sensitivity * gesture.Delta.Centimeters();
		
        if(scrollView != null)
        {
            
        }
	}
}
