/*
 * Shows PUN network traffic in a debug overlay. Static loggers count RPCs by name, with their
 * serialized byte sizes and one sample parameter array, and count PUN events by code. OnGUI then
 * draws a draggable window that puts these counters beside the Photon peer's own traffic
 * statistics. The static SP field gates RPC logging, and ToggleVisibility creates or destroys the
 * component that sets it. The counters are static, so they outlive any one instance until
 * ResetStats replaces them. The nested ObjectDumper turns a stored parameter array into indented
 * text for the Unity log.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;
using ExitGames.Client.Photon;

public class PhotonDebugRPCs : SingletonMonobehaviour<PhotonDebugRPCs>
{
    /// <summary>
    /// Window position and size, read and rewritten every OnGUI pass from the GUILayout.Window
    /// result, so a drag persists; its width also sets the minimum width of the three stat columns.
    /// </summary>
    public Rect statsRect = new Rect(10, 10, 800, 800);

    /// <summary>
    /// Set in Awake; the RPC loggers check it against null, and ToggleVisibility uses it to decide
    /// between adding and destroying the component.
    /// </summary>
    public static PhotonDebugRPCs SP;

    private Vector2 scrollBarPos;

    /// <summary>
    /// Event counts keyed by PUN event code; each logger adds a code at zero on first sight and
    /// then increments it.
    /// </summary>
    private static Dictionary<byte, int> punEventsIncoming = new Dictionary<byte, int>();
    private static Dictionary<byte, int> punEventsOutgoing = new Dictionary<byte, int>();

    private static Dictionary<string, int> rpcIncoming = new Dictionary<string, int>();
    private static Dictionary<string, int> rpcOutgoing = new Dictionary<string, int>();

    /// <summary>
    /// Running totals of serialized parameter bytes per RPC name; these are long, since they grow
    /// with every call.
    /// </summary>
    private static Dictionary<string, long> rpcIncSizes = new Dictionary<string, long>();
    private static Dictionary<string, long> rpcOutSizes = new Dictionary<string, long>();

    /// <summary>
    /// Holds the parameter array from the first call logged under each name, for either direction;
    /// later calls never replace it, and ResetStats leaves it in place.
    /// </summary>
    private static Dictionary<string, object[]> rpcLastValue = new Dictionary<string, object[]>();

    /// <summary>
    /// Value of Time.timeSinceLevelLoad at the last reset; the window subtracts it to show how long
    /// stats have been running.
    /// </summary>
    private static float beginTime = 0;

    protected override void Awake()
    {
        base.Awake();
        // SP is assigned after the base singleton setup, so the loggers start recording only once
        // this instance is live.
        SP = this;
    }

    public static void ToggleVisibility(GameObject go)
    {
        // Unity's overloaded equality makes a destroyed component compare equal to null, so after
        // Destroy the next call adds a fresh instance.
        if (SP == null)
        {
            go.AddComponent<PhotonDebugRPCs>();
        }
        else
        {
            Destroy(SP);
        }
    }

    public static void LogOutGoingRPCCall(string rpcName, object[] parameters)
    {
        // RPCs are recorded only while a window instance exists; calls made while it is hidden are
        // not counted.
        if (SP == null)
        {
            return;
        }
        if (!rpcOutgoing.ContainsKey(rpcName))
        {
            rpcOutgoing.Add(rpcName, 0);
            rpcOutSizes.Add(rpcName, 0);
        }
        rpcOutgoing[rpcName]++;
        // Size comes from running the parameters through Photon's protocol serializer and taking
        // the byte length, so it measures the payload rather than object memory.
        rpcOutSizes[rpcName] += ExitGames.Client.Photon.Protocol.Serialize(parameters).Length;
        if (!rpcLastValue.ContainsKey(rpcName))
        {
            rpcLastValue.Add(rpcName, parameters);
        }
    }

    public static void LogIncomingRPCCall(string rpcName, object[] parameters)
    {
        if (SP == null)
        {
            return;
        }

        if (!rpcIncoming.ContainsKey(rpcName))
        {
            rpcIncoming.Add(rpcName, 0);
            rpcIncSizes.Add(rpcName, 0);
        }
        rpcIncoming[rpcName]++;
        rpcIncSizes[rpcName] += ExitGames.Client.Photon.Protocol.Serialize(parameters).Length;
        if (!rpcLastValue.ContainsKey(rpcName))
        {
            rpcLastValue.Add(rpcName, parameters);
        }
    }

    public static void LogPUNEventIncoming(byte code)
    {
        // Unlike the RPC loggers, this counts even when no window instance exists.
        if (!punEventsIncoming.ContainsKey(code))
        {
            punEventsIncoming.Add(code, 0);
        }

        punEventsIncoming[code]++;
    }

    public static void LogPUNEventOutgoing(byte code)
    {
        if (!punEventsOutgoing.ContainsKey(code))
        {
            punEventsOutgoing.Add(code, 0);
        }

        punEventsOutgoing[code]++;
    }

    void OnGUI()
    {
        // The returned rect is stored back, which is how a GUI.DragWindow move is kept across
        // frames.
        statsRect = FancyWindow(101, statsRect, MsgWindow, "PUN Network Stats");
    }

    public static Rect FancyWindow(int windowID, Rect rec, GUI.WindowFunction func, string title)
    {
        GUI.Box(rec, "");
        GUI.Box(rec, "");
        GUI.Box(rec, "");
        GUI.Box(rec, "");
        GUI.Box(rec, "");
        return GUILayout.Window(windowID, rec, func, title);
    }

    void ResetStats()
    {
        // Resets the peer's counters together with the local dictionaries, so both views start
        // from the same moment; the dictionaries are replaced with new instances rather than
        // cleared.
        PhotonNetwork.networkingPeer.TrafficStatsReset();
        beginTime = Time.timeSinceLevelLoad;
        rpcIncoming = new Dictionary<string, int>();
        rpcIncSizes = new Dictionary<string, long>();
        rpcOutgoing = new Dictionary<string, int>();
        rpcOutSizes = new Dictionary<string, long>();
        punEventsIncoming = new Dictionary<byte, int>();
        punEventsOutgoing = new Dictionary<byte, int>();
    }

    public static void FancyHeader(string header)
    {
        Color oldC = GUI.color;
        GUI.color = Color.green;
        GUILayout.Box(header);
        GUI.color = oldC;
    }

    public static bool FancyButton(string buttonText, params GUILayoutOption[] options)
    {
        Color oldC = GUI.color;
        GUI.color = Color.yellow;
        bool val = GUILayout.Button(buttonText, options);
        GUI.color = oldC;
        return val;
    }

    void MsgWindow(int winID)
    {
        scrollBarPos = GUILayout.BeginScrollView(scrollBarPos);

        // Hiding destroys the component but still closes the scroll view, because GUILayout needs
        // every Begin matched by an End in the same pass; the early return also skips DragWindow.
        if (FancyButton("Hide screen"))
        {
            Destroy(this);
            GUILayout.EndScrollView();
            return;
        }

        GUILayout.Label("Connection status: " + PhotonNetwork.connectionStateDetailed + "\t IsMC: " + PhotonNetwork.isMasterClient);
        GUILayout.Label("Room: " + PhotonNetwork.room + " " + (PhotonNetwork.room != null ? PhotonNetwork.networkingPeer.ServerAddress : ""));

        FancyHeader("PUN Traffic Stats");
        // Turning stats on always resets them so the counts start fresh; turning them off leaves
        // the existing counts in place.
        if (FancyButton(PhotonNetwork.networkingPeer.TrafficStatsEnabled ? "Disable network stats" : "Enable network stats"))
        {
            PhotonNetwork.networkingPeer.TrafficStatsEnabled = !PhotonNetwork.networkingPeer.TrafficStatsEnabled;
            if (PhotonNetwork.networkingPeer.TrafficStatsEnabled)
            {
                ResetStats();
            }
        }
        if (PhotonNetwork.networkingPeer.TrafficStatsEnabled)
        {
            // Seconds since the last reset, shown truncated to whole seconds.
            float s = Time.timeSinceLevelLoad - beginTime;

            GUILayout.BeginHorizontal();
            GUILayout.Label("Stats running for: " + (int)s + " seconds");
            if (FancyButton("Reset stats"))
            {
                ResetStats();
            }
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
            TrafficStatsGameLevel ts = PhotonNetwork.networkingPeer.TrafficStatsGameLevel;
            // The peer's elapsed milliseconds, integer-divided to whole seconds and raised to 1
            // when under a second to avoid dividing by zero. For example, 2500 ms gives 2, so 90
            // outgoing messages average 45 per second, also by integer division.
            long ms = PhotonNetwork.networkingPeer.TrafficStatsElapsedMs / 1000;
            if (ms == 0)
            {
                ms = 1;
            }
            string total = string.Format("Total: Out {0,4} | In {1,4} | Sum {2,4}",
                ts.TotalOutgoingMessageCount,
                ts.TotalIncomingMessageCount,
                ts.TotalMessageCount);
            string avg = string.Format("{0} sec average:", ms);
            string avgOut = string.Format("Out {0,4} | In {1,4} | Sum {2,4}",
                ts.TotalOutgoingMessageCount / ms,
                ts.TotalIncomingMessageCount / ms,
                ts.TotalMessageCount / ms);
                
            GUILayout.BeginHorizontal();
            GUILayout.Label(total);
            GUILayout.FlexibleSpace();
            GUILayout.Label(avg);
            GUILayout.Label(avgOut);
            GUILayout.EndHorizontal();

            string strIncomingStats = string.Empty;
            string strOutgoingStats = string.Empty;

            FancyHeader("Overall Traffic Stats");

            strIncomingStats = "Incoming: \n" + PhotonNetwork.networkingPeer.TrafficStatsIncoming.ToString();
            strOutgoingStats = "Outgoing: \n" + PhotonNetwork.networkingPeer.TrafficStatsOutgoing.ToString();
            GUILayout.Label(strIncomingStats);
            GUILayout.Label(strOutgoingStats);

            FancyHeader("Network Health");
            string strConnection = string.Format("ping: {0}[+/-{1}]ms resent:{2}", PhotonNetwork.networkingPeer.RoundTripTime, PhotonNetwork.networkingPeer.RoundTripTimeVariance, PhotonNetwork.networkingPeer.ResentReliableCommands);
            string laggage = string.Format("max ms between\nsend: {0,4} \ndispatch: {1,4}", ts.LongestDeltaBetweenSending, ts.LongestDeltaBetweenDispatching);
            string laggageDetail = string.Format("longest dispatch for: \nev({1}):{0,3}ms \nop({3}):{2,3}ms", ts.LongestEventCallback, ts.LongestEventCallbackCode, ts.LongestOpResponseCallback, ts.LongestOpResponseCallbackOpCode);

            GUILayout.BeginHorizontal();
            GUILayout.Label(strConnection);
            GUILayout.Label(laggage);
            GUILayout.Label(laggageDetail);
            GUILayout.EndHorizontal();

            FancyHeader("Messages per type");
            GUILayout.BeginHorizontal();

            // Each of the three columns asks for at least a third of the window width.
            GUILayout.BeginVertical(GUILayout.MinWidth(statsRect.width / 3));
            strIncomingStats = "";
            int totalIncEvents = 0;
            // Two passes are needed: the first sums the counts and the second computes each share.
            // An empty dictionary leaves the total at 0, but the second loop then never runs, so
            // nothing divides by zero.
            foreach (KeyValuePair<byte, int> entry in punEventsIncoming)
            {
                totalIncEvents += entry.Value;
            }
            foreach (KeyValuePair<byte, int> entry in punEventsIncoming)
            {
                // The percentage is rounded to one decimal by scaling by 1000, rounding, and
                // dividing by 10. For example, 3 of 7 gives 428.57, which rounds to 429 and is
                // shown as 42.9%.
                strIncomingStats += entry.Value + "x (" + Mathf.Round(entry.Value * 1f / totalIncEvents * 1000) / 10 + "%) [" + entry.Key + "] " + GetPunEventForCode(entry.Key) + "\n";
            }
            GUILayout.Label("PUN EVENTS INCOMING (" + totalIncEvents + ")");
            GUILayout.Label(strIncomingStats);

            GUILayout.Space(20);

            strIncomingStats = "";
            int totalOutgoingEvents = 0;
            foreach (KeyValuePair<byte, int> entry in punEventsOutgoing)
            {
                totalOutgoingEvents += entry.Value;
            }
            foreach (KeyValuePair<byte, int> entry in punEventsOutgoing)
            {
                // The incoming-stats string is reused here for the outgoing text.
                strIncomingStats += entry.Value + "x (" + Mathf.Round(entry.Value * 1f / totalOutgoingEvents * 1000) / 10 + "%) [" + entry.Key + "] " + GetPunEventForCode(entry.Key) + "\n";
            }
            GUILayout.Label("PUN EVENTS OUTGOING (" + totalOutgoingEvents + ")");
            GUILayout.Label(strIncomingStats);

            GUILayout.EndVertical();

            GUILayout.BeginVertical(GUILayout.MinWidth(statsRect.width / 3));
            ShowColumn(s, "INCOMING RPCS", rpcIncoming, rpcIncSizes);
            GUILayout.EndVertical();

            GUILayout.BeginVertical(GUILayout.MinWidth(statsRect.width / 3));
            ShowColumn(s, "OUTGOING RPCS", rpcOutgoing, rpcOutSizes);
            GUILayout.EndVertical();

            GUILayout.EndHorizontal();
        }

        GUILayout.EndScrollView();

        GUI.DragWindow();
    }

    /// <summary>
    /// Maps a few event codes to fixed display labels and returns an empty label for any other
    /// code.
    /// </summary>
    string GetPunEventForCode(byte b)
    {
        if (b == 201)
        {
            return "SendSerialize";
        }
        else if (b == 200)
        {
            return "RPC";
        }
        else if (b == 206)
        {
            return "SendSerializeReliable?";
        }
        else if (b == 207)
        {
            return "DestroyPlayer";
        }
        else if (b == 226)
        {
            return "AppStats or JoinGame";
        }
        else if (b == 230)
        {
            return "Authenticate or GameList";
        }
        else if (b == 253)
        {
            return "PropertiesChanged";
        }
        else if (b == 255)
        {
            return "Join";
        }
        else
        {
            return "";
        }
    }

    /// <summary>
    /// Lists one RPC direction sorted by call count, highest first. Each row is a button showing
    /// count, share of total, average bytes per call and name.
    /// </summary>
    void ShowColumn(float seconds, string title, Dictionary<string, int> rpcList, Dictionary<string, long> rpcSizeList)
    {
        List<KeyValuePair<string, int>> rpcStatList = new List<KeyValuePair<string, int>>();
        int totalRpcEvents = 0;
        foreach (KeyValuePair<string, int> entry in rpcList)
        {
            rpcStatList.Add(entry);
            totalRpcEvents += entry.Value;
        }

        rpcStatList.Sort(
            (
                KeyValuePair<string, int> firstPair,
                KeyValuePair<string, int> nextPair
                ) =>
            {
                // Comparing the second pair to the first reverses the usual order, which makes the
                // sort descending.
                return nextPair.Value.CompareTo(firstPair.Value);
            }
            );

        GUILayout.Label(title + " (" + totalRpcEvents + ")");
        foreach (KeyValuePair<string, int> entry in rpcStatList)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("{0}x ", entry.Value);
            sb.AppendFormat("({0}%) ", Mathf.Round(entry.Value * 1f / totalRpcEvents * 1000) / 10);
            // Average payload is total bytes divided by calls, rounded. For example, 250 bytes
            // over 3 calls shows as 83b. The entry always exists, because both loggers add the
            // size and count keys together.
            sb.AppendFormat("{0}b\t", Mathf.Round((float)rpcSizeList[entry.Key] / entry.Value));
            sb.Append(entry.Key);

            GUILayout.BeginHorizontal();
            if (FancyButton(sb.ToString()))
            {
                // Clicking a row logs the stored sample parameters twice: as a reflected object
                // tree and as the serialized byte array dumped item by item.
                Debug.Log("Object Dump:\n" + ObjectDumper.Dump((object)rpcLastValue[entry.Key]));
                Debug.Log("Network Dump:\n" + ObjectDumper.Dump(ExitGames.Client.Photon.Protocol.Serialize(rpcLastValue[entry.Key])));
            }
            GUILayout.FlexibleSpace();

            GUILayout.EndHorizontal();
        }
    }

    /// <summary>
    /// Builds indented text from an object graph by recursing through enumerables and public
    /// instance fields and properties. Indentation is the current level times indentSize spaces.
    /// </summary>
    public class ObjectDumper
    {
        /// <summary>
        /// Current nesting depth; every increment in DumpElement is paired with a decrement, so the
        /// level returns to where it started after each call.
        /// </summary>
        private int _level;
        private readonly int _indentSize;
        private readonly StringBuilder _stringBuilder;
        /// <summary>
        /// Hash codes of non-enumerable objects already written, used to stop at repeated
        /// references instead of recursing forever.
        /// </summary>
        private readonly List<int> _hashListOfFoundElements;

        private ObjectDumper(int indentSize)
        {
            _indentSize = indentSize;
            _stringBuilder = new StringBuilder();
            _hashListOfFoundElements = new List<int>();
        }

        public static string Dump(object element)
        {
            return Dump(element, 2);
        }

        public static string Dump(object element, int indentSize)
        {
            // A new instance per top-level call keeps indentation, output and visited hashes from
            // leaking between dumps.
            ObjectDumper instance = new ObjectDumper(indentSize);
            return instance.DumpElement(element);
        }

        /// <summary>
        /// Every recursive call appends to the shared builder and returns the whole text so far;
        /// only the outermost return value is used.
        /// </summary>
        private string DumpElement(object element)
        {
            // Null, value types and strings become single formatted lines with no recursion.
            if (element == null || element is ValueType || element is string)
            {
                this.Write(FormatValue(element));
            }
            else
            {
                var objectType = element.GetType();
                if (!typeof(IEnumerable).IsAssignableFrom(objectType))
                {
                    // Non-enumerable objects write their type name in braces, are recorded as
                    // visited, and indent their members one level. Enumerables write no header and
                    // are not recorded.
                    this.Write("{{{0}}}", objectType.FullName);
                    this._hashListOfFoundElements.Add(element.GetHashCode());
                    this._level++;
                }

                var enumerableElement = element as IEnumerable;
                if (enumerableElement != null)
                {
                    foreach (object item in enumerableElement)
                    {
                        // Nested collections, except strings, are dumped one level deeper without
                        // a visited check, since collections are never recorded.
                        if (item is IEnumerable && !(item is string))
                        {
                            this._level++;
                            this.DumpElement(item);
                            this._level--;
                        }
                        else
                        {
                            // Other items are skipped when their hash matches one already written.
                            // Matching is by GetHashCode, so distinct objects with equal hashes
                            // also count as seen.
                            if (!this.AlreadyTouched(item))
                                this.DumpElement(item);
                            else
                                this.Write("{{{0}}} <-- bidirectional reference found", item.GetType().FullName);
                        }
                    }
                }
                else
                {
                    // Only public instance members are read; methods, events and other member
                    // kinds are skipped just below.
                    MemberInfo[] members = element.GetType().GetMembers(BindingFlags.Public | BindingFlags.Instance);
                    foreach (var memberInfo in members)
                    {
                        var fieldInfo = memberInfo as FieldInfo;
                        var propertyInfo = memberInfo as PropertyInfo;

                        if (fieldInfo == null && propertyInfo == null)
                            continue;

                        var type = fieldInfo != null ? fieldInfo.FieldType : propertyInfo.PropertyType;
                        var value = fieldInfo != null
                                        ? fieldInfo.GetValue(element)
                                        : propertyInfo.GetValue(element, null);

                        // Value-typed and string members print inline as "name: value".
                        if (type.IsValueType || type == typeof(string) || type.IsPrimitive || type.IsEnum)
                        {
                            this.Write("{0}: {1}", memberInfo.Name, FormatValue(value));
                        }
                        else
                        {
                            var isEnumerable = typeof(IEnumerable).IsAssignableFrom(type);
                            // Reference members first write their name with a placeholder, "..."
                            // for collections or "{ }" otherwise, and then their contents appear
                            // indented one level below.
                            this.Write("{0}: {1}", memberInfo.Name, isEnumerable ? "..." : "{ }");

                            // Only non-enumerable values are checked against the visited list. A
                            // null value passes the check and is written as "null" by the
                            // recursive call.
                            var alreadyTouched = !isEnumerable && this.AlreadyTouched(value);
                            this._level++;
                            if (!alreadyTouched)
                                this.DumpElement(value);
                            else
                                this.Write("{{{0}}} <-- bidirectional reference found", value.GetType().FullName);
                            this._level--;
                        }
                    }
                }

                // Undoes the indent added for the object header, using the same test as above so
                // the level stays balanced.
                if (!typeof(IEnumerable).IsAssignableFrom(objectType))
                {
                    this._level--;
                }
            }

            return this._stringBuilder.ToString();
        }

        private bool AlreadyTouched(object value)
        {
            if (value == null)
                return false;

            var hash = value.GetHashCode();
            for (var i = 0; i < this._hashListOfFoundElements.Count; i++)
            {
                if (this._hashListOfFoundElements[i] == hash)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The format is applied to value only when args are given, so a plain value is written
        /// as it is.
        /// </summary>
        private void Write(string value, params object[] args)
        {
            // Indent is built per line from the current depth; for example, level 3 at indent size
            // 2 gives 6 spaces.
            var space = new string(' ', this._level * this._indentSize);

            if (args != null && args.Length > 0)
                value = string.Format(value, args);

            this._stringBuilder.AppendLine(space + value);
        }

        /// <summary>
        /// Turns a leaf value into display text. Checks run in order: null, DateTime as a short
        /// date, quoted strings, a NUL char as empty, other value types via ToString, then
        /// placeholders for collections and objects.
        /// </summary>
        private string FormatValue(object o)
        {
            if (o == null)
                return ("null");

            if (o is DateTime)
                return (((DateTime)o).ToShortDateString());

            if (o is string)
                return string.Format("\"{0}\"", o);

            if (o is char && (char)o == '\0')
                return string.Empty;

            if (o is ValueType || o.GetType().IsPrimitive || o.GetType().IsEnum)
                return (o.ToString());

            if (o is IEnumerable)
                return ("...");

            return ("{ }");
        }
    }
}
