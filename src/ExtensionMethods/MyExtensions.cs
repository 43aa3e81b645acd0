/*
 * Adds coroutine-driven tweens to Transform as extension methods. Each public Animate call makes
 * sure the GameObject has a TempAnimation component, starts AnimatePositionThread on it and
 * returns the Coroutine. The shared coroutine fills the static easingTable on first use and
 * records the property's starting value. Each frame it then eases every axis from start to target
 * and applies only the change since the previous frame, masked by VectorTarget. Because changes
 * are added rather than assigned, several animations on the same Transform, or other code moving
 * it, combine. StopAnimations halts every such coroutine on the GameObject at once.
 */
using System.Collections;
using UnityEngine;

namespace ExtensionMethods
{
    public static class MyExtensions
    {
        /// <summary>
        /// Given start, end and a progress from 0 to 1, returns the eased value for one axis; it is
        /// called once per axis on every frame.
        /// </summary>
        public delegate float EasingCallback(float start, float end, float progress);
        /// <summary>
        /// Invoked with the animated Transform once the animation reaches its end; it is not
        /// invoked when the animation is stopped early.
        /// </summary>
        public delegate void SuccessCallback(Transform t);

        /// <summary>
        /// Bit mask of the axes to apply: X=1, Y=2, Z=4 and ALL=7, so X|Z gives 5 and leaves y
        /// untouched.
        /// </summary>
        [System.Flags]
        public enum VectorTarget
        {
            X = (1 << 0),
            Y = (1 << 1),
            Z = (1 << 2),
            ALL = (X | Y | Z),
        }

        /// <summary>
        /// Selects which Transform property the coroutine reads at the start and changes on each
        /// frame.
        /// </summary>
        public enum AnimationTargetType
        {
            Position,
            LocalPosition,
            Scale,
            Rotation,
            LocalRotation
        }

        /// <summary>
        /// Empty component added on demand to host the animation coroutines, so they are tied to
        /// that GameObject and can be stopped together.
        /// </summary>
        public class TempAnimation : MonoBehaviour
        {

        }

        public enum Easing
        {
            EaseOutQuad
        }

        /// <summary>
        /// Filled on the first animation run and shared by all later ones; it maps Ease values to
        /// their functions.
        /// </summary>
        public static System.Collections.Generic.Dictionary<EasingFunction.Ease, EasingCallback> easingTable;

        /// <summary>
        /// Stops every coroutine on the TempAnimation, so all animations started here on this
        /// GameObject halt where they are and their callbacks never run; does nothing if no
        /// animation was ever started.
        /// </summary>
        public static void StopAnimations(this Transform t)
        {
            if (t.gameObject.GetComponent<TempAnimation>() != null)
            {
                t.gameObject.GetComponent<TempAnimation>().StopAllCoroutines();
            }
        }

        /// <summary>
        /// Eases world position toward targetPosition over duration seconds of scaled time; the
        /// returned Coroutine can be passed to StopCoroutine on the same TempAnimation.
        /// </summary>
        public static Coroutine AnimatePosition (this Transform t, Vector3 targetPosition, float duration, EasingFunction.Ease ease = EasingFunction.Ease.EaseOutQuad, VectorTarget targetVariables = VectorTarget.ALL, SuccessCallback callback = null)
        {
            if (t.gameObject.GetComponent<TempAnimation>() == null)
            {
                t.gameObject.AddComponent<TempAnimation>();
            }
            return t.gameObject.GetComponent<TempAnimation>().StartCoroutine(AnimatePositionThread(AnimationTargetType.Position, t, targetPosition, duration, ease, targetVariables, false, callback));
        }    

        public static Coroutine AnimateLocalPosition (this Transform t, Vector3 targetPosition, float duration, EasingFunction.Ease ease = EasingFunction.Ease.EaseOutQuad, VectorTarget targetVariables = VectorTarget.ALL, SuccessCallback callback = null)
        {
            if (t.gameObject.GetComponent<TempAnimation>() == null)
            {
                t.gameObject.AddComponent<TempAnimation>();
            }
            return t.gameObject.GetComponent<TempAnimation>().StartCoroutine(AnimatePositionThread(AnimationTargetType.LocalPosition, t, targetPosition, duration, ease, targetVariables, false, callback));
        }      

        public static Coroutine AnimateScale (this Transform t, Vector3 targetPosition, float duration, EasingFunction.Ease ease = EasingFunction.Ease.EaseOutQuad, VectorTarget targetVariables = VectorTarget.ALL, SuccessCallback callback = null)
        {
            if (t.gameObject.GetComponent<TempAnimation>() == null)
            {
                t.gameObject.AddComponent<TempAnimation>();
            }
            return t.gameObject.GetComponent<TempAnimation>().StartCoroutine(AnimatePositionThread(AnimationTargetType.Scale, t, targetPosition, duration, ease, targetVariables, false, callback));
        }    

