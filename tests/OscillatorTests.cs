/*
 * Checks FullOscillator, which drives a TransformAccessor target axis by axis through
 * InnerOscillator channels, each with its own shape, period and range. The scene is registered in
 * code, and every axis except PositionX is disabled, so only one channel moves the transform.
 * Player.Reset runs before and after the test, so other tests start from a clean player state.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class OscillatorTests
{
    // One shape of each Ease family, and Sine; eased is where the shape stands, 0..1 between Min
    // and Max, an eighth into its period.
    [Theory]
    [InlineData(FunctionType.Sine, 0.853553f)]
    [InlineData(FunctionType.QuadraticOut, 0.4375f)]
    [InlineData(FunctionType.CubicInOut, 0.0625f)]
    public void FullOscillatorMovesItsTargetThroughTheTransformAccessor(FunctionType shape, float eased)
    {
        Player.Reset();
        FullOscillator oscillator = null;
        SceneManager.Register("Oscillation", () =>
        {
            var piece = new GameObject("Piece");
            oscillator = piece.AddComponent<FullOscillator>();
            oscillator.Target = piece.AddComponent<TransformAccessor>();
        });
        Player.Start("Oscillation");
        foreach (InnerOscillator axis in new[] { oscillator.PositionY, oscillator.PositionZ, oscillator.RotationX, oscillator.RotationY, oscillator.RotationZ, oscillator.ScaleX, oscillator.ScaleY, oscillator.ScaleZ })
        {
            axis.Enabled = false;
        }
        oscillator.PositionX.Shape = shape;
        oscillator.PositionX.Period = 1.2f;
        oscillator.PositionX.Range = new OscillatorRange(0, 10);

        // 0.15 s is an eighth of the 1.2 s period, and a quarter of the half-period rise.
        // QuadraticOut gives 1-(1-0.25)² = 0.4375, CubicInOut gives 4·0.25³ = 0.0625, and Sine
        // gives 0.5+0.5·sin(45°) ≈ 0.8536.
        Player.Wait(0.15f);
        Assert.Equal(10 * eased, oscillator.transform.localPosition.x, 3);

        // Half a period later, at 0.75 s, the shape mirrors on its way back down, so the position
        // is 10 minus the earlier value. For Sine that is 10·0.1464.
        Player.Wait(0.6f);
        Assert.Equal(10 - 10 * eased, oscillator.transform.localPosition.x, 3);
        Player.Reset();
    }
}
