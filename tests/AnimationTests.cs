/*
 * Checks UIAnimationController in the "UI" scene: which named transition plays and where it leaves
 * currentLocation, the eased cross-fade of the panels' CanvasGroups, where Back leads, and the
 * editor helpers that insert and remove animations and lerpers while keeping defaultStartIndex on
 * the right entry. Timings come from Harness "wait" commands, so the expected values assume fixed
 * transition lengths.
 */
using UnityEngine;
using Xunit;

public class AnimationTests
{
    [Fact]
    public void NamedAnimationsEasePanelsInAndOutAndTrackTheLocation()
    {
        using (Harness app = new Harness().Start("UI"))
        {
            app.Run("wait 2");
            UIAnimationController controller = Harness.Find<UIAnimationController>("UI");
            // After the two-second start-up wait, the splash has already handed over to Register.
            Assert.Equal("SplashToRegister", controller.lastPlayedAnimation);
            Assert.Equal("Register", controller.currentLocation);

            app.Run("click GoToLogin", "wait 0.15");
            // 0.15 s in, the fade is expected to be half done: Login's alpha is the standard ease
            // at 0.5, and Register's alpha is one minus that value.
            float eased = MaterialDesign.Motion.Ease(MaterialDesign.Easing.Standard, 0.5f);
            Assert.True(controller.Animating);
            Assert.Equal(eased, Harness.Find<CanvasGroup>("Login").alpha, 3);
            Assert.Equal(1 - eased, Harness.Find<CanvasGroup>("Register").alpha, 3);

            // By 0.35 s the transition has finished, and the hidden panel no longer blocks
            // raycasts, so it cannot take clicks.
            app.Run("wait 0.2");
            Assert.False(controller.Animating);
            Assert.Equal("Login", controller.currentLocation);
            Assert.Equal(1f, controller.progress["RegisterToLogin"]);
            Assert.Equal(0f, Harness.Find<CanvasGroup>("Register").alpha);
            Assert.False(Harness.Find<CanvasGroup>("Register").blocksRaycasts);
        }
    }

    [Fact]
    public void BackReturnsFromRegisterOnlyWhenRegisterWasReachedFromLogin()
    {
        using (Harness app = new Harness().Start("UI"))
        {
            // When Register was reached straight from the splash, Back leaves Register on screen.
            Assert.Contains("Button Register_Submit", app.Run("wait 2", "click Back", "wait 0.5", "show"));
            string back = app.Run("click GoToLogin", "wait 0.5", "click GoToRegister", "wait 0.5", "click Back", "wait 0.5", "show");

            Assert.Contains("Button Login_Submit", back);
            Assert.DoesNotContain("Register_Submit", back);
        }
    }

    [Fact]
    public void EditorHelpersAddAndRemoveAnimationsAndLerpers()
    {
        using (Harness app = new Harness().Start("UI"))
        {
            app.Run("wait 2");
            UIAnimationController controller = Harness.Find<UIAnimationController>("UI");
            int count = controller.Animations.Length;

            controller.AddAnimation();
            // AddAnimation() appends a "New Animation". AddAnimation(2) then puts an entry named
            // like entry 2 at index 3, which pushes the appended one from count to count + 1.
            controller.AddAnimation(2);
            Assert.Equal(count + 2, controller.Animations.Length);
            Assert.Equal("New Animation", controller.Animations[count + 1].Name);
            Assert.Equal(controller.Animations[2].Name, controller.Animations[3].Name);

            controller.defaultStartIndex = 3;
            // Removing the default entry resets defaultStartIndex to 0. An index past the end
            // (count + 5) removes nothing, so the length drops by only one.
            controller.RemoveAnimation(3);
            controller.RemoveAnimation(count + 5);
            Assert.Equal(count + 1, controller.Animations.Length);
            Assert.Equal(0, controller.defaultStartIndex);

            UIAnimation animation = controller.Animations[1];
            // The animation starts with two lerpers. The added slot is empty, with a stop index of
            // 1 and a lerp time of 0.2.
            controller.AddLerper(animation);
            Assert.Equal(3, animation.Lerpers.Length);
            Assert.Null(animation.Lerpers[2]);
            Assert.Equal(1, animation.LerpValues[2].StopIndex);
            Assert.Equal(0.2f, animation.LerpValues[2].LerpTime);

            StateLerper type = animation.Lerpers[1];
            // Removing lerper 0 shifts the rest down, so the same object now sits at index 0.
            controller.RemoveLerper(animation, 0);
            Assert.Equal(2, animation.LerpValues.Length);
            Assert.Same(type, animation.Lerpers[0]);

            controller.defaultStartIndex = controller.Animations.Length - 1;
            string last = controller.Animations[controller.defaultStartIndex].Name;
            // Removing an entry before the default moves defaultStartIndex down with it, so it
            // still names the same animation.
            controller.RemoveAnimation(0);
            Assert.Equal(last, controller.Animations[controller.defaultStartIndex].Name);
        }
    }

    [Fact]
    public void EditedAnimationsKeepTheirLocationsAndAReplayWaitsForItsSlowestLerper()
    {
        using (Harness app = new Harness().Start("UI"))
        {
            app.LogIn(Harness.Account(false));
            UIAnimationController controller = Harness.Find<UIAnimationController>("UI");
            // Adds an extra animation to check that the existing transitions and their locations
            // keep working after the list changes.
            controller.AddAnimation();
            UIAnimation typeToTime = System.Array.Find(controller.Animations, a => a.Name == "TypeToTime");
            // Delays the second lerper of TypeToTime by 0.5 s, so a replay must last at least that
            // long.
            typeToTime.LerpValues[1].DelayedStart = 0.5f;

            app.Run("click Type_Relax", "wait 1");
            Assert.Equal("Time", controller.currentLocation);
            Assert.Contains("Button Type_Relax", app.Run("key Escape", "wait 0.5", "show"));

            app.Run("click Type_Relax", "wait 0.5");
            // 0.5 s into the replay it is still running because of the delayed lerper; 0.4 s later
            // it is over.
            Assert.True(controller.Animating);
            app.Run("wait 0.4");
            Assert.False(controller.Animating);
        }
    }
}
