/*
 * Input vocabulary for camera and character control: groups, presets, action kinds, pan and rotate
 * directions, movement methods, and mobile touch control kinds and states.
 */
namespace Game.Character.Input
{
    public enum InputGroup
    {
        CameraMove,
        Character,
        All,
        None
    }

    public enum InputPreset
    {
        ThirdPerson,
        RTS,
        RPG,
        Orbit,
        FPS,
        Custom
    }

    public enum InputType
    {
        Pan,
        Zoom,
        Rotate,
        Move,
        Reset,
        Aim,
        Fire,
        Crouch,
        Walk,
        Sprint,
        Jump,
        Die,
        WaypointPos,
        ShootRope,
        MeleeArm,
        MeleeFoot,
        Fly,
        Action,
        /// <summary>
        /// Last member, with value 18, equal to the number of action members before it.
        /// </summary>
        InputLast
    }

    public enum MousePanRotDirection
    {
        /// <summary>
        /// Magnitude picks the axis (1 horizontal, 2 vertical) and the sign picks the direction, so
        /// negating a value flips it, e.g. -Horizontal_R equals Horizontal_L.
        /// </summary>
        Horizontal_R = 1,
        Horizontal_L = -1,
        Vertical_U = 2,
        Vertical_D = -2
    }

    public enum MoveMethod
    {
        Waypoint,
        Stick
    }
}

namespace Game.Character.Input.Mobile
{
    public enum ControlSide
    {
        Left,
        Right,
        Arbitrary
    }

    public enum ControlType
    {
        None,
        Stick,
        CameraPanel,
        Button,
        Zoom,
        Rotate,
        Pan
    }

    /// <summary>
    /// Invalid is 0, so an unset TouchStatus reads as Invalid.
    /// </summary>
    public enum TouchStatus
    {
        Invalid,
        Start,
        Stationary,
        Moving,
        End
    }
}
