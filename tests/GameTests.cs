/*
 * Builds the scene from Program.BuildScene and steps the stub engine frame by frame to check the
 * serve countdown, scoring, rally speed and angle limits, paddle travel, pause, and how
 * startTransform fits an authored layout to the view. The constructor clears the engine before
 * each test, so each test starts from a fresh scene. Run steps whole 60 fps frames, and Hit reads
 * back the velocity the scripts leave after one frame.
 */
using System;
using UnityEngine;
using UnityEngine.UIElements;
using Xunit;

// The engine's state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    readonly GameObject ball;
    readonly GameObject left;
    readonly GameObject right;
    readonly VisualElement root;

    public GameTests()
    {
        // Engine state is static, so without Clear the objects and routines of the previous test
        // would keep running, and Camera.main could give the earlier camera.
        Engine.Clear();
        GameObject hud;
        (hud, ball, left, right) = Program.BuildScene();
        root = hud.GetComponent<UIDocument>().rootVisualElement;
    }

    static void Run(float seconds)
    {
        // Counts whole frames, rounded: 0.1 s is 6 frames and 3.1 s is 186.
        for (int i = 0; i < Math.Round(seconds * 60); i++)
        {
            Engine.RunFrame(1f / 60);
        }
    }

    Label Count => root.Q<Label>("Count");
    (string, string) Scores => (root.Q<Label>("LeftScore").text, root.Q<Label>("RightScore").text);
    Rigidbody2D Body => ball.GetComponent<Rigidbody2D>();
    float Speed => Mathf.Sqrt(Body.velocity.x * Body.velocity.x + Body.velocity.y * Body.velocity.y);

    // Runs one frame with the ball at the centre at the given velocity, and gives the velocity it keeps.
    Vector2 Hit(float x, float y)
    {
        ball.transform.position = new Vector3();
        Body.velocity = new Vector2(x, y);
        Engine.RunFrame(1f / 60);
        return Body.velocity;
    }

    [Fact]
    public void ServeCountsDownThenLaunchesTheBallFromTheCentre()
    {
        // A view 20 tall and 35.6 wide: the serve scales with the width, the confetti with the height.
        Camera.main.orthographicSize = 10;
        ParticleSystem confettis = ball.GetComponent<ParticleSystem>();
        var (size, speed) = (confettis.main.startSize, confettis.main.startSpeed);
        ball.transform.position = new Vector3(5, 2, 0);
        // Each digit is checked halfway through its second, so 3 s of countdown have passed when
        // the loop ends.
        foreach (string shown in new[] { "3", "2", "1" })
        {
            Run(0.5f);
            Assert.Equal((shown, DisplayStyle.Flex, false), (Count.text, Count.style.display, confettis.isPlaying));
            Run(0.5f);
        }
        Run(0.1f);
        // A squared distance of at most 2 puts the ball within about 1.41 of the centre after 0.1
        // s of flight at about 12.45.
        Assert.InRange(Body.position.x * Body.position.x + Body.position.y * Body.position.y, 0, 2);
        // 3.556 is the view width, 2 × 10 × 16/9 ≈ 35.56, over 10.
        Assert.Equal(3.5f * 3.556f, Speed, 0.01f);
        // A slope of at most 1.02 keeps the serve within about 45.6 degrees of horizontal.
        Assert.InRange(Mathf.Abs(Body.velocity.y / Body.velocity.x), 0, 1.02f);
        // The trail gains one point per frame, so at most 6 points after the last 6 frames show it
        // was emptied around the serve.
        Assert.InRange(ball.GetComponent<TrailRenderer>().positionCount, 1, 6);
        Assert.Equal((DisplayStyle.None, true), (Count.style.display, confettis.isPlaying));
        // Size and speed are twice what BuildScene set, since the view is 20 tall against the
        // authored 10.
        Assert.Equal(new ParticleSystem.MinMaxCurve(2 * size.constantMin, 2 * size.constantMax), confettis.main.startSize);
        Assert.Equal(new ParticleSystem.MinMaxCurve(2 * speed.constantMin, 2 * speed.constantMax), confettis.main.startSpeed);
    }

    [Fact]
    public void EachEdgeScoresOnceForTheOtherSideThenServesAgain()
    {
        Run(3.1f);
        // The default view is about 17.78 wide, so x = 9.5 lies past its right edge at 8.89, and
        // the left score goes up.
        ball.transform.position = new Vector3(9.5f, 0, 0);
        Run(0.15f);
        Assert.Equal((("1", "0"), DisplayStyle.None), (Scores, Count.style.display));
        Run(0.1f);
        Assert.Equal(("3", DisplayStyle.Flex), (Count.text, Count.style.display));
        Run(3.1f);
        Assert.InRange(Mathf.Abs(Body.position.x), 0, 1);
        ball.transform.position = new Vector3(-9.5f, 0, 0);
        Run(1);
        Assert.Equal(("1", "1"), Scores);
    }

    [Fact]
    public void RallySpeedIsKeptWithinLimitsThatGrowWithTime()
    {
        Run(3.1f);
        Hit(20, 4);
        // Upper limit 5 × 1.778 ≈ 8.89, lower 2.5 × 1.778 ≈ 4.45, where 1.778 is the view width
        // 17.78 over 10.
        Assert.Equal(5 * 1.778f, Speed, 0.05f);
        Hit(0.5f, 0.2f);
        Assert.Equal(2.5f * 1.778f, Speed, 0.05f);
        // 30 s of rally, the ball kept at the centre so that it never scores.
        for (int i = 0; i < 30 * 60; i++)
        {
            Hit(Body.velocity.x, Body.velocity.y);
        }
        Hit(100, 20);
        // After 30 s both limits are 1.6 times larger, about 14.2 and 7.1.
        Assert.Equal(5 * 1.778f * 1.6f, Speed, 0.05f);
        Hit(0.5f, 0.2f);
        Assert.Equal(2.5f * 1.778f * 1.6f, Speed, 0.05f);
    }

    [Fact]
    public void RallyAnglesTooSteepOrTooFlatAreTurnedBack()
    {
        Run(3.1f);
        // Both angles are kept: atan 4.5 ≈ 1.352 rad is under 1.37, and atan(0.7 / 6.3) ≈ 0.111
        // rad is over 0.1.
        Assert.Equal(new Vector2(1.2f, 5.4f), Hit(1.2f, 5.4f));
        Assert.Equal(new Vector2(6.3f, -0.7f), Hit(6.3f, -0.7f));
        // (1, −6) is about 1.406 rad from horizontal, so it is turned to 1.37 rad, keeping its
        // length √37 ≈ 6.083 and the signs of both components.
        Vector2 steep = Hit(1, -6);
        Assert.Equal(Mathf.Cos(1.37f) * 6.083f, steep.x, 0.01f);
        Assert.Equal(-Mathf.Sin(1.37f) * 6.083f, steep.y, 0.01f);
        // (−7, 0.5) is about 0.071 rad, so it is raised to 0.1 rad with length √49.25 ≈ 7.018.
        Vector2 flat = Hit(-7, 0.5f);
        Assert.Equal(-Mathf.Cos(0.1f) * 7.018f, flat.x, 0.01f);
        Assert.Equal(Mathf.Sin(0.1f) * 7.018f, flat.y, 0.01f);
        // A zero component takes either sign.
        int rightwards = 0;
        int upwards = 0;
        for (int i = 0; i < 40; i++)
        {
            rightwards += Hit(0, 6).x > 0 ? 1 : 0;
            upwards += Hit(6, 0).y > 0 ? 1 : 0;
        }
        Assert.InRange(rightwards, 1, 39);
        Assert.InRange(upwards, 1, 39);
    }

    [Fact]
    public void AnAxisMovesItsOwnPaddleUpToTheEdgeAndBack()
    {
        // A view 20 tall: the paddle's speed is 40 and its travel 15.2.
        Camera.main.orthographicSize = 10;
        foreach (float axis in new[] { 1f, -1f, 1f })
        {
            float from = left.transform.position.y;
            Input.SetAxis("Left", axis);
            Run(0.1f);
            // The expected travel is 5 frames of 40 / 60 ≈ 0.667 each, about 3.33, out of the 6
            // frames run.
            Assert.Equal(from + axis * 5 * 40f / 60, left.transform.position.y, 0.001f);
            Run(1);
            // The paddle stops at ±7.6, half the travel of 15.2, and the right paddle stays at 0
            // because its axis is never set.
            Assert.Equal((axis * 7.6f, 0f), (left.transform.position.y, right.transform.position.y));
        }
    }

    [Fact]
    public void PauseFreezesTheCountdownAndTheBallUntilClickedAgain()
    {
        Button pause = root.Q<Button>("Pause");
        Run(0.5f);
        pause.Click();
        // While paused, deltaTime is 0 and Time.time stands still in the engine, so the countdown
        // is frozen at 3.
        Run(2);
        Assert.Equal("3", Count.text);
        pause.Click();
        // 0.5 + 2.7 = 3.2 s of unpaused time is past the 3 s countdown, so the ball has been
        // served.
        Run(2.7f);
        Vector2 served = Body.position;
        pause.Click();
        Run(1);
        // Bodies move by velocity × deltaTime, which is 0 while paused, so the position is exactly
        // the same.
        Assert.Equal(served, Body.position);
        pause.Click();
        Run(0.1f);
        Assert.NotEqual(served, Body.position);
    }

    [Theory]
    [InlineData(ScaleType.Width, 10, 10, 1.778f, 1.778f)]
    [InlineData(ScaleType.Width, 20, 5, 0.889f, 0.889f)]
    [InlineData(ScaleType.Height, 10, 10, 1, 1)]
    [InlineData(ScaleType.Height, 20, 5, 2, 2)]
    [InlineData(ScaleType.Max, 10, 10, 1.778f, 1.778f)]
    [InlineData(ScaleType.Max, 20, 5, 2, 2)]
    [InlineData(ScaleType.Min, 10, 10, 1, 1)]
    [InlineData(ScaleType.Min, 20, 5, 0.889f, 0.889f)]
    [InlineData(ScaleType.Independant, 10, 10, 1.778f, 1)]
    [InlineData(ScaleType.Independant, 20, 5, 0.889f, 2)]
    public void StartTransformFitsPositionAndScaleToTheView(ScaleType type, float width, float height, float x, float y)
    {
        // The view is about 17.78 wide and 10 tall. The width factor is 17.78 / OriginWidth and
        // the height factor is 10 / OriginHeight, so 20 wide gives 0.889 and 5 tall gives 2. Max
        // and Min take the larger or smaller factor, Independant applies each to its own axis, and
        // z is left alone.
        GameObject authored = new GameObject();
        Transform fitted = authored.transform;
        (fitted.position, fitted.localScale) = (new Vector3(3, -2, 7), new Vector3(0.5f, 2, 1));
        startTransform fit = authored.AddComponent<startTransform>();
        (fit.OriginWidth, fit.OriginHeight, fit.ScalePosition, fit.ScaleScale) = (width, height, type, type);
        Engine.RunFrame(1f / 60);
        Assert.Equal(3 * x, fitted.position.x, 0.01f);
        Assert.Equal(-2 * y, fitted.position.y, 0.01f);
        Assert.Equal(0.5f * x, fitted.localScale.x, 0.01f);
        Assert.Equal(2 * y, fitted.localScale.y, 0.01f);
        Assert.Equal((7f, 1f), (fitted.position.z, fitted.localScale.z));
    }
}
