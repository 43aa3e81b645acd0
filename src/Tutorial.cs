/*
 * Loops a finger hint forever. Each cycle tilts the finger's parent to the next of three angles,
 * eases the finger's y position over one second, then pauses half a second before the next angle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Tutorial : MonoBehaviour
{
    public RectTransform imgFinger;
    // Start is called before the first frame update
    void Start()
    {
        Run();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Run()
    {
        StartCoroutine(Task());
    }

    public IEnumerator Task()
    {
        int count = 0;

        while (true)
        {
            float startTime = Time.time;
            float duration = 1;

            if (count == 0)
            {
                imgFinger.parent.gameObject.transform.localRotation = (Quaternion.Euler(0, 0, 19.2f));
            }
            else if (count == 1)
            {
                imgFinger.parent.gameObject.transform.localRotation = (Quaternion.Euler(0, 0, -26.15f));
            }

            else if (count == 2)
            {
                imgFinger.parent.gameObject.transform.localRotation = (Quaternion.Euler(0, 0, -55.4f));
            }


            float progress;
            do
            {
                progress = Time.time - startTime;
                progress /= duration;
                // Clamping to 1 makes the last frame land exactly on the end value, and the loop
                // exits on that frame.
                progress = Mathf.Min(1, progress);

                // x is kept as it is; only y is set, from EasingFunction.EaseOutCubic with -0.24,
                // 0.66 and the progress.
                imgFinger.anchoredPosition = new Vector2(imgFinger.anchoredPosition.x, EasingFunction.EaseOutCubic(-0.24f, 0.66f, progress));

                yield return 0;

            } while (progress < 1);

            // count cycles through 0, 1 and 2 and wraps back to 0, choosing the angle for the next
            // pass.
            count++;
            if (count > 2)
                count = 0;
            
            yield return new WaitForSeconds(0.5f);
        }
    }
}