        /// <summary>
        /// Same as AnimateScale but measured with Time.unscaledTime, so it keeps running while
        /// Time.timeScale is 0.
        /// </summary>
        public static Coroutine AnimateScaleUnscaled (this Transform t, Vector3 targetPosition, float duration, EasingFunction.Ease ease = EasingFunction.Ease.EaseOutQuad, VectorTarget targetVariables = VectorTarget.ALL, SuccessCallback callback = null)
        {
             if (t.gameObject.GetComponent<TempAnimation>() == null)
            {
                t.gameObject.AddComponent<TempAnimation>();
            }
            return t.gameObject.GetComponent<TempAnimation>().StartCoroutine(AnimatePositionThread(AnimationTargetType.Scale, t, targetPosition, duration, ease, targetVariables, true, callback));
        }      

        /// <summary>
        /// targetPosition holds world Euler angles here; the ease runs across the plain numeric
        /// difference from the start angles, which eulerAngles gives in 0 to 360, so going from 350
        /// to -10 turns through 360 degrees.
        /// </summary>
        public static Coroutine AnimateRotation (this Transform t, Vector3 targetPosition, float duration, EasingFunction.Ease ease = EasingFunction.Ease.EaseOutQuad, VectorTarget targetVariables = VectorTarget.ALL, SuccessCallback callback = null)
        {
            if (t.gameObject.GetComponent<TempAnimation>() == null)
            {
                t.gameObject.AddComponent<TempAnimation>();
            }
            return t.gameObject.GetComponent<TempAnimation>().StartCoroutine(AnimatePositionThread(AnimationTargetType.Rotation, t, targetPosition, duration, ease, targetVariables, false, callback));
        } 
         
        /// <summary>
        /// targetPosition holds local Euler angles, compared against localRotation.eulerAngles as
        /// read at the start.
        /// </summary>
        public static Coroutine AnimateLocalRotation (this Transform t, Vector3 targetPosition, float duration, EasingFunction.Ease ease = EasingFunction.Ease.EaseOutQuad, VectorTarget targetVariables = VectorTarget.ALL, SuccessCallback callback = null)
        {
            if (t.gameObject.GetComponent<TempAnimation>() == null)
            {
                t.gameObject.AddComponent<TempAnimation>();                
            }
            return t.gameObject.GetComponent<TempAnimation>().StartCoroutine(AnimatePositionThread(AnimationTargetType.LocalRotation, t, targetPosition, duration, ease, targetVariables, false, callback));
        }       
    
