/*
 * Zooms the main camera out once on start: the orthographic size begins zoomOutOrthoDistance below
 * a target fitted to the screen aspect and rises along zoomOutCurve over zoomOutTime seconds,
 * stopping once it reaches the target.
 */
using System;
using UniRx;
using UnityEngine;

public class Camera_SetOrthoSize : MonoBehaviour {

    [SerializeField] public AnimationCurve zoomOutCurve;
    public float zoomOutTime = 5f; 
    public float zoomOutOrthoDistance = 1.3f;
    
    // Use this for initialization
    void Start() {

        var targetPoint = new Vector3(-7.6f, 0, 7.6f);
        float dot = 0.4522f;

        float startTime = Time.time;
        // The target shrinks on wider screens: at 16:9, 0.9522 × 10.75 / 1.78 ≈ 5.76, so the zoom
        // starts near 4.46.
        float endOrthoSize = (0.5f + dot) * targetPoint.magnitude / ((float)Screen.width / (float)Screen.height);
        float startOrthoSize = endOrthoSize - zoomOutOrthoDistance;
        Camera.main.orthographicSize = startOrthoSize;

        Observable.EveryUpdate()
            .Select(_ => (Time.time - startTime) / zoomOutTime)
            .Select(t => Mathf.Lerp(startOrthoSize, endOrthoSize, zoomOutCurve.Evaluate(t)))
            .TakeWhile(camSize => camSize < endOrthoSize)
            .Subscribe(camSize => Camera.main.orthographicSize = camSize)
            .AddTo(this);
    }

}
