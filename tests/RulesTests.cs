/*
 * Checks single parts without a full match: the punch animation stepped by hand, the generic event
 * manager through a small subclass, and three joystick kinds fed pointer events. TransitionManager
 * advances one frame per Next call, whose four flags, as the asserts show, start a right punch,
 * start a left punch, take a head hit and block. The event test removes its listeners at the end
 * because the manager's listeners are static and shared between tests. Joystick<T> builds each
 * joystick in a new scene with a background of radius 100, so pointer offsets divide by 100 into
 * directions.
 */
using System.Collections.Generic;
using System.Linq;
using PlayerAnim;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// The engine stand-in and the event manager are static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RulesTests
{
    private enum TestEvent
    {
        Raised
    }

    /// <summary>
    /// Gives the generic manager a concrete type keyed by TestEvent; the override does nothing.
    /// </summary>
    private class TestEventManager : BaseEventManager<TestEvent>
    {
        protected override void OnApplicationQuitCallback()
        {
        }
    }

    [Fact]
    public void PunchReachesOutAndComesBackToIdle()
    {
        var animation = new TransitionManager();
        animation.Next(true, false, false, false);
        var reach = new List<float>();
        // Steps with no input until the right punch ends, recording the glove offset of each
        // frame.
        while (animation.IsRightPunch())
        {
            reach.Add(animation.GetRightGloveXOffset());
            animation.Next(false, false, false, false);
        }
        var peak = reach.IndexOf(reach.Max());
        // The peak lies strictly inside the sequence, and the first and last offsets are equal and
        // positive, so the glove goes out and comes back.
        Assert.True(peak > 0 && peak < reach.Count - 1 && reach[0] > 0 && reach[0] == reach[^1]);
        Assert.Equal(0, animation.GetFrame());

        animation.Next(false, true, false, false);
        Assert.True(animation.IsLeftPunch() && animation.GetLeftGloveXOffset() > 0 && animation.GetRightGloveXOffset() == 0);
        var frame = animation.GetFrame();
        // A right-punch request during a left punch does not replace it; the left punch just moves
        // on a frame.
        animation.Next(true, false, false, false);
        Assert.True(animation.IsLeftPunch() && animation.GetFrame() != frame);
    }

    [Fact]
    public void BlockedPunchGoesBackAndHitInterruptsAnything()
    {
        var animation = new TransitionManager();
        animation.Next(true, false, false, false);
        animation.Next(false, false, false, false);
        var blockedAt = animation.GetRightGloveXOffset();
        // A block one frame into the punch pulls the glove back below the offset it had reached.
        animation.Next(false, false, false, true);
        Assert.True(animation.IsRightPunch() && animation.GetRightGloveXOffset() < blockedAt);
        animation.Next(false, false, false, false);
        Assert.Equal(0, animation.GetFrame());

        animation.Next(false, true, false, false);
        // A hit cancels the left punch, pulls the head back (negative offset) and drops the glove
        // to 0.
        animation.Next(false, false, true, false);
        Assert.False(animation.IsLeftPunch());
        Assert.True(animation.GetHeadXOffset() < 0 && animation.GetLeftGloveXOffset() == 0);
        animation.Init();
        Assert.Equal(0, animation.GetFrame());
    }

    [Fact]
    public void ListenersRunInOrderAndMayStopListeningWhileRaised()
    {
        var heard = new List<string>();
        UnityEngine.Events.UnityAction second = null;
        UnityEngine.Events.UnityAction first = () => heard.Add("first");
        UnityEngine.Events.UnityAction third = () => heard.Add("third");
        second = () =>
        {
            heard.Add("second");
            // Removes itself while the event is being raised; third still runs this time, and the
            // second raise skips second.
            TestEventManager.StopListening(TestEvent.Raised, second);
        };
        TestEventManager.StartListening(TestEvent.Raised, first);
        TestEventManager.StartListening(TestEvent.Raised, second);
        TestEventManager.StartListening(TestEvent.Raised, third);

        TestEventManager.TriggerEvent(TestEvent.Raised);
        TestEventManager.TriggerEvent(TestEvent.Raised);

        Assert.Equal(new[] { "first", "second", "third", "first", "third" }, heard);
        // Without this, first and third would stay registered for any later test raising
        // TestEvent.
        TestEventManager.StopListening(TestEvent.Raised, first);
        TestEventManager.StopListening(TestEvent.Raised, third);
    }

    [Fact]
    public void FixedJoystickGivesDirectionWithinTheUnitCircle()
    {
        var joystick = Joystick<FixedJoystick>();
        // 50 px right of the centre over radius 100 gives (0.5, 0).
        joystick.OnPointerDown(At(350, 200));
        Assert.Equal(new Vector2(0.5f, 0), joystick.Direction);
        // An offset of (0, 300) is three radii, so the direction is clipped to the unit circle as
        // (0, 1).
        joystick.OnDrag(At(300, 500));
        Assert.Equal(new Vector2(0, 1), joystick.Direction);
        joystick.OnPointerUp(At(300, 500));
        Assert.Equal(Vector2.zero, joystick.Direction);
        // A fixed joystick's background never moves from its spot at (300, 200).
        Assert.Equal(new Vector2(300, 200), (Vector2)joystick.background.position);
    }

    [Fact]
    public void FloatingJoystickShowsItsBackgroundWhereTouched()
    {
        var joystick = Joystick<FloatingJoystick>();
        Assert.False(joystick.background.gameObject.activeSelf);
        joystick.OnPointerDown(At(100, 100));
        Assert.True(joystick.background.gameObject.activeSelf);
        Assert.Equal(new Vector2(100, 100), (Vector2)joystick.background.position);
        // 50 px below the touch point over radius 100 gives (0, -0.5).
        joystick.OnDrag(At(100, 50));
        Assert.Equal(new Vector2(0, -0.5f), joystick.Direction);
        joystick.OnPointerUp(At(100, 50));
        Assert.False(joystick.background.gameObject.activeSelf);
        Assert.Equal(Vector2.zero, joystick.Direction);
    }

    [Fact]
    public void DynamicJoystickFollowsTheHandlePastItsThreshold()
    {
        var joystick = Joystick<DynamicJoystick>();
        joystick.MoveThreshold = -1;
        joystick.OnPointerDown(At(100, 100));
        // A drag 150 px right is beyond the radius, so the background is pulled to 100 px behind
        // the pointer, x 250 - 100 = 150, and the direction is (1, 0).
        joystick.OnDrag(At(250, 100));
        Assert.Equal(new Vector2(150, 100), (Vector2)joystick.background.position);
        Assert.Equal(new Vector2(1, 0), joystick.Direction);
        // At x 230 the pointer is 80 px from the moved background, inside the radius, so it stays
        // and the direction is 80 / 100 = 0.8.
        joystick.OnDrag(At(230, 100));
        Assert.Equal(new Vector2(150, 100), (Vector2)joystick.background.position);
        Assert.Equal(new Vector2(0.8f, 0), joystick.Direction);
    }

    /// <summary>
    /// A joystick at (300, 200) on screen with a background of radius 100, after its Start.
    /// </summary>
    private static T Joystick<T>() where T : Joystick, new()
    {
        Engine.NewScene();
        var joystick = new GameObject("Joystick", typeof(RectTransform)).AddComponent<T>();
        joystick.transform.position = new Vector3(300, 200, 0);
        var background = new GameObject("Background", typeof(RectTransform));
        // The background is attached and sized before the run so the joystick's Start sees it; the
        // floating test relies on Start having hidden it.
        background.transform.parent = joystick.transform;
        joystick.background = (RectTransform)background.transform;
        joystick.background.sizeDelta = new Vector2(200, 200);
        Engine.Run(0);
        return joystick;
    }

    private static PointerEventData At(float x, float y)
    {
        // Only the position is set, since the joystick handlers under test read positions alone.
        return new PointerEventData { position = new Vector2(x, y) };
    }
}
