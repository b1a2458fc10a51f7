// Stand-in for the Rewired input library: players whose buttons and axes are set by the host or a
// test, joysticks that connect and disconnect, and vibration levels kept as values.
using System;
using System.Collections.Generic;

namespace Rewired
{
    public enum ControllerType
    {
        Keyboard = 0,
        Mouse = 1,
        Joystick = 2,
        Custom = 20
    }

    public class Controller
    {
        public int id { get; internal set; }
        public string name { get; internal set; }
        public ControllerType type { get; internal set; }
        public bool isConnected { get; internal set; }

        internal Controller(int id, string name, ControllerType type)
        {
            this.id = id;
            this.name = name;
            this.type = type;
            isConnected = true;
        }
    }

    public class Joystick : Controller
    {
        private readonly float[] levels = new float[2];
        private readonly float[] until = new float[2];

        public bool supportsVibration { get; set; }

        internal Joystick(int id, string name) : base(id, name, ControllerType.Joystick) { supportsVibration = true; }

        // The level holds for duration seconds of real time.
        public void SetVibration(int motorIndex, float motorLevel, float duration)
        {
            if (!supportsVibration || motorIndex < 0 || motorIndex >= levels.Length) return;
            // The level and end time are only stored: nothing here reads them, so no motor runs
            // and the level never lapses, whereas Rewired drives the motor and stops it once
            // duration seconds have passed.
            levels[motorIndex] = Math.Max(0f, Math.Min(1f, motorLevel));
            until[motorIndex] = UnityEngine.Time.unscaledTime + duration;
        }

        public void StopVibration()
        {
            for (int i = 0; i < levels.Length; i++) { levels[i] = 0f; until[i] = 0f; }
        }
    }

    public class ControllerStatusChangedEventArgs : EventArgs
    {
        public string name { get; private set; }
        public int controllerId { get; private set; }
        public ControllerType controllerType { get; private set; }

        public ControllerStatusChangedEventArgs(string name, int controllerId, ControllerType controllerType)
        {
            this.name = name;
            this.controllerId = controllerId;
            this.controllerType = controllerType;
        }
    }

    public class Player
    {
        public class ControllerHelper
        {
            internal readonly List<Joystick> joysticks = new List<Joystick>();

            public int joystickCount { get { return joysticks.Count; } }
            public IList<Joystick> Joysticks { get { return joysticks.AsReadOnly(); } }
            public bool hasKeyboard { get; set; }
        }

        private class ActionState
        {
            public float raw;
            public float current;
            public float previous;
        }

        private readonly Dictionary<string, ActionState> actions = new Dictionary<string, ActionState>();
        private int latchedFrame = -1;

        public int id { get; private set; }
        public string name { get; private set; }
        public string descriptiveName { get; set; }
        public bool isPlaying { get; set; }
        public ControllerHelper controllers { get; private set; }

        internal Player(int id, string name, string descriptiveName)
        {
            this.id = id;
            this.name = name;
            this.descriptiveName = descriptiveName;
            isPlaying = true;
            controllers = new ControllerHelper();
        }

        // Host/test input: the value is taken up at the first read of the next frame, the previous
        // value kept so that Down/Up edges and GetAxisPrev see one frame's change.
        public void SetButton(string action, bool down) { State(action).raw = down ? 1f : 0f; }
        public void SetAxis(string action, float value) { State(action).raw = Math.Max(-1f, Math.Min(1f, value)); }

        private ActionState State(string action)
        {
            ActionState s;
            if (!actions.TryGetValue(action, out s))
            {
                s = new ActionState();
                actions.Add(action, s);
            }
            return s;
        }

        private void Latch()
        {
            int frame = UnityEngine.Time.frameCount;
            if (frame == latchedFrame) return;
            latchedFrame = frame;
            foreach (ActionState s in actions.Values)
            {
                s.previous = s.current;
                s.current = s.raw;
            }
        }

        private ActionState Read(string action)
        {
            Latch();
            return State(action);
        }

