using UnityEngine;

public class FPSCounter : MonoBehaviour {
    float deltaTime = 0.0f;

    public FPSCounter() {
    }

    void Update()
    {
        // Moves a tenth toward each frame's unscaled time, smoothing spikes.
        deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
    }

    void OnGUI()
    {
    }
}
