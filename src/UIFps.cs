/*
 * Each frame, writes FrameRateCounter's average, low and high rates into the Text component this
 * object requires.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class UIFps : MonoBehaviour {
    private Text m_text;

    protected void Start() {
        m_text = GetComponent<Text>();
    }

    protected void Update() {
        // Produces text like "59.87 [30.12/60.00]".
        m_text.text = FrameRateCounter.AvgFps.ToString("00.00 ") + "[" + FrameRateCounter.LowFps.ToString("00.00") + "/" + FrameRateCounter.HighFps.ToString("00.00") + "]";
    }
}
