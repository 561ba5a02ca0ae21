// Stand-in for Rewired (Guavaman): the game's input actions read from the keyboard through a fixed key map.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
	public static class ReInput
	{
		public static bool isReady { get { return true; } }
		public static PlayerHelper players { get; } = new PlayerHelper();

		public sealed class PlayerHelper
		{
			readonly Dictionary<int, Player> all = new Dictionary<int, Player>();

			public Player GetPlayer(int playerId)
			{
				Player p;
				if (!all.TryGetValue(playerId, out p)) all[playerId] = p = new Player();
				return p;
			}
		}
	}

	public class Player
	{
		// Action id -> keys for its positive and negative side, and the map category it is in
		// (0 Default: driving, 1 UIOnly: menus; -1 both). The ids are RewiredCD3.RewiredActions:
		//  0 Steer          D / RightArrow +1, A / LeftArrow -1     Default
		//  1 Throttle       W / UpArrow +1, S / DownArrow -1        Default
		//  2 Brake          Space (brake and handbrake)             Default
		//  3 Horn           H                                       Default
		//  4 Menu           Escape                                  both (opens and closes the menu)
		//  5 Chat           T                                       Default
		//  6 DebugMenu      LeftBracket                             both
		//  7 MenuNavigationVertical    UpArrow / W +1, DownArrow / S -1     UIOnly
		//  8 MenuNavigationHorizontal  RightArrow / D +1, LeftArrow / A -1  UIOnly
		//  9 Boost          LeftShift                               Default
		// 10 TurnVertical   R +1, F -1                              Default
		// 12 UISelect       Return / KeypadEnter                    UIOnly
		// 13 UICancel       Escape                                  UIOnly
		// 14 UISwitchLeft   Q                                       UIOnly
		// 15 UISwitchRight  E                                       UIOnly
		sealed class Binding
		{
			public KeyCode[] pos, neg;
			public int category;
			public Binding(int category, KeyCode[] pos, params KeyCode[] neg) { this.category = category; this.pos = pos; this.neg = neg; }
		}

		static KeyCode[] K(params KeyCode[] keys) { return keys; }

		static readonly Dictionary<int, Binding> map = new Dictionary<int, Binding>
		{
			{ 0, new Binding(0, K(KeyCode.D, KeyCode.RightArrow), KeyCode.A, KeyCode.LeftArrow) },
			{ 1, new Binding(0, K(KeyCode.W, KeyCode.UpArrow), KeyCode.S, KeyCode.DownArrow) },
			{ 2, new Binding(0, K(KeyCode.Space)) },
			{ 3, new Binding(0, K(KeyCode.H)) },
			{ 4, new Binding(-1, K(KeyCode.Escape)) },
			{ 5, new Binding(0, K(KeyCode.T)) },
			{ 6, new Binding(-1, K(KeyCode.LeftBracket)) },
			{ 7, new Binding(1, K(KeyCode.UpArrow, KeyCode.W), KeyCode.DownArrow, KeyCode.S) },
			{ 8, new Binding(1, K(KeyCode.RightArrow, KeyCode.D), KeyCode.LeftArrow, KeyCode.A) },
			{ 9, new Binding(0, K(KeyCode.LeftShift)) },
			{ 10, new Binding(0, K(KeyCode.R), KeyCode.F) },
			{ 12, new Binding(1, K(KeyCode.Return, KeyCode.KeypadEnter)) },
			{ 13, new Binding(1, K(KeyCode.Escape)) },
			{ 14, new Binding(1, K(KeyCode.Q)) },
			{ 15, new Binding(1, K(KeyCode.E)) },
		};

		readonly HashSet<int> disabled = new HashSet<int>();

		public ControllerHelper controllers { get; }
		internal Player() { controllers = new ControllerHelper(this); }

		// The binding of an action whose map category is enabled; a disabled category reads as idle.
		Binding Live(int actionId)
		{
			Binding b;
			if (!map.TryGetValue(actionId, out b)) return null;
			bool on = b.category < 0 ? !(disabled.Contains(0) && disabled.Contains(1)) : !disabled.Contains(b.category);
			return on ? b : null;
		}

		static bool Any(KeyCode[] keys, System.Func<KeyCode, bool> test)
		{
			foreach (KeyCode k in keys) if (test(k)) return true;
			return false;
		}

		public bool GetButton(int actionId) { Binding b = Live(actionId); return b != null && Any(b.pos, Input.GetKey); }
		public bool GetButtonDown(int actionId) { Binding b = Live(actionId); return b != null && Any(b.pos, Input.GetKeyDown); }
		public bool GetButtonUp(int actionId) { Binding b = Live(actionId); return b != null && Any(b.pos, Input.GetKeyUp) && !Any(b.pos, Input.GetKey); }
		public bool GetNegativeButtonDown(int actionId) { Binding b = Live(actionId); return b != null && Any(b.neg, Input.GetKeyDown); }

		public float GetAxisRaw(int actionId)
		{
			Binding b = Live(actionId);
			if (b == null) return 0f;
			return (Any(b.pos, Input.GetKey) ? 1f : 0f) - (Any(b.neg, Input.GetKey) ? 1f : 0f);
		}

		// Digital keys: the axis is the raw value.
		public float GetAxis(int actionId) { return GetAxisRaw(actionId); }

		public bool GetAnyButton()
		{
			foreach (int id in map.Keys)
			{
				Binding b = Live(id);
				if (b != null && (Any(b.pos, Input.GetKey) || Any(b.neg, Input.GetKey))) return true;
			}
			return false;
		}

		public sealed class ControllerHelper
		{
			internal ControllerHelper(Player player) { maps = new MapHelper(player); }
			public MapHelper maps { get; }

			public sealed class MapHelper
			{
				readonly Player player;
				internal MapHelper(Player player) { this.player = player; }

				public void SetAllMapsEnabled(bool state)
				{
					SetMapsEnabled(state, 0);
					SetMapsEnabled(state, 1);
				}

				public void SetMapsEnabled(bool state, int categoryId)
				{
					if (state) player.disabled.Remove(categoryId); else player.disabled.Add(categoryId);
				}
			}
		}
	}
}
