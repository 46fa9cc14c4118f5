// Stand-in for the Quasar engine's input: one console pad (PlayerIndex.One) driven by the
// commands read on standard input (see ConsolePad), with the menu queries the game asks.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Quasar.Input
{
    /// <summary>The pad state of the current frame, set by the frame loop from standard input.</summary>
    internal static class ConsolePad
    {
        internal static readonly string[] Buttons = { "A", "B", "X", "Y", "Start", "Back", "LB", "RB", "Up", "Down", "Left", "Right", "LT", "RT" };

        static readonly HashSet<string> held = new HashSet<string>();
        static readonly HashSet<string> tapped = new HashSet<string>();
        static HashSet<string> down = new HashSet<string>();
        static HashSet<string> lastDown = new HashSet<string>();
        static readonly Dictionary<string, int> heldFrames = new Dictionary<string, int>();
        static HashSet<string> pressed = new HashSet<string>();
        internal static Vector2 LeftStick, RightStick;

        internal static bool IsButton(string name) { return Array.IndexOf(Buttons, name) >= 0; }

        internal static void Tap(string name) { tapped.Add(name); }
        internal static void Hold(string name) { held.Add(name); }
        internal static void Release(string name) { held.Remove(name); }

        /// <summary>Starts a frame: what was tapped or held is down now; a tap is always a new press.</summary>
        internal static void BeginFrame()
        {
            lastDown = down;
            down = new HashSet<string>(held);
            down.UnionWith(tapped);
            pressed = new HashSet<string>();
            foreach (string b in down)
            {
                if (tapped.Contains(b) || !lastDown.Contains(b))
                {
                    pressed.Add(b);
                    heldFrames[b] = 0;
                }
                else
                    heldFrames[b] = heldFrames[b] + 1;
            }
            tapped.Clear();
        }

        /// <summary>Clears the whole pad (a new game starts with nothing pressed).</summary>
        internal static void Reset()
        {
            held.Clear(); tapped.Clear(); down.Clear(); lastDown.Clear(); pressed.Clear(); heldFrames.Clear();
            LeftStick = RightStick = Vector2.Zero;
        }

        internal static bool Down(string b) { return down.Contains(b); }
        internal static bool Pressed(string b) { return pressed.Contains(b); }

        /// <summary>True on the press, then every 6 frames once held 30 frames.</summary>
        internal static bool Repeat(string b)
        {
            if (pressed.Contains(b))
                return true;
            int n;
            return down.Contains(b) && heldFrames.TryGetValue(b, out n) && n >= 30 && (n - 30) % 6 == 0;
        }

        /// <summary>A d-pad direction (repeating while held), or a new push of the left stick past 0.5 that way.</summary>
        internal static bool Direction(string b)
        {
            return Repeat(b) || (StickPast(b) && !lastStick.Contains(b));
        }

        static readonly HashSet<string> lastStick = new HashSet<string>();
        static bool StickPast(string b)
        {
            switch (b)
            {
                case "Up": return LeftStick.Y > 0.5f;
                case "Down": return LeftStick.Y < -0.5f;
                case "Left": return LeftStick.X < -0.5f;
                case "Right": return LeftStick.X > 0.5f;
            }
            return false;
        }

        /// <summary>Ends a frame: remembers which stick directions were pushed.</summary>
        internal static void EndFrame()
        {
            lastStick.Clear();
            foreach (string b in new[] { "Up", "Down", "Left", "Right" })
                if (StickPast(b))
                    lastStick.Add(b);
        }
    }

    public class InputManager
    {
        public enum MenuInputCodes
        {
            Select, Cancel, Back, OKey, BackKey, Ok, Y, RightShoulder, MenuVLeft, MenuVRight, Accept,
            MenuActionEnter, MenuActionSecondary, MenuActionExit
        }

        static readonly InputManager instance = new InputManager();
        static readonly List<PlayerIndex> playerIndices = new List<PlayerIndex> { PlayerIndex.One };
        static PlayerIndex? forcedIndex;
        static PlayerIndex? index;

        public static InputManager Instance { get { return instance; } }
        public static List<PlayerIndex> PlayerIndices { get { return playerIndices; } }

        public DefaultXboxGamepadGroup CreateXboxGamepadGroup(PlayerIndex player)
        {
            return new DefaultXboxGamepadGroup(player);
        }

        public static void ClearIndices() { index = null; }
        public static void SetIndex(PlayerIndex player) { index = player; }
        public static void SetForcedPlayerIndex(PlayerIndex player) { forcedIndex = player; }
        public static void ClearForcedPlayerIndex() { forcedIndex = null; }

        /// <summary>The only pad is One; a menu input restricted to another pad sees nothing.</summary>
        static bool Allowed()
        {
            PlayerIndex p = forcedIndex ?? index ?? PlayerIndex.One;
            return p == PlayerIndex.One;
        }

        static bool Press(string b) { return Allowed() && ConsolePad.Pressed(b); }

        public static bool MenuStart(PlayerIndex player) { return player == PlayerIndex.One && Press("Start"); }
        public static bool MenuInteract() { return Press("A"); }
        public static bool MenuInteract(ref PlayerIndex player)
        {
            player = PlayerIndex.One;
            return Press("A");
        }
        public static bool MenuSecondary() { return Press("X"); }
        public static bool MenuCancel() { return Press("B"); }
        public static bool MenuBack() { return Press("Back"); }
        internal static bool MenuY() { return Press("Y"); }
        internal static bool MenuPrevPage() { return Press("LB"); }
        internal static bool MenuNextPage() { return Press("RB"); }
        public static bool MenuLeftRepeat() { return Allowed() && ConsolePad.Direction("Left"); }
        public static bool MenuRightRepeat() { return Allowed() && ConsolePad.Direction("Right"); }
        public static bool MenuUpRepeat() { return Allowed() && ConsolePad.Direction("Up"); }
        public static bool MenuDownRepeat() { return Allowed() && ConsolePad.Direction("Down"); }
        public static bool MenuPrevPageRepeat() { return Allowed() && ConsolePad.Repeat("LB"); }
        public static bool MenuNextPageRepeat() { return Allowed() && ConsolePad.Repeat("RB"); }

        public static string GetInputGlyph(MenuInputCodes code)
        {
            switch (code)
            {
                case MenuInputCodes.Select:
                case MenuInputCodes.OKey:
                case MenuInputCodes.Ok:
                case MenuInputCodes.Accept:
                case MenuInputCodes.MenuActionEnter:
                    return "(A)";
                case MenuInputCodes.Cancel:
                case MenuInputCodes.BackKey:
                case MenuInputCodes.MenuActionExit:
                    return "(B)";
                case MenuInputCodes.MenuActionSecondary:
                    return "(X)";
                case MenuInputCodes.Y:
                    return "(Y)";
                case MenuInputCodes.Back:
                    return "(Back)";
                case MenuInputCodes.RightShoulder:
                    return "(RB)";
                case MenuInputCodes.MenuVLeft:
                    return "(Left)";
                case MenuInputCodes.MenuVRight:
                    return "(Right)";
            }
            return "(" + code + ")";
        }
    }

    public class Gamepad
    {
        public enum DeadZoneTypes { Scaled }

        public struct DeadZoneSetting
        {
            internal DeadZoneTypes Type;
            internal float Stick, Trigger;

            public DeadZoneSetting(DeadZoneTypes type, float stick, float trigger)
            {
                Type = type;
                Stick = stick;
                Trigger = trigger;
            }
        }

        static readonly Gamepad one = new Gamepad();

        public static bool VibrationEnabled { get; set; } = true;

        public static Gamepad Instance(PlayerIndex player) { return one; }

        /// <summary>There is no device: nothing rumbles.</summary>
        public void vibrateFor(float left, float right, int milliseconds) { }

        public bool Connected { get { return true; } }
    }

    public class DefaultXboxGamepadGroup
    {
        readonly PlayerIndex player;
        float deadZone;

        internal DefaultXboxGamepadGroup(PlayerIndex player) { this.player = player; }

        bool Mine { get { return player == PlayerIndex.One; } }

        public void SetDeadZone(Gamepad.DeadZoneSetting setting) { deadZone = setting.Stick; }

        /// <summary>Scaled dead zone: below it 0, above it the length is rescaled to 0..1.</summary>
        Vector2 Scaled(Vector2 v)
        {
            float length = v.Length();
            if (!Mine || length <= deadZone)
                return Vector2.Zero;
            float scaled = Math.Min(1f, (length - deadZone) / (1f - deadZone));
            return v / length * scaled;
        }

        public Vector2 Movement() { return Scaled(ConsolePad.LeftStick); }
        public Vector2 Aim() { return Scaled(ConsolePad.RightStick); }
        public bool ButtonA() { return Mine && ConsolePad.Pressed("A"); }
        public bool ButtonAState() { return Mine && ConsolePad.Down("A"); }
        public bool ButtonX() { return Mine && ConsolePad.Pressed("X"); }
        public bool RightTrigger() { return Mine && ConsolePad.Pressed("RT"); }
        public bool RightTriggerState() { return Mine && ConsolePad.Down("RT"); }
        public bool LeftTriggerState() { return Mine && ConsolePad.Down("LT"); }
    }

    public enum ClickType { Press }
}
