/*
 * Adds an in-game admin window to a Unity game. It finds the game's own types and members by name
 * through ReflectionHelper and works on the live objects it gets back. Update handles the hotkeys,
 * the god-mode refills, loading the item list, refreshing the player list and rebuilding the item
 * filter. LateUpdate keeps the mouse free and the crosshair hidden while the window is open. OnGUI
 * draws the window with four tabs whose buttons call the spawn, give, heal, kill and teleport
 * actions, most of which first pass CanAct. Results and errors reach the user through the shared
 * status string, and a log file gets one entry per failing spot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace RaftAdminMenu
{
    /// <summary>
    /// A MonoBehaviour that drives itself through Unity's Start, Update, LateUpdate and OnGUI
    /// callbacks. It keeps its state in fields that those callbacks share across frames.
    /// </summary>
    public class AdminMenu : MonoBehaviour
    {
        // ----------------------------------------------------------------
        // state
        // ----------------------------------------------------------------
        bool open;
        /// <summary>
        /// False until the window is first opened. The first OnGUI frame with the window open
        /// centres it and then sets this flag, so later drags are kept.
        /// </summary>
        bool placed;
        /// <summary>
        /// Starting size and position only. OnGUI shrinks it to fit the screen on first open, and
        /// GUI.Window then updates it every frame as the user drags.
        /// </summary>
        Rect win = new Rect(60f, 40f, 920f, 580f);

        /// <summary>
        /// Indexes the sidebar buttons in DrawWindow and picks which Draw*Tab method runs.
        /// </summary>
        int tab;                       // 0 items, 1 me, 2 players, 3 info
        Vector2 itemScroll, playerScroll;

        /// <summary>
        /// One row of the item list. Item holds the game's own item object, which TryDrop passes to
        /// the ItemInstance constructors.
        /// </summary>
        class ItemEntry
        {
            public string Name;        // UniqueName  (this is what AddItem wants)
            public string Display;
            /// <summary>
            /// Kept as object because its type is only known at run time through reflection.
            /// </summary>
            public object Item;
        }

        /// <summary>
        /// The full list, sorted by Name. Only LoadItems fills it.
        /// </summary>
        List<ItemEntry> items = new List<ItemEntry>();
        /// <summary>
        /// The subset of items that matches search. RebuildFilter rebuilds it and the ITEMS tab
        /// draws it.
        /// </summary>
        List<ItemEntry> filtered = new List<ItemEntry>();
        /// <summary>
        /// LoadItems bumps this whenever items changes. Update compares it with lastVersion to know
        /// the filter is stale.
        /// </summary>
        int itemsVersion;
        /// <summary>
        /// Starts at -1 so the first Update differs from itemsVersion and builds the filter.
        /// </summary>
        int lastVersion = -1;
        string search = "";
        /// <summary>
        /// A control character that no typed search will equal, so the first Update sees a change
        /// from the empty search and builds the filter.
        /// </summary>
        string lastSearch = "\u0001";
        /// <summary>
        /// Refers to an entry in items. LoadItems clears it because a reload makes new ItemEntry
        /// objects and the old one would no longer match any row.
        /// </summary>
        ItemEntry selected;
        /// <summary>
        /// Only holds digits, because DrawItemsTab runs the field through Digits. Amount turns it
        /// into a count.
        /// </summary>
        string amountText = "10";

        /// <summary>
        /// Set by the ME tab button. Update does the actual refilling, whether the window is open
        /// or not.
        /// </summary>
        bool godMode;
        float lastGod;
        float lastPlayers;
        /// <summary>
        /// Starts far in the past so the first automatic load in Update is not held back by its
        /// 3-second throttle.
        /// </summary>
        float lastLoadTry = -100f;
        /// <summary>
        /// Starts far in the past so the first Toggle call is not swallowed by the 0.25-second
        /// debounce.
        /// </summary>
        float lastToggle = -10f;

        /// <summary>
        /// Network_Player objects found in the scene. Update refreshes it every 0.5 s while the
        /// PLAYERS tab is open, and the tab only reads it.
        /// </summary>
        UnityEngine.Object[] playersCache = new UnityEngine.Object[0];

        string status = "Ready.";
        /// <summary>
        /// A realtimeSinceStartup time. Start sets it 25 s ahead, and OnGUI shows the 'loaded'
        /// banner until then while the window is closed.
        /// </summary>
        float bannerUntil;

        bool firstUpdate, firstGui;
        /// <summary>
        /// Keys already written by LogOnce, so an error that repeats every frame is logged only
        /// once per key.
        /// </summary>
        HashSet<string> logged = new HashSet<string>();
        /// <summary>
        /// A static method on the game type Helper that takes (bool, CursorLockMode). LateUpdate
        /// searches for it once, and it stays null if nothing matches.
        /// </summary>
        MethodInfo cursorMethod;
        bool cursorSearched;

        /// <summary>
        /// When LocalPlayer last did a full lookup. It starts at -10 so the first call always does
        /// one.
        /// </summary>
        float localAt = -10f;
        object localCache;
        /// <summary>
        /// Which lookup path found the player. The INFO tab shows it.
        /// </summary>
        string localSrc = "not found";

        /// <summary>
        /// Crosshair objects that HideCrosshair turned off. Only these are turned back on when the
        /// window closes.
        /// </summary>
        List<GameObject> hiddenCross = new List<GameObject>();
        /// <summary>
        /// Cursor state saved when the window opens and put back when it closes.
        /// </summary>
        CursorLockMode prevLock;
        bool prevVisible = true;

        // styles
        bool stylesReady;
        /// <summary>
        /// Built once by EnsureStyles inside OnGUI, because GUI.skin can only be read during a GUI
        /// call.
        /// </summary>
        GUIStyle sWindow, sTitleBar, sSide, sPanel, sTitle, sH, sLabel, sSmall, sBanner, sStatus,
                 sBtn, sBtnBlue, sBtnGreen, sBtnRed, sBtnGrey, sTab, sTabOn, sItem, sItemOn, sField, sFieldC;
        /// <summary>
        /// The name of the focused GUI control, read at the end of each OnGUI. The next Update uses
        /// it so the menu key can still be typed into a text field.
        /// </summary>
        string focusName = "";

        // ----------------------------------------------------------------
        // lifecycle
        // ----------------------------------------------------------------
        void Start()
        {
            // Shows the banner for 25 seconds of real time after the behaviour starts.
            bannerUntil = Time.realtimeSinceStartup + 25f;
            FileLog.Write("Menu behaviour started (Start).");
        }

        /// <summary>
        /// Logs only the first exception for each key. Later exceptions with the same key are
        /// dropped without a trace, so give each call site its own key.
        /// </summary>
        void LogOnce(string key, Exception ex)
        {
            if (logged.Contains(key)) return;
            logged.Add(key);
            FileLog.Write("ERROR in " + key + ": " + ex);
        }

        /// <summary>
        /// Uses Unity's overloaded != operator, so a destroyed Unity object counts as not alive
        /// even though the reference is not null. An object that is not a UnityEngine.Object always
        /// returns false.
        /// </summary>
        static bool Alive(object o)
        {
            UnityEngine.Object u = o as UnityEngine.Object;
            return u != null;
        }

        // ----------------------------------------------------------------
        // world helpers
        // ----------------------------------------------------------------
        object LocalPlayer()
        {
            // Results are cached for 0.25 s of real time, so the many calls made in one frame
            // share one lookup. Within that window a player that has been destroyed comes back as
            // null.
            float now = Time.realtimeSinceStartup;
            if (now - localAt < 0.25f)
            {
                return Alive(localCache) ? localCache : null;
            }
            // The cache is cleared before the lookup, so if every path fails, callers get null
            // until the next lookup 0.25 s later.
            localAt = now;
            localCache = null;
            localSrc = "not found";
            try
            {
                // Tries four sources in turn: the network manager's GetLocalPlayer, the static
                // Player.LocalPlayer, any Network_Player whose IsLocalPlayer is true, and finally
                // the only Network_Player if there is exactly one.
                object net = ReflectionHelper.GetComponentManagerValue("Raft_Network");
                object p;
                if (net != null && ReflectionHelper.TryCall(net, null, "GetLocalPlayer", out p) && Alive(p))
                {
                    localCache = p; localSrc = "Raft_Network.GetLocalPlayer()"; return p;
                }
                object q = ReflectionHelper.GetStatic("Player", "LocalPlayer");
                if (Alive(q)) { localCache = q; localSrc = "Player.LocalPlayer"; return q; }

                Type t = ReflectionHelper.FindType("Network_Player");
                if (t != null)
                {
                    object[] all = UnityEngine.Object.FindObjectsOfType(t);
                    for (int i = 0; i < all.Length; i++)
                    {
                        object v = ReflectionHelper.Get(all[i], "IsLocalPlayer");
                        if (v is bool && (bool)v) { localCache = all[i]; localSrc = "Network_Player.IsLocalPlayer"; return all[i]; }
                    }
                    // With exactly one Network_Player in the scene, it is taken as the local one
                    // even though no IsLocalPlayer flag was true.
                    if (all.Length == 1) { localCache = all[0]; localSrc = "only Network_Player in scene"; return all[0]; }
                }
            }
            catch (Exception ex) { LogOnce("LocalPlayer", ex); }
            return null;
        }

        bool InWorld() { return LocalPlayer() != null; }

        /// <summary>
        /// Checks for a static IsHost on Raft_Network first, then an instance IsHost on the
        /// component manager's value.
        /// </summary>
        bool IsHost()
        {
            object h = ReflectionHelper.GetStatic("Raft_Network", "IsHost");
            if (h is bool) return (bool)h;
            h = ReflectionHelper.Get(ReflectionHelper.GetComponentManagerValue("Raft_Network"), "IsHost");
            // If neither lookup gives a bool, this returns true, so CanAct lets the action
            // through.
            return !(h is bool) || (bool)h;
        }

        /// <summary>
        /// The check that gated actions run first. On failure it writes the reason into status for
        /// the footer and returns false.
        /// </summary>
        bool CanAct()
        {
            if (!InWorld()) { status = "Could not find your player. Be inside the game world, then see the INFO tab."; return false; }
            if (!IsHost()) { status = "Only the host can use this."; return false; }
            return true;
        }

        /// <summary>
        /// Returns the player's Network member when it has one, otherwise the player itself. Heal,
        /// Kill and GiveItem use it to reach stats and inventory that may live on either object.
        /// </summary>
        static object Net(object player)
        {
            return ReflectionHelper.Get(player, "Network") ?? player;
        }

        /// <summary>
        /// Clamps the amount to 1..9999. An empty text, "0" or a number too large for int gives 1,
        /// and "12000" gives 9999.
        /// </summary>
        int Amount()
        {
            int a;
            if (!int.TryParse(amountText, out a)) a = 1;
            if (a < 1) a = 1;
            if (a > 9999) a = 9999;
            return a;
        }

        /// <summary>
        /// Keeps only the characters '0' to '9'. For example, "1a2-3" becomes "123".
        /// </summary>
        static string Digits(string s)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++) if (s[i] >= '0' && s[i] <= '9') sb.Append(s[i]);
            return sb.ToString();
        }

        /// <summary>
        /// True while the search or amount field has focus, so the menu key can be typed there
        /// without closing the window. F7 and Insert are not checked, so they still toggle.
        /// </summary>
        bool TypingInField() { return focusName == "search" || focusName == "amount"; }

        // ----------------------------------------------------------------
        // toggling + releasing the mouse / removing the crosshair
        // ----------------------------------------------------------------
        void Toggle(string why)
        {
            // Debounce. Update and OnGUI both react to the same key press, and without this one
            // press would open and then close the window again.
            if (Time.realtimeSinceStartup - lastToggle < 0.25f) return;
            lastToggle = Time.realtimeSinceStartup;
            open = !open;
            FileLog.Write("Menu " + (open ? "OPENED" : "closed") + " via " + why);
            if (open) { OnOpened(); } else { OnClosed(); }
        }

        /// <summary>
        /// Saves the cursor state before LateUpdate starts forcing it visible and unlocked, so
        /// OnClosed can put it back.
        /// </summary>
        void OnOpened()
        {
            prevLock = Cursor.lockState;
            prevVisible = Cursor.visible;
            HideCrosshair();
        }

        void OnClosed()
        {
            // Clears keyboard focus. Otherwise a text field that kept focus after closing would
            // keep TypingInField true and block the menu key.
            GUI.FocusControl("");
            RestoreCrosshair();
            try
            {
                Cursor.lockState = prevLock;
                Cursor.visible = prevVisible;
                // The game's own cursor helper is called with the saved state too, so the game's
                // state matches the restored Unity cursor.
                if (cursorMethod != null) cursorMethod.Invoke(null, new object[] { prevVisible, prevLock });
            }
            catch (Exception ex) { LogOnce("OnClosed", ex); }
        }

        void HideCrosshair()
        {
            try
            {
                hiddenCross.Clear();
                // FindObjectsOfTypeAll also returns inactive objects and assets that are not in
                // any scene. The scene and activeSelf checks below keep only active scene objects.
                UnityEngine.Object[] all = Resources.FindObjectsOfTypeAll(typeof(Transform));
                for (int i = 0; i < all.Length; i++)
                {
                    Transform t = all[i] as Transform;
                    if (t == null) continue;
                    string nm = t.name.ToLowerInvariant();
                    // Matching ignores case and looks for a substring, so names such as
                    // "UI_Crosshair" or "ReticleDot" both match.
                    if (nm.IndexOf("crosshair") >= 0 || nm.IndexOf("reticle") >= 0)
                    {
                        // Only objects that were active are recorded, so RestoreCrosshair never
                        // turns on something that was off before the menu opened.
                        if (t.gameObject.scene.IsValid() && t.gameObject.activeSelf)
                        {
                            t.gameObject.SetActive(false);
                            hiddenCross.Add(t.gameObject);
                        }
                    }
                }
                FileLog.Write("Hid " + hiddenCross.Count + " crosshair object(s).");
            }
            catch (Exception ex) { LogOnce("HideCrosshair", ex); }
        }

        void RestoreCrosshair()
        {
            try
            {
                // The null check skips crosshair objects destroyed while the menu was open, for
                // example by a scene change.
                for (int i = 0; i < hiddenCross.Count; i++)
                    if (hiddenCross[i] != null) hiddenCross[i].SetActive(true);
                hiddenCross.Clear();
            }
            catch (Exception ex) { LogOnce("RestoreCrosshair", ex); }
        }

        // ----------------------------------------------------------------
        // Update - toggle, cursor, item filter
        // ----------------------------------------------------------------
        void Update()
        {
            if (!firstUpdate) { firstUpdate = true; FileLog.Write("First Update() tick - Unity is running our menu."); }

            try
            {
                // Reads the same keys as the OnGUI fallback. Toggle's 0.25-second debounce stops
                // the two paths from toggling twice on one press.
                if (Input.GetKeyDown(AdminMenuPlugin.MenuKey) && !TypingInField()) Toggle("key " + AdminMenuPlugin.MenuKey);
                if (Input.GetKeyDown(KeyCode.F7) || Input.GetKeyDown(KeyCode.Insert)) Toggle("F7/Insert");
            }
            catch (Exception ex) { LogOnce("Update.input", ex); }

            try
            {
                // God mode refills stats every 0.4 s of scaled game time, with the menu open or
                // closed.
                if (godMode && Time.time - lastGod > 0.4f)
                {
                    lastGod = Time.time;
                    object p = LocalPlayer();
                    if (p != null) Heal(p);
                }

                // Loads the item list automatically when the ITEMS tab is visible, the list is
                // empty and a player exists. It retries at most every 3 s of real time while it
                // keeps failing.
                if (open && tab == 0 && items.Count == 0 && InWorld() && Time.realtimeSinceStartup - lastLoadTry > 3f)
                    LoadItems();

                if (open && tab == 2 && Time.realtimeSinceStartup - lastPlayers > 0.5f)
                {
                    lastPlayers = Time.realtimeSinceStartup;
                    Type pt = ReflectionHelper.FindType("Network_Player");
                    // If the Network_Player type cannot be found, the cache becomes empty rather
                    // than keeping stale entries.
                    playersCache = pt != null ? UnityEngine.Object.FindObjectsOfType(pt) : new UnityEngine.Object[0];
                }

                // Rebuilds the filter only when the search text or the item list has changed since
                // the last rebuild.
                if (search != lastSearch || itemsVersion != lastVersion) RebuildFilter();
            }
            catch (Exception ex) { LogOnce("Update.logic", ex); }
        }

        // The cursor is forced visible in LateUpdate so the game's own
        // camera-lock cannot hide it again mid-frame.
        void LateUpdate()
        {
            if (!open) return;
            try
            {
                Cursor.visible = true;
                Cursor.lockState = CursorLockMode.None;

                // The cursor helper is searched for only once. Later frames reuse cursorMethod
                // even if the search found nothing.
                if (!cursorSearched)
                {
                    cursorSearched = true;
                    Type helper = ReflectionHelper.FindType("Helper");
                    if (helper != null)
                    {
                        MethodInfo[] ms = helper.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
                        for (int i = 0; i < ms.Length; i++)
                        {
                            // Takes the first static method on Helper whose name contains "Cursor"
                            // and whose parameters are exactly (bool, CursorLockMode).
                            if (ms[i].Name.IndexOf("Cursor") < 0) continue;
                            ParameterInfo[] ps = ms[i].GetParameters();
                            if (ps.Length == 2 && ps[0].ParameterType == typeof(bool) && ps[1].ParameterType == typeof(CursorLockMode))
                            { cursorMethod = ms[i]; break; }
                        }
                    }
                    FileLog.Write("Cursor helper method: " + (cursorMethod != null ? cursorMethod.Name : "none (using Unity Cursor only)"));
                }
                // Called every frame with the window open, so the game's cursor logic keeps
                // agreeing that the cursor is free.
                if (cursorMethod != null) cursorMethod.Invoke(null, new object[] { true, CursorLockMode.None });

                // Turns off again any recorded crosshair that the game turned back on while the
                // window is open.
                for (int i = 0; i < hiddenCross.Count; i++)
                    if (hiddenCross[i] != null && hiddenCross[i].activeSelf) hiddenCross[i].SetActive(false);
            }
            catch (Exception ex) { LogOnce("LateUpdate.cursor", ex); }
        }

        /// <summary>
        /// A case-insensitive substring match on either the unique name or the display name. For
        /// example, "plank" matches an entry named "Plank" and also one whose display name is
        /// "Wooden plank". An empty search keeps every item.
        /// </summary>
        void RebuildFilter()
        {
            // Records the inputs first, so Update's change check is satisfied until search or
            // itemsVersion changes again.
            lastSearch = search;
            lastVersion = itemsVersion;
            filtered.Clear();
            string s = search.ToLowerInvariant();
            for (int i = 0; i < items.Count; i++)
            {
                ItemEntry e = items[i];
                if (s.Length > 0 && e.Name.ToLowerInvariant().IndexOf(s) < 0 && e.Display.ToLowerInvariant().IndexOf(s) < 0) continue;
                filtered.Add(e);
            }
        }

        // ----------------------------------------------------------------
        // GUI
        // ----------------------------------------------------------------
        Texture2D Tex(Color c)
        {
            // A 1x1 texture of a single colour, used as a flat background by the styles.
            // HideAndDontSave keeps it out of scene saving and scene unloading.
            Texture2D t = new Texture2D(1, 1, TextureFormat.RGBA32, false);
            t.SetPixel(0, 0, c); t.Apply(); t.hideFlags = HideFlags.HideAndDontSave;
            return t;
        }

        /// <summary>
        /// Sets the text colour for all eight GUIStyle states, so hovering, pressing or focusing a
        /// control never falls back to the skin's default colour.
        /// </summary>
        static void TextCol(GUIStyle s, Color c)
        {
            s.normal.textColor = c; s.hover.textColor = c; s.active.textColor = c; s.focused.textColor = c;
            s.onNormal.textColor = c; s.onHover.textColor = c; s.onActive.textColor = c; s.onFocused.textColor = c;
        }

        /// <summary>
        /// Uses the normal background for focused states and the hover and active backgrounds for
        /// the matching on-states.
        /// </summary>
        void BgAll(GUIStyle s, Texture2D n, Texture2D h, Texture2D a)
        {
            s.normal.background = n; s.hover.background = h; s.active.background = a; s.focused.background = n;
            s.onNormal.background = n; s.onHover.background = h; s.onActive.background = a; s.onFocused.background = n;
        }

        /// <summary>
        /// Copies the skin's button and replaces its backgrounds with flat textures. The zero
        /// border stops Unity from nine-slicing the 1x1 textures.
        /// </summary>
        GUIStyle MkBtn(Color n, Color h, Color a, int fs, TextAnchor al)
        {
            GUIStyle s = new GUIStyle(GUI.skin.button);
            BgAll(s, Tex(n), Tex(h), Tex(a));
            TextCol(s, Color.white);
            s.fontSize = fs; s.fontStyle = FontStyle.Bold; s.alignment = al;
            s.border = new RectOffset(0, 0, 0, 0);
            s.padding = new RectOffset(10, 10, 4, 4);
            s.margin = new RectOffset(3, 3, 3, 3);
            return s;
        }

        GUIStyle MkBox(Color c)
        {
            GUIStyle s = new GUIStyle(GUI.skin.box);
            Texture2D t = Tex(c);
            BgAll(s, t, t, t);
            TextCol(s, Color.white);
            s.border = new RectOffset(0, 0, 0, 0);
            s.padding = new RectOffset(0, 0, 0, 0);
            s.margin = new RectOffset(0, 0, 0, 0);
            return s;
        }

        /// <summary>
        /// The flag is set before building, so this body runs at most once per component.
        /// </summary>
        void EnsureStyles()
        {
            if (stylesReady) return;
            stylesReady = true;

            sWindow = MkBox(new Color(0.07f, 0.08f, 0.10f, 1f));
            sTitleBar = MkBox(new Color(0.10f, 0.45f, 0.80f, 1f));
            sSide = MkBox(new Color(0.10f, 0.11f, 0.14f, 1f));
            sPanel = MkBox(new Color(0.13f, 0.15f, 0.19f, 1f));

            sTitle = new GUIStyle(GUI.skin.label);
            sTitle.fontSize = 20; sTitle.fontStyle = FontStyle.Bold; sTitle.alignment = TextAnchor.MiddleLeft;
            TextCol(sTitle, Color.white);

            sH = new GUIStyle(GUI.skin.label);
            sH.fontSize = 13; sH.fontStyle = FontStyle.Bold;
            TextCol(sH, new Color(0.45f, 0.75f, 1f, 1f));

            sLabel = new GUIStyle(GUI.skin.label);
            sLabel.fontSize = 15; sLabel.wordWrap = true;
            TextCol(sLabel, new Color(0.92f, 0.94f, 0.97f, 1f));

            sSmall = new GUIStyle(GUI.skin.label);
            sSmall.fontSize = 12; sSmall.wordWrap = true;
            TextCol(sSmall, new Color(0.65f, 0.70f, 0.78f, 1f));

            sBanner = new GUIStyle(GUI.skin.label);
            sBanner.fontSize = 14; sBanner.fontStyle = FontStyle.Bold;
            TextCol(sBanner, new Color(1f, 0.92f, 0.30f, 1f));

            sStatus = new GUIStyle(GUI.skin.label);
            sStatus.fontSize = 13; sStatus.alignment = TextAnchor.MiddleLeft;
            TextCol(sStatus, new Color(0.60f, 1f, 0.70f, 1f));

            sBtn = MkBtn(new Color(0.20f, 0.24f, 0.32f, 1f), new Color(0.28f, 0.33f, 0.43f, 1f), new Color(0.15f, 0.18f, 0.25f, 1f), 15, TextAnchor.MiddleCenter);
            sBtnBlue = MkBtn(new Color(0.13f, 0.50f, 0.90f, 1f), new Color(0.20f, 0.60f, 1.00f, 1f), new Color(0.08f, 0.38f, 0.72f, 1f), 15, TextAnchor.MiddleCenter);
            sBtnGreen = MkBtn(new Color(0.12f, 0.60f, 0.30f, 1f), new Color(0.18f, 0.72f, 0.38f, 1f), new Color(0.08f, 0.46f, 0.22f, 1f), 16, TextAnchor.MiddleCenter);
            sBtnRed = MkBtn(new Color(0.75f, 0.18f, 0.18f, 1f), new Color(0.90f, 0.25f, 0.25f, 1f), new Color(0.58f, 0.12f, 0.12f, 1f), 15, TextAnchor.MiddleCenter);
            sBtnGrey = MkBtn(new Color(0.25f, 0.28f, 0.34f, 1f), new Color(0.34f, 0.38f, 0.46f, 1f), new Color(0.18f, 0.20f, 0.26f, 1f), 14, TextAnchor.MiddleCenter);

            sTab = MkBtn(new Color(0.10f, 0.11f, 0.14f, 1f), new Color(0.18f, 0.21f, 0.28f, 1f), new Color(0.14f, 0.16f, 0.22f, 1f), 16, TextAnchor.MiddleLeft);
            // The selected tab uses the same colour in every state, so it does not change on
            // hover.
            sTabOn = MkBtn(new Color(0.13f, 0.50f, 0.90f, 1f), new Color(0.13f, 0.50f, 0.90f, 1f), new Color(0.13f, 0.50f, 0.90f, 1f), 16, TextAnchor.MiddleLeft);

            sItem = MkBtn(new Color(0.15f, 0.17f, 0.22f, 1f), new Color(0.22f, 0.26f, 0.34f, 1f), new Color(0.12f, 0.14f, 0.18f, 1f), 14, TextAnchor.MiddleLeft);
            sItem.fontStyle = FontStyle.Normal;
            sItemOn = MkBtn(new Color(0.12f, 0.55f, 0.85f, 1f), new Color(0.12f, 0.55f, 0.85f, 1f), new Color(0.12f, 0.55f, 0.85f, 1f), 14, TextAnchor.MiddleLeft);

            sField = new GUIStyle(GUI.skin.textField);
            Texture2D fBg = Tex(new Color(0.05f, 0.06f, 0.08f, 1f));
            Texture2D fBgOn = Tex(new Color(0.09f, 0.11f, 0.15f, 1f));
            // Text fields use a lighter background while active or focused, so it is clear which
            // field receives the typing.
            BgAll(sField, fBg, fBg, fBgOn);
            sField.focused.background = fBgOn;
            sField.onFocused.background = fBgOn;
            TextCol(sField, Color.white);
            sField.fontSize = 15;
            sField.padding = new RectOffset(8, 8, 5, 5);
            sField.alignment = TextAnchor.MiddleLeft;
            sField.border = new RectOffset(0, 0, 0, 0);

            // The centred copy is used by the amount field.
            sFieldC = new GUIStyle(sField);
            sFieldC.alignment = TextAnchor.MiddleCenter;
        }

        void OnGUI()
        {
            try
            {
                if (!firstGui) { firstGui = true; FileLog.Write("First OnGUI() call - drawing works."); }

                // A lower depth draws on top of OnGUI output from other scripts that use a higher
                // depth.
                GUI.depth = -1000;
                EnsureStyles();

                // fallback hotkey reading (in case Input class is ignored)
                Event cur = Event.current;
                // Reads the same hotkeys from IMGUI events too. cur.Use() marks the event as
                // handled, so controls drawn later in this pass do not also react to the key.
                if (cur != null && cur.type == EventType.KeyDown)
                {
                    if (cur.keyCode == AdminMenuPlugin.MenuKey && !TypingInField()) { Toggle("OnGUI key"); cur.Use(); }
                    else if (cur.keyCode == KeyCode.F7 || cur.keyCode == KeyCode.Insert) { Toggle("OnGUI F7/Insert"); cur.Use(); }
                }

                if (!open)
                {
                    if (AdminMenuPlugin.ShowButton)
                    {
                        if (GUI.Button(new Rect(8f, 8f, 150f, 28f), "ADMIN MENU  (" + AdminMenuPlugin.MenuKey + ")", sBtnBlue))
                            Toggle("corner button");
                    }
                    if (Time.realtimeSinceStartup < bannerUntil)
                        GUI.Label(new Rect(8f, 40f, 700f, 24f), "Raft Admin Menu " + AdminMenuPlugin.Version + " is loaded - press " + AdminMenuPlugin.MenuKey + ", F7 or Insert, or click the button.", sBanner);
                }
                else
                {
                    // Centres the window on first open and shrinks it to leave a 10-pixel margin.
                    // On an 800x600 screen, for example, this gives 780x580 at (10, 10).
                    if (!placed)
                    {
                        placed = true;
                        win.width = Mathf.Min(920f, Screen.width - 20f);
                        win.height = Mathf.Min(580f, Screen.height - 20f);
                        win.x = (Screen.width - win.width) * 0.5f;
                        win.y = (Screen.height - win.height) * 0.5f;
                    }

                    // Unity passes the drawing to DrawWindow and returns the rect after any drag.
                    // The fixed id keeps the window's identity the same across frames.
                    win = GUI.Window(77077, win, DrawWindow, "", sWindow);
                    win.x = Mathf.Clamp(win.x, 0f, Mathf.Max(0f, Screen.width - win.width));
                    // x is clamped so the window stays fully on screen horizontally. y only has to
                    // leave 40 pixels, the title-bar height, so the bar can always be grabbed
                    // back.
                    win.y = Mathf.Clamp(win.y, 0f, Mathf.Max(0f, Screen.height - 40f));
                }

                // Read after the window is drawn, so it reflects this frame's focus for the next
                // Update and the next key event.
                focusName = GUI.GetNameOfFocusedControl();
            }
            catch (ExitGUIException) { throw; }
            catch (Exception ex) { LogOnce("OnGUI", ex); }
        }

        /// <summary>
        /// Draws in window-local coordinates: a 40-pixel title bar, a 160-pixel sidebar, a tab area
        /// and a 38-pixel status footer.
        /// </summary>
        void DrawWindow(int id)
        {
            float w = win.width;
            float h = win.height;

            GUI.Box(new Rect(0f, 0f, w, 40f), GUIContent.none, sTitleBar);
            GUI.Label(new Rect(14f, 5f, 600f, 30f), "RAFT ADMIN MENU   v" + AdminMenuPlugin.Version, sTitle);
            if (GUI.Button(new Rect(w - 44f, 5f, 36f, 30f), "X", sBtnRed)) Toggle("X button");

            GUI.Box(new Rect(0f, 40f, 160f, h - 40f), GUIContent.none, sSide);
            string[] names = { "ITEMS", "ME", "PLAYERS", "INFO" };
            for (int i = 0; i < names.Length; i++)
                if (GUI.Button(new Rect(8f, 54f + i * 50f, 144f, 42f), names[i], tab == i ? sTabOn : sTab)) tab = i;

            GUI.Label(new Rect(10f, h - 60f, 145f, 50f), "Host only.\nDrag the blue bar to move.", sSmall);

            // The tab area starts right of the sidebar and below the title bar, and stops 38
            // pixels short of the bottom to leave room for the status line.
            Rect area = new Rect(172f, 52f, w - 184f, h - 52f - 38f);
            GUILayout.BeginArea(area);
            try
            {
                if (tab == 0) DrawItemsTab(area.width, area.height);
                else if (tab == 1) DrawMeTab();
                else if (tab == 2) DrawPlayersTab(area.height);
                else DrawInfoTab();
            }
            catch (ExitGUIException) { GUILayout.EndArea(); throw; }
            catch (Exception ex) { LogOnce("DrawWindow.tab" + tab, ex); }
            GUILayout.EndArea();

            GUI.Label(new Rect(172f, h - 32f, w - 184f, 26f), status, sStatus);
            // Only the title bar can drag the window. Its width stops 52 pixels short so the X
            // button stays clickable.
            GUI.DragWindow(new Rect(0f, 0f, w - 52f, 40f));
        }

        // ----------------------------------------------------------------
        // ITEMS tab
        // ----------------------------------------------------------------
        void DrawItemsTab(float areaW, float areaH)
        {
            // Leaves 108 pixels of the area's height for the search row, the quick-filter row and
            // the count row around the scrolling list.
            float listH = areaH - 108f;
            GUILayout.BeginHorizontal();

            GUILayout.BeginVertical(GUILayout.Width(areaW * 0.52f));
            GUILayout.BeginHorizontal();
            GUILayout.Label("Search", sLabel, GUILayout.Width(62f));
            GUI.SetNextControlName("search");
            search = GUILayout.TextField(search, sField, GUILayout.Height(30f));
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            string[] quick = { "ALL", "Plank", "Rope", "Plastic", "Scrap", "Nail", "Metal" };
            for (int i = 0; i < quick.Length; i++)
                if (GUILayout.Button(quick[i], sBtnGrey, GUILayout.Height(26f)))
                    search = quick[i] == "ALL" ? "" : quick[i];
            GUILayout.EndHorizontal();

            itemScroll = GUILayout.BeginScrollView(itemScroll, GUILayout.Height(listH));
            for (int i = 0; i < filtered.Count; i++)
            {
                ItemEntry e = filtered[i];
                // The display name is added in parentheses only when it is not empty and differs
                // from the unique name.
                string label = e.Display.Length > 0 && e.Display != e.Name ? e.Name + "   (" + e.Display + ")" : e.Name;
                if (GUILayout.Button(label, selected == e ? sItemOn : sItem, GUILayout.Height(28f)))
                    selected = e;
            }
            GUILayout.EndScrollView();

            GUILayout.BeginHorizontal();
            GUILayout.Label(filtered.Count + " / " + items.Count + " items", sSmall);
            if (GUILayout.Button("Reload list", sBtnGrey, GUILayout.Height(24f), GUILayout.Width(110f))) LoadItems();
            GUILayout.EndHorizontal();
            GUILayout.EndVertical();

            GUILayout.Space(14f);

            GUILayout.BeginVertical();
            GUILayout.Label("SELECTED ITEM", sH);
            GUILayout.Label(selected == null ? "(click an item on the left)" : selected.Name + (selected.Display.Length > 0 && selected.Display != selected.Name ? "  (" + selected.Display + ")" : ""), sLabel, GUILayout.Height(44f));

            GUILayout.Label("AMOUNT", sH);
            GUILayout.BeginHorizontal();
            // Goes through Amount, so the step works on the clamped value. For example, "1" minus
            // one stays at "1".
            if (GUILayout.Button("-", sBtn, GUILayout.Width(40f), GUILayout.Height(34f))) amountText = Math.Max(1, Amount() - 1).ToString();
            GUI.SetNextControlName("amount");
            // The typed text goes through Digits each frame, so letters and signs never stay in
            // the field.
            amountText = Digits(GUILayout.TextField(amountText, sFieldC, GUILayout.Width(100f), GUILayout.Height(34f)));
            if (GUILayout.Button("+", sBtn, GUILayout.Width(40f), GUILayout.Height(34f))) amountText = Math.Min(9999, Amount() + 1).ToString();
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            int[] presets = { 1, 5, 10, 25, 50, 100 };
            for (int i = 0; i < presets.Length; i++)
                if (GUILayout.Button(presets[i].ToString(), sBtnGrey, GUILayout.Height(28f))) amountText = presets[i].ToString();
            GUILayout.EndHorizontal();

            GUILayout.Space(12f);
            if (GUILayout.Button("SPAWN FLOATING TO ME", sBtnGreen, GUILayout.Height(52f))) SpawnSelected(false);
            if (GUILayout.Button("Spawn at my feet", sBtnBlue, GUILayout.Height(38f))) SpawnSelected(true);
            if (GUILayout.Button("Give to inventory", sBtn, GUILayout.Height(38f))) GiveSelected();
            GUILayout.Space(8f);
            GUILayout.Label("Floating spawn puts items in the ocean ahead of you and they drift toward you.", sSmall);
            GUILayout.EndVertical();

            GUILayout.EndHorizontal();
        }

        /// <summary>
        /// itemsVersion is bumped at the start as well as the end. That way the filter is emptied
        /// even when one of the early returns below leaves items empty.
        /// </summary>
        void LoadItems()
        {
            // Sets the timestamp Update checks, so a failed load is not retried on every frame.
            lastLoadTry = Time.realtimeSinceStartup;
            items.Clear();
            selected = null;
            itemsVersion++;

            Type t = ReflectionHelper.FindType("ItemManager");
            if (t == null) { status = "ItemManager not found (game version changed?). See INFO tab."; return; }

            object all;
            // ItemManager.GetAllItems is called as a static method, because TryCall gets a null
            // target and the type.
            if (!ReflectionHelper.TryCall(null, t, "GetAllItems", out all) || all == null)
            { status = "Item list not ready yet. Load into a world."; return; }

            IEnumerable seq = all as IEnumerable;
            if (seq == null) { status = "Item list was not readable."; return; }

            foreach (object it in seq)
            {
                if (it == null) continue;
                string name = ReflectionHelper.Get(it, "UniqueName") as string;
                // Items without a unique name are skipped, because GiveItem and the search need
                // that name.
                if (string.IsNullOrEmpty(name)) continue;

                string display = "";
                object set = ReflectionHelper.Get(it, "settings_Inventory");
                if (set != null)
                {
                    string d = ReflectionHelper.Get(set, "DisplayName") as string;
                    if (d != null) display = d;
                }
                ItemEntry e = new ItemEntry(); e.Name = name; e.Display = display; e.Item = it;
                items.Add(e);
            }

            // Sorted by unique name, ignoring case.
            items.Sort(delegate(ItemEntry x, ItemEntry y) { return string.Compare(x.Name, y.Name, StringComparison.OrdinalIgnoreCase); });
            itemsVersion++;
            status = items.Count + " items loaded.";
            FileLog.Write(status);
        }

        void GiveSelected()
        {
            if (selected == null) { status = "Select an item first."; return; }
            if (!CanAct()) return;
            // The status line repeats Amount() rather than the value passed in, and both read the
            // same amountText.
            if (GiveItem(selected, Amount())) status = "Gave " + Amount() + "x " + selected.Name;
            else status = "Give failed (see log).";
        }

        /// <summary>
        /// Looks for Inventory on the player first, then on its Network object. It calls AddItem
        /// with the unique name and the count, and returns whether that call succeeded.
        /// </summary>
        bool GiveItem(ItemEntry e, int amt)
        {
            object me = LocalPlayer();
            object inv = ReflectionHelper.Get(me, "Inventory");
            if (inv == null) inv = ReflectionHelper.Get(Net(me), "Inventory");
            if (inv == null) return false;
            object r;
            return ReflectionHelper.TryCall(inv, null, "AddItem", out r, e.Name, amt);
        }

        // ----------------------------------------------------------------
        // spawning
        // ----------------------------------------------------------------
        void SpawnSelected(bool atFeet)
        {
            if (selected == null) { status = "Select an item first."; return; }
            if (!CanAct()) return;
            // Runs as a coroutine, so the drops are spread over several frames.
            StartCoroutine(SpawnRoutine(selected, Amount(), atFeet));
        }

        /// <summary>
        /// Splits the total into at most 12 drops. Because Amount is at least 1, drops is at least
        /// 1 and the division is safe. For example, with total 25 there are 12 drops of 2 and a
        /// remainder of 1, so the first drop carries 3, which gives 3 + 11×2 = 25.
        /// </summary>
        IEnumerator SpawnRoutine(ItemEntry e, int total, bool atFeet)
        {
            object me = LocalPlayer();
            Component target = me as Component;
            if (target == null) { status = "No local player."; yield break; }

            int drops = Math.Min(total, 12);
            int each = total / drops;
            int extra = total - each * drops;
            int spawned = 0;
            // Counts the items actually dropped, so a run cut short reports only those.
            int done = 0;

            for (int d = 0; d < drops; d++)
            {
                // Stops early if the player object is destroyed between drops. The final status
                // then reports only what was actually dropped.
                if (!Alive(target)) break;

                int amt = each + (d < extra ? 1 : 0);

                // At-feet spawns appear 2 units ahead of the player and 1.2 units up. Floating
                // spawns use SpawnPos, which puts them out in front.
                Vector3 pos = atFeet ? target.transform.position + target.transform.forward * 2f + Vector3.up * 1.2f
                                      : SpawnPos(target.transform);
                // The direction from the spawn point back toward the player. TryDrop passes it as
                // the second Vector3 argument.
                Vector3 dir = (target.transform.position - pos).normalized;
                // Records what is already near the spawn point, so AttachDrifter can tell which
                // objects the drop created.
                HashSet<int> before = Snapshot(pos);

                string err = TryDrop(e, amt, pos, dir);
                if (err != null)
                {
                    // give them the items instead of losing them to an error
                    int lost = 0;
                    // Adds up this drop and all later ones. With 25 items, for example, a failure
                    // on the first drop gives 25 to the inventory instead.
                    for (int k = d; k < drops; k++) lost += each + (k < extra ? 1 : 0);
                    bool given = GiveItem(e, lost);
                    status = "Spawn failed (" + err + "). " + (given ? "Gave " + lost + "x to your inventory instead." : "Fallback failed too.");
                    FileLog.Write(status);
                    yield break;
                }

                spawned++;
                done += amt;
                if (!atFeet) StartCoroutine(AttachDrifter(pos, target.transform, before));
                // Waits 0.2 s between drops, so 12 drops take about 2.4 s.
                yield return new WaitForSeconds(0.2f);
            }

            status = "Spawned " + done + "x " + e.Name + " in " + spawned + " drops." + (atFeet ? "" : " Floating toward you.");
        }

        /// <summary>
        /// Flattens the camera's forward direction onto the ground plane, or uses the player's
        /// forward direction when there is no main camera. If that direction points almost straight
        /// up or down, its flattened length is too small and world forward is used instead.
        /// </summary>
        Vector3 SpawnPos(Transform t)
        {
            Camera cam = Camera.main;
            Vector3 fwd = cam != null ? cam.transform.forward : t.forward;
            fwd.y = 0f;
            if (fwd.sqrMagnitude < 0.01f) fwd = Vector3.forward;
            fwd.Normalize();

            // The flattened right-hand direction. The random side offset is applied along it.
            Vector3 right = Vector3.Cross(Vector3.up, fwd);
            float side = UnityEngine.Random.Range(-AdminMenuPlugin.Spread, AdminMenuPlugin.Spread);
            // The distance is the configured Distance plus a random 0 to 4 units, so the drops do
            // not pile up in one spot.
            float dist = AdminMenuPlugin.Distance + UnityEngine.Random.Range(0f, 4f);

            Vector3 pos = t.position + fwd * dist + right * side;
            // The height is measured from the player, not from the ground below the spawn point.
            pos.y = t.position.y + AdminMenuPlugin.Height;
            return pos;
        }

        /// <summary>
        /// Instance IDs of the GameObjects whose colliders lie within 4 units of the point.
        /// AttachDrifter uses the same radius.
        /// </summary>
        HashSet<int> Snapshot(Vector3 pos)
        {
            HashSet<int> set = new HashSet<int>();
            Collider[] cs = Physics.OverlapSphere(pos, 4f);
            for (int i = 0; i < cs.Length; i++) set.Add(cs[i].gameObject.GetInstanceID());
            return set;
        }

        /// <summary>
        /// After 0.5 s, every collider in the sphere that was not in the snapshot gets a Drifter
        /// aimed at the player.
        /// </summary>
        IEnumerator AttachDrifter(Vector3 pos, Transform target, HashSet<int> before)
        {
            yield return new WaitForSeconds(0.5f); // let the pickup finish setting up
            Collider[] cs = Physics.OverlapSphere(pos, 4f);
            for (int i = 0; i < cs.Length; i++)
            {
                Collider c = cs[i];
                if (before.Contains(c.gameObject.GetInstanceID())) continue;
                Rigidbody rb = c.attachedRigidbody;
                // The Drifter goes on the object that holds the rigidbody when there is one, so it
                // moves the whole body and not just a child collider.
                GameObject go = rb != null ? rb.gameObject : c.gameObject;
                // Skips objects that already have a Drifter, since a drop can be picked up by more
                // than one of these coroutines.
                if (go.GetComponent<Drifter>() != null) continue;
                Drifter d = go.AddComponent<Drifter>();
                d.target = target;
                d.speed = AdminMenuPlugin.Speed;
            }
        }

        /// <summary>
        /// Creates an ItemInstance, then calls Helper.DropItem. Types are
        /// resolved by name and every remaining parameter is filled with a
        /// default value.
        /// </summary>
        string TryDrop(ItemEntry e, int amt, Vector3 pos, Vector3 dir)
        {
            // Returns null on success, otherwise a short error text that SpawnRoutine puts into
            // the status line.
            Type helper = ReflectionHelper.FindType("Helper");
            Type instType = ReflectionHelper.FindType("ItemInstance");
            if (helper == null) return "Helper type missing";
            if (instType == null) return "ItemInstance type missing";

            object inst = null;
            ConstructorInfo[] ctors = instType.GetConstructors(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            object mu = ReflectionHelper.Get(e.Item, "MaxUses");
            // Uses the item's MaxUses when it is an int, otherwise 1.
            int maxUses = mu is int ? (int)mu : 1;

            for (int i = 0; i < ctors.Length && inst == null; i++)
            {
                ParameterInfo[] ps = ctors[i].GetParameters();
                try
                {
                    // Only constructors whose first parameter accepts the item's runtime type are
                    // tried. The 3-argument form gets (item, amount, maxUses) and the 2-argument
                    // form gets (item, amount). The loop stops at the first constructor that
                    // succeeds.
                    if (ps.Length == 3 && ps[0].ParameterType.IsAssignableFrom(e.Item.GetType()))
                        inst = ctors[i].Invoke(new object[] { e.Item, amt, maxUses });
                    else if (ps.Length == 2 && ps[0].ParameterType.IsAssignableFrom(e.Item.GetType()))
                        inst = ctors[i].Invoke(new object[] { e.Item, amt });
                }
                catch (Exception ex) { FileLog.Write("ItemInstance ctor: " + ex.Message); }
            }
            if (inst == null) return "could not create ItemInstance";

            // Keeps the error from the last DropItem overload that threw, so a single overload
            // that fails reports its real reason.
            string lastError = "no usable Helper.DropItem overload";
            MethodInfo[] ms = helper.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
            for (int i = 0; i < ms.Length; i++)
            {
                if (ms[i].Name != "DropItem") continue;
                ParameterInfo[] ps = ms[i].GetParameters();
                object[] args = new object[ps.Length];
                bool vectorSet = false;

                for (int k = 0; k < ps.Length; k++)
                {
                    Type pt = ps[k].ParameterType;
                    // ref and out parameters are matched on their element type.
                    if (pt.IsByRef) pt = pt.GetElementType();

                    // Only a parameter whose type is exactly ItemInstance gets the instance.
                    if (pt == instType) args[k] = inst;
                    else if (pt == typeof(Vector3))
                    {
                        // first Vector3 is usually world position, second is
                        // usually the throw/drift direction
                        args[k] = vectorSet ? dir : pos;
                        vectorSet = true;
                    }
                    else if (ps[k].IsOptional) args[k] = ps[k].DefaultValue;
                    else if (pt.IsValueType) args[k] = Activator.CreateInstance(pt);
                    else args[k] = null;
                }

                try
                {
                    ms[i].Invoke(null, args);
                    // Stops at the first DropItem overload that does not throw.
                    return null;
                }
                catch (Exception ex)
                {
                    // Reflection wraps exceptions thrown by the invoked method, so the inner
                    // exception carries the useful type and message.
                    Exception inner = ex.InnerException != null ? ex.InnerException : ex;
                    lastError = inner.GetType().Name + ": " + inner.Message;
                    FileLog.Write("DropItem overload failed: " + inner);
                }
            }
            return lastError;
        }

        // ----------------------------------------------------------------
        // ME tab
        // ----------------------------------------------------------------
        void DrawMeTab()
        {
            GUILayout.Label("YOUR CHARACTER", sH);
            GUILayout.Label(InWorld() ? "Controls below apply to you." : "No player yet. Load or host a world first.", sLabel);
            GUILayout.Space(8f);

            // The heal only runs when a player exists and CanAct passes. A missing player gets its
            // own message because CanAct's message is not used in that case.
            if (GUILayout.Button("HEAL ME  (health, hunger, thirst)", sBtnGreen, GUILayout.Height(46f)))
            {
                object me = LocalPlayer();
                if (me != null && CanAct()) { Heal(me); status = "Healed."; }
                else if (me == null) status = "Load a world first.";
            }

            if (GUILayout.Button(godMode ? "GOD MODE: ON  (click to turn off)" : "GOD MODE: OFF  (click to turn on)",
                                 godMode ? sBtnGreen : sBtnGrey, GUILayout.Height(46f)))
            { godMode = !godMode; status = "God mode " + (godMode ? "ON" : "OFF"); }

            // Read every time the tab is drawn, so the button shows the game's current mode.
            bool creative = IsCreative();
            if (GUILayout.Button(creative ? "CREATIVE MODE: ON  (click to turn off)" : "CREATIVE MODE: OFF  (click to turn on)",
                                 creative ? sBtnGreen : sBtnGrey, GUILayout.Height(46f)))
            { SetCreative(!creative); }

            GUILayout.Space(14f);
            if (GUILayout.Button("KILL ME", sBtnRed, GUILayout.Height(40f)))
            { object me = LocalPlayer(); if (me != null) Kill(me); else status = "Load a world first."; }
        }

        /// <summary>
        /// Compares the text of GameManager.GameMode with "Creative", so it works whether the value
        /// is an enum or a string.
        /// </summary>
        bool IsCreative()
        {
            object gm = ReflectionHelper.GetStatic("GameManager", "GameMode");
            return gm != null && gm.ToString() == "Creative";
        }

        void SetCreative(bool on)
        {
            if (!CanAct()) return;
            // Turning creative off tries "Normal", then "Survival", then "Default", and stops at
            // the first one SetMember accepts.
            string[] vals = on ? new[] { "Creative" } : new[] { "Normal", "Survival", "Default" };
            for (int i = 0; i < vals.Length; i++)
            {
                if (ReflectionHelper.SetMember(null, ReflectionHelper.FindType("GameManager"), "GameMode", vals[i]))
                { status = "Creative mode " + (on ? "ON" : "OFF"); return; }
            }
            status = "Could not change game mode (GameManager.GameMode missing). See INFO tab.";
        }

        /// <summary>
        /// Reads Stats from the Network object first, then from the player. For each of health,
        /// hunger and thirst it maxes both the stat and its Normal sub-member. Stats that are
        /// missing are skipped.
        /// </summary>
        void Heal(object player)
        {
            object net = Net(player);
            object stats = ReflectionHelper.Get(net, "Stats"); if (stats == null) stats = ReflectionHelper.Get(player, "Stats");
            if (stats == null) return;
            string[] ids = { "stat_health", "stat_hunger", "stat_thirst" };
            for (int i = 0; i < ids.Length; i++)
            {
                object s = ReflectionHelper.Get(stats, ids[i]);
                if (s == null) continue;
                MaxStat(s);
                MaxStat(ReflectionHelper.Get(s, "Normal"));
            }
        }

        /// <summary>
        /// Prefers the stat's own SetToMaxValue and otherwise copies Max into Value.
        /// </summary>
        void MaxStat(object s)
        {
            if (s == null) return;
            object r;
            if (ReflectionHelper.TryCall(s, null, "SetToMaxValue", out r)) return;
            object max = ReflectionHelper.Get(s, "Max");
            if (max != null) ReflectionHelper.SetMember(s, null, "Value", max);
        }

        /// <summary>
        /// Tries three ways in order: a Kill method, then 99999 damage through TryDamage, then
        /// setting health to 0. The status text names the way that worked.
        /// </summary>
        void Kill(object player)
        {
            if (!CanAct()) return;
            object net = Net(player);
            object r;
            if (ReflectionHelper.TryCall(net, null, "Kill", out r)) { status = "Killed."; return; }

            // fallback: damage, then zero health directly
            object stats = ReflectionHelper.Get(net, "Stats");
            if (ReflectionHelper.TryDamage(stats, 99999f)) { status = "Killed (damage)."; return; }
            object hp = ReflectionHelper.Get(stats, "stat_health");
            if (hp != null && ReflectionHelper.SetMember(hp, null, "Value", 0f)) { status = "Killed (health set to 0)."; return; }
            status = "Kill failed. See INFO tab.";
        }

        // ----------------------------------------------------------------
        // PLAYERS tab
        // ----------------------------------------------------------------
        void DrawPlayersTab(float areaH)
        {
            object me = LocalPlayer();
            GUILayout.Label(me == null ? "Load or host a world first." : "Players in this world:", sLabel);

            // && short-circuits, so CanAct runs only when the button was clicked.
            if (GUILayout.Button("HEAL EVERYONE", sBtnGreen, GUILayout.Height(36f)) && CanAct())
            {
                for (int i = 0; i < playersCache.Length; i++) if (playersCache[i] != null) Heal(playersCache[i]);
                status = "Healed everyone.";
            }

            // playersCache holds Network_Player objects, so the local player is compared through
            // Net(me) to mark the "(you)" row.
            UnityEngine.Object meNet = me != null ? Net(me) as UnityEngine.Object : null;

            playerScroll = GUILayout.BeginScrollView(playerScroll, GUILayout.Height(areaH - 90f));
            for (int i = 0; i < playersCache.Length; i++)
            {
                UnityEngine.Object p = playersCache[i];
                if (p == null) continue;
                bool isMe = meNet != null && p == meNet;

                GUILayout.BeginHorizontal();
                GUILayout.Label(PlayerName(p) + (isMe ? "  (you)" : ""), sLabel, GUILayout.Width(250f), GUILayout.Height(32f));
                if (GUILayout.Button("Heal", sBtnGreen, GUILayout.Height(32f)) && CanAct()) { Heal(p); status = "Healed " + PlayerName(p); }
                if (GUILayout.Button("Kill", sBtnRed, GUILayout.Height(32f)) && CanAct()) Kill(p);
                // Bring and Go skip the local player's own row. Their host check happens inside
                // BringPlayer and GoTo.
                if (GUILayout.Button("Bring to me", sBtnBlue, GUILayout.Height(32f)) && !isMe) BringPlayer(p, me);
                if (GUILayout.Button("Go to", sBtnBlue, GUILayout.Height(32f)) && !isMe) GoTo(p, me);
                GUILayout.EndHorizontal();
            }
            GUILayout.EndScrollView();
        }

        /// <summary>
        /// Uses characterSettings.Name when it is present and not empty, otherwise the Unity
        /// object's name.
        /// </summary>
        string PlayerName(UnityEngine.Object p)
        {
            object cs = ReflectionHelper.Get(p, "characterSettings");
            string n = ReflectionHelper.Get(cs, "Name") as string;
            return string.IsNullOrEmpty(n) ? p.name : n;
        }

        void BringPlayer(UnityEngine.Object p, object me)
        {
            if (!CanAct()) return;
            Component meC = me as Component, pC = p as Component;
            if (meC == null || pC == null) return;
            // Puts the other player 2 units ahead of the local player and 0.5 up.
            Vector3 target = meC.transform.position + meC.transform.forward * 2f + Vector3.up * 0.5f;
            MoveTo(pC, target);
            status = "Moved " + PlayerName(p) + " to you (clients may snap back if they own their position).";
        }

        void GoTo(UnityEngine.Object p, object me)
        {
            if (!CanAct()) return;
            Component meC = me as Component, pC = p as Component;
            if (meC == null || pC == null) return;
            MoveTo(meC, pC.transform.position + Vector3.up * 0.5f);
            status = "Teleported to " + PlayerName(p);
        }

        /// <summary>
        /// An enabled CharacterController overwrites direct transform changes, so it is switched
        /// off for the move. It is switched back on only if it was on before.
        /// </summary>
        void MoveTo(Component c, Vector3 pos)
        {
            CharacterController cc = c.GetComponent<CharacterController>();
            bool was = cc != null && cc.enabled;
            if (was) cc.enabled = false;
            c.transform.position = pos;
            if (was) cc.enabled = true;
        }

        // ----------------------------------------------------------------
        // INFO tab
        // ----------------------------------------------------------------
        string BuildDiag()
        {
            // Lists the version, the Unity version, whether a player and host were found, the item
            // count, and whether each game type the menu uses can be found by name.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Raft Admin Menu " + AdminMenuPlugin.Version);
            sb.AppendLine("Unity " + Application.unityVersion + "   key=" + AdminMenuPlugin.MenuKey);
            sb.AppendLine("In world: " + InWorld() + "   Host: " + IsHost() + "   Items: " + items.Count);
            sb.AppendLine("Local player: " + (LocalPlayer() != null ? "FOUND via " + localSrc : "NOT FOUND"));
            string[] types = { "Player", "Network_Player", "Raft_Network", "ItemManager", "Item_Base",
                               "ItemInstance", "Helper", "GameManager" };
            for (int i = 0; i < types.Length; i++)
                sb.AppendLine("  " + types[i] + ": " + (ReflectionHelper.FindType(types[i]) != null ? "OK" : "MISSING"));
            sb.AppendLine("Log file: " + FileLog.DesktopLog);
            return sb.ToString();
        }

        void DrawInfoTab()
        {
            GUILayout.Label("DIAGNOSTICS", sH);
            GUILayout.Label(BuildDiag(), sLabel);
            GUILayout.Space(8f);
            GUILayout.BeginHorizontal();
            if (GUILayout.Button("Copy diagnostics", sBtnBlue, GUILayout.Height(36f)))
            {
                GUIUtility.systemCopyBuffer = BuildDiag();
                status = "Copied to clipboard - paste it into the chat.";
            }
            if (GUILayout.Button("Open log folder", sBtn, GUILayout.Height(36f)))
            {
                // Opens the desktop folder with the system handler. Any failure is ignored.
                try { Application.OpenURL("file://" + Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory)); } catch (Exception) { }
            }
            GUILayout.EndHorizontal();
            GUILayout.Space(6f);
            GUILayout.Label("A log file named RaftAdminMenu_log.txt is written to your Desktop. Settings: BepInEx/config/com.raftadmin.menu.cfg", sSmall);
        }
    }
}
