// Stand-in for the CN Controls asset's joystick: only its gameObject is used.
namespace CnControls
{
    public class SimpleJoystick : UnityEngine.MonoBehaviour { }
}