        /// <summary>
        /// Shared coroutine behind every Animate method; it yields before its first change, so
        /// nothing moves on the frame it is started.
        /// </summary>
        private static IEnumerator AnimatePositionThread(AnimationTargetType targetType, Transform t, Vector3 targetPosition, float duration, EasingFunction.Ease ease, VectorTarget targetVariables, bool unscaledTime, SuccessCallback callback)
        {
            // One-time setup; an ease not added below throws KeyNotFoundException at the lookups
            // inside the loop.
            if (easingTable == null)
            {
                 easingTable = new System.Collections.Generic.Dictionary<EasingFunction.Ease, EasingCallback>();
                 easingTable.Add(EasingFunction.Ease.EaseInQuad, EasingFunction.EaseInQuad);
                 easingTable.Add(EasingFunction.Ease.EaseOutQuad, EasingFunction.EaseOutQuad);
                 easingTable.Add(EasingFunction.Ease.EaseInOutQuad, EasingFunction.EaseInOutQuad);
                 easingTable.Add(EasingFunction.Ease.EaseInCubic, EasingFunction.EaseInCubic);
                 easingTable.Add(EasingFunction.Ease.EaseOutCubic, EasingFunction.EaseOutCubic);
                 easingTable.Add(EasingFunction.Ease.EaseInOutCubic, EasingFunction.EaseInOutCubic);
                 easingTable.Add(EasingFunction.Ease.EaseInQuart, EasingFunction.EaseInQuart);
                 easingTable.Add(EasingFunction.Ease.EaseOutQuart, EasingFunction.EaseOutQuart);
                 easingTable.Add(EasingFunction.Ease.EaseInOutQuart, EasingFunction.EaseInOutQuart);
                 easingTable.Add(EasingFunction.Ease.EaseInQuint, EasingFunction.EaseInQuint);
                 easingTable.Add(EasingFunction.Ease.EaseOutQuint, EasingFunction.EaseOutQuint);
                 easingTable.Add(EasingFunction.Ease.EaseInOutQuint, EasingFunction.EaseInOutQuint);
                 easingTable.Add(EasingFunction.Ease.EaseInSine, EasingFunction.EaseInSine);
                 easingTable.Add(EasingFunction.Ease.EaseOutSine, EasingFunction.EaseOutSine);
                 easingTable.Add(EasingFunction.Ease.EaseInOutSine, EasingFunction.EaseInOutSine);
                 easingTable.Add(EasingFunction.Ease.EaseInExpo, EasingFunction.EaseInExpo);
                 easingTable.Add(EasingFunction.Ease.EaseOutExpo, EasingFunction.EaseOutExpo);
                 easingTable.Add(EasingFunction.Ease.EaseInOutExpo, EasingFunction.EaseInOutExpo);
                 easingTable.Add(EasingFunction.Ease.EaseInCirc, EasingFunction.EaseInCirc);
                 easingTable.Add(EasingFunction.Ease.EaseOutCirc, EasingFunction.EaseOutCirc);
                 easingTable.Add(EasingFunction.Ease.EaseInOutCirc, EasingFunction.EaseInOutCirc);
                 easingTable.Add(EasingFunction.Ease.Linear, EasingFunction.Linear);
                 easingTable.Add(EasingFunction.Ease.Spring, EasingFunction.Spring);
                 easingTable.Add(EasingFunction.Ease.EaseInBounce, EasingFunction.EaseInBounce);
                 easingTable.Add(EasingFunction.Ease.EaseOutBounce, EasingFunction.EaseOutBounce);
                 easingTable.Add(EasingFunction.Ease.EaseInOutBounce, EasingFunction.EaseInOutBounce);
                 easingTable.Add(EasingFunction.Ease.EaseInBack, EasingFunction.EaseInBack);
                 easingTable.Add(EasingFunction.Ease.EaseOutBack, EasingFunction.EaseOutBack);
                 easingTable.Add(EasingFunction.Ease.EaseInOutBack, EasingFunction.EaseInOutBack);
                 easingTable.Add(EasingFunction.Ease.EaseInElastic, EasingFunction.EaseInElastic);
                 easingTable.Add(EasingFunction.Ease.EaseOutElastic, EasingFunction.EaseOutElastic);
                 easingTable.Add(EasingFunction.Ease.EaseInOutElastic, EasingFunction.EaseInOutElastic);
            }

            // Start time and start value are taken when the coroutine first runs, which
            // StartCoroutine does immediately up to the first yield.
            float startTime = (unscaledTime) ? Time.unscaledTime : Time.time;
            Vector3 startPosition = Vector3.zero;
            switch (targetType)
            {
                case AnimationTargetType.Position:
                    startPosition = t.transform.position;
                    break;
                case AnimationTargetType.LocalPosition:
                    startPosition = t.transform.localPosition;
                    break;
                case AnimationTargetType.Scale:
                    startPosition = t.transform.localScale;
                    break;
                case AnimationTargetType.Rotation:
                    startPosition = t.transform.rotation.eulerAngles;
                    break;
                case AnimationTargetType.LocalRotation:
                    startPosition = t.transform.localRotation.eulerAngles;
                    break;
            }
            // total is the eased value already applied, so each frame adds only the difference and
            // leaves changes made by other code in place.
            Vector3 total = startPosition;

            // Runs at least once, and the last pass uses progress 1, so the property ends on the
            // eased target value even when the final frame overshoots duration.
            do
            {
                yield return 0;
                // Example: with duration 2 and 0.5 seconds elapsed, progress is 0.25; Mathf.Min
                // holds it at 1 once elapsed reaches 2.
                float progress = (((unscaledTime) ? Time.unscaledTime : Time.time) - startTime) / duration;
                progress = Mathf.Min(1, progress);
                Vector3 currentValues;
                currentValues.x = easingTable[ease](startPosition.x, targetPosition.x, progress);
                currentValues.y = easingTable[ease](startPosition.y, targetPosition.y, progress);
                currentValues.z = easingTable[ease](startPosition.z, targetPosition.z, progress);
                // delta is the full change since the last frame; total still takes all of it, so
                // an axis masked out below never receives its share later.
                Vector3 delta = currentValues - total;
                Vector3 tempDelta = delta;
                // Example: targetVariables X|Y is 3, and 3 & Z is 0, not Z, so the z delta is
                // zeroed.
                if ((targetVariables & VectorTarget.X) != VectorTarget.X)
                {
                    tempDelta.x = 0;
                }
                if ((targetVariables & VectorTarget.Y) != VectorTarget.Y)
                {
                    tempDelta.y = 0;
                }
                if ((targetVariables & VectorTarget.Z) != VectorTarget.Z)
                {
                    tempDelta.z = 0;
                }
                switch (targetType)
                {
                    case AnimationTargetType.Position:
                        t.transform.position += tempDelta;
                        break;
                    case AnimationTargetType.LocalPosition:
                        t.transform.localPosition += tempDelta;
                        break;
                    case AnimationTargetType.Scale:
                        t.transform.localScale += tempDelta;
                        break;
                    case AnimationTargetType.Rotation:
                        // World rotation is rebuilt from the current Euler angles plus the delta,
                        // keeping any rotation made elsewhere in the meantime.
                        t.transform.rotation = Quaternion.Euler(t.transform.rotation.eulerAngles + tempDelta);
                        break;
                    case AnimationTargetType.LocalRotation:
                        // Rotate applies the masked delta as a relative rotation in local space.
                        t.transform.Rotate(tempDelta);
                        break;
                }
                total += delta;                
            }
            while ((((unscaledTime) ? Time.unscaledTime : Time.time) - startTime) < duration);
            // Reached only when the loop finishes; StopAnimations or destroying the host ends the
            // coroutine before this point.
            if (callback != null)
            {
                callback(t);
            }
        }   
    }
}
