using EditorSupport;
using UnityEngine;
using Xunit;
using ZalbeVik.Moblie;

// The battle effect test bench (EditorSupport.BattleController, an OnGUI editor preview) as the first scene's
// component, as the host's --bench option starts it: a full team of blank characters on each side (their art is
// missing), then the person's presses on its GUI buttons pick the positions and cast.
public class BattleControllerTests
{
    [Fact]
    public void AMeleeAttackWalksTheCasterUpToItsTargetStrikesAndWalksBack()
    {
        PlayerLoop.Reset();
        PlayerLoop.LoadFirstScene("bench", () =>
        {
            GameObject camera = PlayerLoop.CreateSceneObject("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            BattleController.Setup();
        });
        PlayerLoop.Frame();
        GameObject[] left = new GameObject[6];
        GameObject[] right = new GameObject[6];
        for (int i = 1; i <= 5; i++)
        {
            Character c = ScriptableObject.CreateInstance<Character>();
            c.Animations = new[] { new AnimationMapping { Name = "wound", ClipName = "hit" } };
            BattleController.Instance.SetLeftCharacter(left[i] = PlayerLoop.CreateSceneObject("Left" + i), c);
            BattleController.Instance.SetRightCharacter(right[i] = PlayerLoop.CreateSceneObject("Right" + i), c);
        }
        Vector3 origin = left[2].transform.position;
        Vector3 target = right[1].transform.position;
        Assert.Equal(BattleGrid.GetLeftPosition(2), origin);

        // left position 2 (its toggle "2"), then its 普通攻击 on the right side's selected position 1
        PlayerLoop.PressGui("2");
        PlayerLoop.PressGui("普通攻击");
        float nearest = float.MaxValue;
        for (int frame = 0; frame < 300; frame++)
        {
            PlayerLoop.Frame();
            nearest = System.Math.Min(nearest, Vector3.Distance(left[2].transform.position, target));
        }

        Assert.Equal(2f, nearest, 2);                      // the two radii apart
        Assert.Equal(new[] { 1, 0 }, new[] { right[1].animation["hit"].layer, right[2].animation["hit"].layer });   // only the target played its wound
        Assert.Equal(origin, left[2].transform.position);
        Assert.Equal(target, right[1].transform.position);
        PlayerLoop.Reset();
    }
}
