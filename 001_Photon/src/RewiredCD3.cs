/*
 * Wraps the Rewired input library for player 0. It switches which controller map category is
 * active and exposes reads of button and axis actions by enum value. Maps are switched through a
 * static method, so other code can change input focus without this instance. The per-action reads
 * need the player that Start caches.
 */
using UnityEngine;

public class RewiredCD3 : SingletonMonobehaviour<RewiredCD3> 
{
    /// <summary>
    /// The values are Rewired action ids, cast to int for each query, so each number must match the
    /// action set up in Rewired, whatever its position in this list.
    /// </summary>
    public enum RewiredActions
    {
    	Steer = 0,
        Throttle = 1,
        Brake = 2,
        Boost = 9,
		TurnVertical = 10,
        Horn = 3,
        Menu = 4,
        Chat = 5,
        DebugMenu = 6,
        MenuNavigationVertical = 7,
        MenuNavigationHorizontal = 8,
        UISelect = 12,
        UICancel = 13,
        UISwitchLeft = 14,
        UISwitchRight = 15,
    }

    public enum CD3_RewiredCategoryMaps
    {
        Default = 0,
        UIOnly = 1,
    }

	public static CD3_RewiredCategoryMaps lastInputMapDebug;

    /// <summary>
    /// Does nothing until Rewired is ready. Otherwise it disables every map of player 0 and then
    /// enables only the chosen category, so exactly one category stays active.
    /// </summary>
    public static void SwitchToMapCategory(CD3_RewiredCategoryMaps categoryName)
    {
        if (!Rewired.ReInput.isReady)
        {
            return;
        }

        // Only a warning: the switch to driving still goes ahead while a UI object holds focus.
        if (categoryName == CD3_RewiredCategoryMaps.Default && UICamera.selectedObject != null &&
			UICamera.selectedObject.activeInHierarchy)
        {
            Debug.LogWarning("Possible steal of UI focus, was " + UICamera.selectedObject + 
							 " and we're now going to switch to driving.");
        }

        Rewired.Player rewiredPlayer = Rewired.ReInput.players.GetPlayer(0);
        rewiredPlayer.controllers.maps.SetAllMapsEnabled(false);
        rewiredPlayer.controllers.maps.SetMapsEnabled(true, (int)categoryName);
		lastInputMapDebug = categoryName;
    }

    private Rewired.Player rewiredPlayer;

    /// <summary>
    /// Starts in UI-only input, so driving controls stay off until something switches to Default.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
		SwitchToMapCategory(CD3_RewiredCategoryMaps.UIOnly);
    }

    void Start()
    {
        // The instance readers below depend on this cached player, so calling them before Start
        // has run fails.
        rewiredPlayer = Rewired.ReInput.players.GetPlayer(0);
    }

    public bool GetAnyButton() { return rewiredPlayer.GetAnyButton(); }
    public bool GetButtonDown(RewiredActions button) { return rewiredPlayer.GetButtonDown((int)button); }
    public bool GetButtonUp(RewiredActions button) { return rewiredPlayer.GetButtonUp((int)button); }
    public bool GetButton(RewiredActions button) { return rewiredPlayer.GetButton((int)button); }
    public float GetAxis(RewiredActions button) { return rewiredPlayer.GetAxis((int)button); }
    public float GetAxisRaw(RewiredActions button) { return rewiredPlayer.GetAxisRaw((int)button); }
    public bool GetAxisPositiveDown(RewiredActions button) { return rewiredPlayer.GetButtonDown((int)button); }
    public bool GetAxisNegativeDown(RewiredActions button) { return rewiredPlayer.GetNegativeButtonDown((int)button); }
}
