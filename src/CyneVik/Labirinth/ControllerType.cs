namespace CyneVik.Labirinth
{
    public enum ControllerType { Joystick = 0, Acceleromter = 1 }
}