        public bool GetButton(string actionName) { return Read(actionName).current != 0f; }
        public bool GetButtonDown(string actionName) { ActionState s = Read(actionName); return s.current != 0f && s.previous == 0f; }
        public bool GetButtonUp(string actionName) { ActionState s = Read(actionName); return s.current == 0f && s.previous != 0f; }
        public float GetAxis(string actionName) { return Read(actionName).current; }
        public float GetAxisPrev(string actionName) { return Read(actionName).previous; }

        public void SetVibration(int motorIndex, float motorLevel, float duration)
        {
            foreach (Joystick j in controllers.joysticks) j.SetVibration(motorIndex, motorLevel, duration);
        }
    }

    public static class ReInput
    {
        public class PlayerHelper
        {
            internal readonly List<Player> players = new List<Player>();

            public IList<Player> Players { get { return players.AsReadOnly(); } }

            public Player GetPlayer(int playerId)
            {
                for (int i = 0; i < players.Count; i++) if (players[i].id == playerId) return players[i];
                return null;
            }
        }

        public class ControllerHelper
        {
            internal readonly List<Joystick> joysticks = new List<Joystick>();

            public Joystick GetJoystick(int joystickId)
            {
                for (int i = 0; i < joysticks.Count; i++) if (joysticks[i].id == joystickId) return joysticks[i];
                return null;
            }
        }

        private static int nextJoystickId;

        public static PlayerHelper players { get; private set; }
        public static ControllerHelper controllers { get; private set; }

        public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;
        public static event Action<ControllerStatusChangedEventArgs> ControllerPreDisconnectEvent;
        public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;

        /// <summary>
        /// Players exist only as AddPlayer creates them, starting from none and with no System
        /// player, whereas Rewired builds its players, System player included, from the Input
        /// Manager set up in the scene.
        /// </summary>
        static ReInput() { Reset(); }

        // Host/test: forget every player, joystick and event handler.
        public static void Reset()
        {
            players = new PlayerHelper();
            controllers = new ControllerHelper();
            nextJoystickId = 0;
            ControllerConnectedEvent = null;
            ControllerPreDisconnectEvent = null;
            ControllerDisconnectedEvent = null;
        }

        // Host/test: adds the next player (ids count up from 0).
        public static Player AddPlayer(string name, string descriptiveName, bool hasKeyboard)
        {
            Player p = new Player(players.players.Count, name, descriptiveName);
            p.controllers.hasKeyboard = hasKeyboard;
            players.players.Add(p);
            return p;
        }

        // Host/test: a new joystick joins the player and ControllerConnectedEvent is raised.
        public static Joystick ConnectJoystick(int playerId, string name)
        {
            Player p = players.GetPlayer(playerId);
            if (p == null) throw new ArgumentException("No player " + playerId);
            Joystick j = new Joystick(nextJoystickId++, name);
            controllers.joysticks.Add(j);
            p.controllers.joysticks.Add(j);
            Action<ControllerStatusChangedEventArgs> handler = ControllerConnectedEvent;
            if (handler != null) handler(new ControllerStatusChangedEventArgs(j.name, j.id, j.type));
            return j;
        }

        // Host/test: ControllerPreDisconnectEvent while the joystick is still assigned, then it
        // leaves its player and ControllerDisconnectedEvent is raised.
        public static void DisconnectJoystick(int joystickId)
        {
            Joystick j = controllers.GetJoystick(joystickId);
            if (j == null) return;
            ControllerStatusChangedEventArgs args = new ControllerStatusChangedEventArgs(j.name, j.id, j.type);
            Action<ControllerStatusChangedEventArgs> pre = ControllerPreDisconnectEvent;
            if (pre != null) pre(args);
            j.StopVibration();
            j.isConnected = false;
            controllers.joysticks.Remove(j);
            foreach (Player p in players.players) p.controllers.joysticks.Remove(j);
            Action<ControllerStatusChangedEventArgs> post = ControllerDisconnectedEvent;
            if (post != null) post(args);
        }
    }
}
