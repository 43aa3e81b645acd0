/*
 * Keeps a smoothed frame time, moving it 10% toward unscaledDeltaTime each frame.
 */
using UnityEngine;

public class FPSCounter : MonoBehaviour {
    float deltaTime = 0.0f;

    void Update()
    {
        deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
    }

    void OnGUI()
    {
    }
}
