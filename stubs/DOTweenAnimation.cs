// Stand-in for the DOTween asset's DOTweenAnimation component: it tweens nothing and says when it restarts.
namespace DG.Tweening
{
    public class DOTweenAnimation : UnityEngine.MonoBehaviour
    {
        public void DORestart() => System.Console.WriteLine("[tween] " + gameObject.name + " restarts");
    }
}
