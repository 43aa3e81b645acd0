/*
 * Checks the Transform animation extensions by stepping the engine frame by frame from a fresh
 * Engine.Reset. Each test eases position, scale or rotation on masked axes and reads the values
 * halfway and at the end. Near compares vectors within 0.01, axis by axis by the shortest angle
 * when asked. The tests also fix when the callback runs, how Time.timeScale holds scaled
 * animations back, and what StopAnimations leaves in place.
 */
using ExtensionMethods;
using UnityEngine;
using Xunit;
using static ExtensionMethods.MyExtensions;

// Durations are 0.2 s, ten frames: after five, EaseOutQuad has covered 75% of the way.
public class AnimationTests
{
    /// <summary>
    /// With angles set, each axis goes through DeltaAngle, so 359.995 and 0 count as 0.005 apart.
    /// The 0.01 bound is on the length of the whole difference.
    /// </summary>
    static void Near(Vector3 want, Vector3 got, bool angles = false)
    {
        Vector3 d = got - want;
        if (angles)
        {
            d = new Vector3(Mathf.DeltaAngle(want.x, got.x), Mathf.DeltaAngle(want.y, got.y), Mathf.DeltaAngle(want.z, got.z));
        }
        Assert.True(d.magnitude < 0.01f, "expected " + want + " but got " + got);
    }

    /// <summary>
    /// The child is parented while the parent still sits at the origin, so its local position
    /// starts at zero and it follows the parent's later moves.
    /// </summary>
    static Transform Child(Transform parent)
    {
        Transform child = new GameObject("child").transform;
        child.parent = parent;
        return child;
    }

    [Fact]
    public void PositionAndLocalPositionEaseOnTheMaskedAxesAndCallBackOnceAtTheEnd()
    {
        Engine.Reset();
        Transform parent = new GameObject("parent").transform;
        Transform a = Child(parent), b = Child(parent);
        parent.position = new Vector3(100, 5, 0);
        parent.rotation = Quaternion.Euler(0, 90, 0);
        int calls = 0;
        Transform called = null;

        // X|Z leaves y alone. Halfway in time EaseOutQuad gives 0.75, so x goes 100 + 0.75 × 10 =
        // 107.5 and z 0.75 × 20 = 15, while y stays 5.
        a.AnimatePosition(new Vector3(110, 50, 20), 0.2f, EasingFunction.Ease.EaseOutQuad, VectorTarget.X | VectorTarget.Z, t => { calls++; called = t; });
        b.AnimateLocalPosition(new Vector3(10, 20, 30), 0.2f, EasingFunction.Ease.EaseOutQuad, VectorTarget.Y | VectorTarget.Z);
        Near(new Vector3(100, 5, 0), a.position);
        Engine.Step(5);
        Near(new Vector3(107.5f, 5, 15), a.position);
        Near(new Vector3(0, 15, 22.5f), b.localPosition);
        Engine.Step(4);
        Assert.Equal(0, calls);
        Engine.Step(10);
        Near(new Vector3(110, 5, 20), a.position);
        Assert.Equal(new Vector3(0, 20, 30), b.localPosition);
        // The parent's 90 degree yaw turns local (0, 20, 30) into (30, 20, 0), which the parent's
        // position moves to (130, 25, 0).
        Near(new Vector3(130, 25, 0), b.position);
        Assert.Equal(1, calls);
        Assert.Same(a, called);
    }

    [Fact]
    public void UnscaledScaleRunsWhileTimeIsStoppedAndScaledScaleWaitsForIt()
    {
        Engine.Reset();
        Time.timeScale = 0;
        Transform a = new GameObject("a").transform, b = new GameObject("b").transform;
        int calls = 0;

        a.AnimateScale(new Vector3(3, 3, 3), 0.2f, callback: t => calls++);
        b.AnimateScaleUnscaled(new Vector3(3, 3, 3), 0.2f, EasingFunction.Ease.EaseOutQuad, VectorTarget.X | VectorTarget.Y);
        // With timeScale 0 only the unscaled one moves: x and y go 1 + 0.75 × 2 = 2.5, and z stays
        // 1.
        Engine.Step(5);
        Near(new Vector3(2.5f, 2.5f, 1), b.localScale);
        Engine.Step(20);
        Assert.Equal(new Vector3(3, 3, 1), b.localScale);
        Assert.Equal(Vector3.one, a.localScale);
        Assert.Equal(0, calls);

        // a only starts counting now; the 20 frozen frames used none of its duration.
        Time.timeScale = 1;
        Engine.Step(5);
        Near(new Vector3(2.5f, 2.5f, 2.5f), a.localScale);
        Engine.Step(10);
        Assert.Equal(new Vector3(3, 3, 3), a.localScale);
        Assert.Equal(1, calls);
    }

    [Fact]
    public void RotationEasesWorldEulersOnTheMaskedAxesAndLocalRotationTheLocalEulers()
    {
        Engine.Reset();
        Transform parent = new GameObject("parent").transform;
        Transform a = Child(parent), b = Child(parent);
        parent.rotation = Quaternion.Euler(10, 90, 30);
        int calls = 0;

        // The child starts at the parent's world eulers (10, 90, 30). Its x and z reach 17.5 and
        // 37.5 after five frames, and the world y stays 90.
        a.AnimateRotation(new Vector3(20, 180, 40), 0.2f, EasingFunction.Ease.EaseOutQuad, VectorTarget.X | VectorTarget.Z, t => calls++);
        b.AnimateLocalRotation(new Vector3(40, 30, 0), 0.2f, EasingFunction.Ease.EaseOutQuad, VectorTarget.X, t => calls++);
        Engine.Step(5);
        Near(new Vector3(17.5f, 90, 37.5f), a.rotation.eulerAngles, true);
        Near(new Vector3(30, 0, 0), b.localRotation.eulerAngles, true);
        Engine.Step(15);
        Near(new Vector3(20, 90, 40), a.rotation.eulerAngles, true);
        Near(new Vector3(40, 0, 0), b.localRotation.eulerAngles, true);
        Assert.Equal(2, calls);
    }

    [Fact]
    public void StopAnimationsFreezesEveryAnimationOfTheObjectBeforeItsCallback()
    {
        Engine.Reset();
        Transform a = new GameObject("a").transform, other = new GameObject("b").transform;
        int calls = 0;
        other.StopAnimations();

        a.AnimatePosition(new Vector3(10, 0, 0), 0.2f, callback: t => calls++);
        a.AnimateScale(new Vector3(3, 3, 3), 0.2f, callback: t => calls++);
        other.AnimatePosition(new Vector3(10, 0, 0), 0.2f);
        Engine.Step(5);
        // Both of a's animations freeze at 75% and their callbacks never run, while other goes on
        // to its end.
        a.StopAnimations();
        Engine.Step(20);
        Near(new Vector3(7.5f, 0, 0), a.position);
        Near(new Vector3(2.5f, 2.5f, 2.5f), a.localScale);
        Assert.Equal(0, calls);
        Assert.Equal(new Vector3(10, 0, 0), other.position);
    }
}
