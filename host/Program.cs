// The host: plays the loader's and the player's part around the stand-in game. It loads the plugins
// in BepInEx/plugins beside this program as BepInEx does, starts the game, spawns the local player
// and maps each typed line to the player's input (see README.md), or runs a dedicated server.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using BepInEx;
using UnityEngine;
using UnityEngine.UI;

public static class HostProgram
{
    /// <summary>
    /// Holds every plugin component that LoadPlugins created, in the order they were created.
    /// Nothing ever removes an entry, so a second call to Start would append a second set.
    /// </summary>
    public static readonly List<BaseUnityPlugin> Plugins = new List<BaseUnityPlugin>();
    private static bool s_dedicated;

    public static int Main(string[] args)
    {
        // Only the exact pair "--server <port>" picks server mode. For example, "--server 2456"
        // gives port 2456. Any other arguments, or a port of 0 or below, give the interactive
        // client that reads commands from standard input.
        int port = args.Length == 2 && args[0] == "--server" ? int.Parse(args[1], CultureInfo.InvariantCulture) : 0;
        Start(Path.Combine(AppContext.BaseDirectory, "BepInEx", "plugins"), port > 0);
        // RunServer returns only after Execute has handled a quit line.
        if (port > 0) return RunServer(port);
        string line;
        while ((line = System.Console.ReadLine()) != null)
        {
            // A quit command has already called Quit inside Execute, so this returns without
            // calling it again. End of input falls through to the Quit below instead, so Quit runs
            // once on either path.
            if (!Execute(line)) return 0;
        }
        Quit();
        return 0;
    }

    /// <summary>Loads the plugins, starts the game and, unless dedicated, spawns the local player.</summary>
    public static void Start(string pluginDir, bool dedicated)
    {
        s_dedicated = dedicated;
        // The process name decides which plugins load, by matching it against their BepInProcess
        // attributes.
        LoadPlugins(pluginDir, dedicated ? "valheim_server.exe" : "valheim.exe");
        StandInGame.Start();
        if (!dedicated) StandInGame.SpawnPlayer();
        // One engine step runs before control goes back to the caller, so the first command meets
        // a game that has stepped at least once.
        EngineLoop.Step();
    }

    /// <summary>Creates every plugin class of each DLL whose processes include this one, on one manager object.</summary>
    public static void LoadPlugins(string pluginDir, string processName)
    {
        // This is set before the first plugin is added, so any plugin code run from AddComponent
        // already sees this directory.
        Paths.PluginPath = pluginDir;
        GameObject manager = new GameObject("BepInEx_Manager");
        // Every plugin is a component on this single object, so it must outlive scene loads for
        // the plugins to stay alive.
        UnityEngine.Object.DontDestroyOnLoad(manager);
        // A missing plugin directory loads nothing rather than throwing.
        foreach (string dll in Directory.Exists(pluginDir) ? Directory.GetFiles(pluginDir, "*.dll") : new string[0])
        {
            // IsSubclassOf also matches indirect subclasses, so any concrete type deriving from
            // BaseUnityPlugin at any depth is considered. Abstract ones are skipped.
            foreach (Type type in Assembly.LoadFrom(dll).GetTypes().Where(t => t.IsSubclassOf(typeof(BaseUnityPlugin)) && !t.IsAbstract))
            {
                BepInPlugin metadata = type.GetCustomAttribute<BepInPlugin>();
                List<BepInProcess> processes = type.GetCustomAttributes<BepInProcess>().ToList();
                // A type without BepInPlugin is skipped. A type with no BepInProcess attribute
                // loads in both modes. A type with one or more loads only if one of them equals
                // this process name exactly (case-sensitive).
                if (metadata == null || (processes.Count > 0 && !processes.Any(p => p.ProcessName == processName))) continue;
                Debug.Log($"Loading [{metadata.Name} {metadata.Version}]");
                // The cast cannot fail, because only BaseUnityPlugin subclasses reach this point.
                Plugins.Add((BaseUnityPlugin)manager.AddComponent(type));
            }
        }
    }

    private static int RunServer(int port)
    {
        ZNet.instance.StartServer(port);
        Queue<string> lines = new Queue<string>();
        // Console.ReadLine blocks, so a separate thread reads lines into a queue. The loop below
        // takes at most one line per pass, then steps the engine and sleeps. This keeps the game
        // stepping while no input arrives.
        Thread reader = new Thread(() =>
        {
            string read;
            while ((read = System.Console.ReadLine()) != null) lock (lines) lines.Enqueue(read);
        }) { IsBackground = true };
        // As a background thread, the blocked reader does not keep the process alive once
        // RunServer returns.
        reader.Start();
        while (true)
        {
            string line = null;
            // Both threads lock the queue, because Queue<T> is not safe for use from two threads
            // at once.
            lock (lines) if (lines.Count > 0) line = lines.Dequeue();
            // A quit line returns 0; Execute has already called Quit by then.
            if (line != null && !Execute(line)) return 0;
            EngineLoop.Step();
            // The 20 ms pause caps the loop at about 50 steps per real second, fewer when a step
            // itself takes time.
            Thread.Sleep(20);
        }
    }

    /// <summary>Lets the game run; while connected to a server, in real time.</summary>
    public static void Wait(float seconds)
    {
        // The step count is seconds divided by Time.fixedDeltaTime, rounded. For example, 1 s at
        // 0.02 gives 50 steps, and 0.005 s gives 0 steps. The bound is recomputed on every pass.
        for (int i = 0; i < Mathf.RoundToInt(seconds / Time.fixedDeltaTime); i++)
        {
            EngineLoop.Step();
            // With no peers the steps run back to back, so game time passes faster than real time.
            // With a peer, each step waits 20 ms, which at a fixedDeltaTime of 0.02 keeps game
            // time close to real time.
            if (ZNet.instance.GetPeers().Count > 0) Thread.Sleep(20);
        }
    }

    public static void Quit()
    {
        EngineLoop.Shutdown();
        // The count is taken after EngineLoop.Shutdown, so patches removed while shutting down are
        // left out. Only methods that still have at least one patch owner are counted.
        Debug.Log($"Quit, {HarmonyLib.Harmony.GetAllPatchedMethods().Count(m => HarmonyLib.Harmony.GetPatchInfo(m).Owners.Count > 0)} methods still patched");
    }

    private static ItemDrop.ItemData FindItem(string prefab)
    {
        // Returns the first item in inventory order whose drop prefab has exactly this name, or
        // null. Items without a drop prefab never match. When several stacks share a prefab, only
        // the first is acted on.
        return Player.m_localPlayer.GetInventory().GetAllItems().Find(i => i.m_dropPrefab != null && i.m_dropPrefab.name == prefab);
    }

    private static void Say(string text)
    {
        System.Console.WriteLine(text);
    }

    /// <summary>Runs one typed line; false when it was quit.</summary>
    public static bool Execute(string line)
    {
        // The line is split on spaces only, with empty words dropped: "give  Wood   5" gives give,
        // Wood and 5. Tabs are not treated as separators.
        string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        // A blank line does nothing and keeps the loop running.
        if (w.Length == 0) return true;
        Player player = Player.m_localPlayer;
        ItemDrop.ItemData item;
        // Missing words (IndexOutOfRangeException), bad numbers (FormatException) and unknown
        // names (ArgumentException, for example from Enum.Parse) become a "Bad command" message.
        // Any other exception goes up to the caller.
        try
        {
            switch (w[0])
            {
                case "give":
                    GameObject prefab = ObjectDB.instance.GetItemPrefab(w[1]);
                    if (prefab == null) { Say("No such item " + w[1]); break; }
                    // The game's add puts the rest of a stack into one slot, so the items go over
                    // in pieces of at most a stack each.
                    int count = w.Length > 2 ? int.Parse(w[2]) : 1, given = 0;
                    bool added = true;
                    // The loop stops once count items are given, or as soon as AddItem returns
                    // false. So given can end below count when the inventory fills. With a max
                    // stack of 50 and a count of 120, the pieces are 50, 50 and 20.
                    while (added && given < count)
                    {
                        item = prefab.GetComponent<ItemDrop>().m_itemData.Clone();
                        item.m_dropPrefab = prefab;
                        // Math.Max(1, …) keeps a max stack size of 0 or less from producing pieces
                        // of zero items.
                        item.m_stack = Math.Min(count - given, Math.Max(1, item.m_shared.m_maxStackSize));
                        item.m_quality = w.Length > 3 ? int.Parse(w[3]) : 1;
                        item.m_durability = item.GetMaxDurability();
                        int piece = item.m_stack;
                        added = player.GetInventory().AddItem(item);
                        // Each pass counts the piece minus whatever m_stack reads after AddItem,
                        // never counting a negative remainder. With a piece of 50, a remainder of
                        // 0 counts 50 and a remainder of 20 counts 30.
                        given += piece - Math.Max(0, item.m_stack);
                    }
                    // Reports the number actually counted as given, not the number asked for.
                    Say($"Given {given} {w[1]}");
                    break;
                case "equip":
                case "unequip":
                    // Unequip prints nothing. Equip reports what EquipItem returned.
                    item = FindItem(w[1]);
                    if (item == null) Say("No " + w[1] + " in the inventory");
                    else if (w[0] == "unequip") player.UnequipItem(item);
                    else Say(player.EquipItem(item) ? "Equipped " + w[1] : "Cannot equip " + w[1]);
                    break;
                case "attack":
                    // The message treats true as a request for the secondary attack and reports
                    // only whether it started.
                    Say(player.StartAttack(null, true) ? "Secondary attack started" : "No secondary attack");
                    break;
                case "key":
                    // Keys joined by '+' are held together for one step. For example, "key
                    // LeftShift+E" holds both keys. Names match KeyCode case-insensitively, and
                    // surrounding spaces are trimmed from each name.
                    Input.SetKeys(w[1].Split('+').Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k.Trim(), true)).ToList());
                    EngineLoop.Step();
                    // The keys are released and stepped once more, so the next command starts with
                    // no keys held.
                    Input.SetKeys(new KeyCode[0]);
                    EngineLoop.Step();
                    break;
                case "wait":
                    // The invariant culture makes "0.5" parse the same way whatever the machine's
                    // locale.
                    Wait(float.Parse(w[1], CultureInfo.InvariantCulture));
                    break;
                case "spawn":
                    Character creature = StandInGame.SpawnCreature(w[1], float.Parse(w[2], CultureInfo.InvariantCulture));
                    Say(creature != null ? $"Spawned {w[1]}" : "No such creature " + w[1]);
                    break;
                case "drop":
                    item = FindItem(w[1]);
                    // Drops the whole stack of the first matching item. Nothing is printed when no
                    // item matches.
                    if (item != null) player.DropItem(player.GetInventory(), item, item.m_stack);
                    break;
                case "pickup":
                    // Picks the drop nearest the player among all ItemDrops in the scene, however
                    // far away it is.
                    ItemDrop nearest = UnityEngine.Object.FindObjectsOfType<ItemDrop>().OrderBy(d => Vector3.Distance(d.transform.position, player.transform.position)).FirstOrDefault();
                    // The name is read before Pickup, so it is taken while the drop object still
                    // exists.
                    string picked = nearest?.m_itemData.m_dropPrefab?.name;
                    Say(nearest != null && player.Pickup(nearest.gameObject, true, false) ? "Picked up " + picked : "Nothing picked up");
                    break;
                case "move":
                    Vector2i to = new Vector2i(int.Parse(w[2]), int.Parse(w[3]));
                    // The item chosen is one of that prefab that is not already in the target
                    // slot. With two stacks, the one elsewhere moves.
                    item = player.GetInventory().GetAllItems().Find(i => i.m_dropPrefab != null && i.m_dropPrefab.name == w[1] && (i.m_gridPos.x != to.x || i.m_gridPos.y != to.y));
                    InventoryGrid grid = InventoryGui.instance.m_playerGrid;
                    // The grid is refreshed from the inventory before its DropItem places the
                    // item, as PrintInventory does before reading it.
                    grid.UpdateInventory(player.GetInventory(), player, null);
                    Say(item != null && grid.DropItem(player.GetInventory(), item, item.m_stack, to) ? "Moved " + w[1] : "Not moved");
                    break;
                case "holster":
                    player.HideHandItems();
                    break;
                case "relog":
                    ZPackage save = new ZPackage();
                    player.Save(save);
                    // Unlike Destroy, which waits until the end of the frame, DestroyImmediate
                    // removes the old player before the new one is spawned.
                    UnityEngine.Object.DestroyImmediate(player.gameObject);
                    // The new player reads from a fresh package built from the saved bytes, so
                    // reading starts at the beginning of the data.
                    StandInGame.SpawnPlayer().Load(new ZPackage(save.GetArray()));
                    EngineLoop.Step();
                    break;
                case "upgrade":
                    item = FindItem(w[1]);
                    // When no item matches, a null recipe is set, so the printed button state
                    // shows what the GUI does with no recipe.
                    InventoryGui.instance.SetRecipe(item != null ? ObjectDB.instance.GetRecipe(item) : null, item);
                    InventoryGui.instance.Refresh(player);
                    Button button = InventoryGui.instance.m_craftButton;
                    Say($"Craft button: {(button.interactable ? "on" : "off")}, \"{InventoryGui.instance.m_itemCraftType.text}\", tooltip \"{button.GetComponent<UITooltip>().m_text}\"");
                    break;
                case "inv":
                    PrintInventory(player);
                    break;
                case "world":
                    // Only root objects whose names are not in s_systemObjects are printed, each
                    // followed by all of its children.
                    foreach (Transform root in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null && IsWorldObject(t.gameObject))) PrintObject(root, "");
                    break;
                case "hud":
                    List<StatusEffect> effects = new List<StatusEffect>();
                    player.GetSEMan().GetHUDStatusEffects(effects);
                    foreach (StatusEffect effect in effects) Say($"HUD {effect.m_name} icon {effect.m_icon?.name} {(effect.m_flashIcon ? "flashing" : "steady")}");
                    if (effects.Count == 0) Say("HUD empty");
                    break;
                case "skills":
                    foreach (Skills.Skill skill in player.GetSkills().GetSkillList())
                    {
                        Skills.SkillType type = skill.m_info.m_skill;
                        // A skill type without a name in the enum is shown through the
                        // localization key "$skill_" plus its number. For example, type 999 uses
                        // "$skill_999".
                        string name = Enum.IsDefined(typeof(Skills.SkillType), type) ? type.ToString() : Localization.instance.Localize("$skill_" + (int)type);
                        Say($"Skill {name} {skill.m_level:0.##} \"{skill.m_info.m_description}\" icon {skill.m_info.m_icon?.name}");
                    }
                    break;
                case "connect":
                    string[] address = w[1].Split(':');
                    // The argument must be "host:port". Without a colon, address[1] throws and the
                    // line is reported as a bad command.
                    ZNet.instance.Connect(address[0], int.Parse(address[1]));
                    // Once a peer is connected, this wait runs in real time.
                    Wait(1f);
                    break;
                case "quit":
                    Quit();
                    return false;
                default:
                    // A line starting with "/" goes to the console without its slash: "/help 2"
                    // runs "help 2".
                    if (line.Trim().StartsWith("/")) Console.instance.TryRunCommand(line.Trim().Substring(1));
                    else Say("Unknown command: " + line);
                    break;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
        {
            Say($"Bad command '{line}': {e.Message}");
        }
        return true;
    }

    /// <summary>
    /// These are root names of engine objects left out of the world listing. The match is exact and
    /// case-sensitive, so any world object with one of these names is hidden as well.
    /// </summary>
    private static readonly HashSet<string> s_systemObjects = new HashSet<string>
    {
        "BepInEx_Manager", "ZNetScene", "ZoneSystem", "ZNet", "MessageHud", "Console", "Chat", "TextViewer", "InventoryGui", "HotkeyBar", "FejdStartup", "_GameMain"
    };

    private static bool IsWorldObject(GameObject go) { return !s_systemObjects.Contains(go.name); }

    private static void PrintObject(Transform t, string indent)
    {
        string extra = "";
        // The speed shown is the length of the projectile's current velocity.
        if (t.TryGetComponent(out Projectile projectile)) extra += $" projectile speed {projectile.GetVelocity().magnitude:0.##}";
        // Item details are shown only for root objects, so an ItemDrop nested under another object
        // shows none.
        if (t.TryGetComponent(out ItemDrop drop) && t.parent == null) extra += $" item autopickup {(drop.m_autoPickup ? "on" : "off")} stack {drop.m_itemData.m_stack}";
        if (t.TryGetComponent(out Character character)) extra += $" health {character.GetHealth():0.#}";
        if (t.TryGetComponent(out TrailRenderer _)) extra += " TrailRenderer";
        Say($"{indent}{t.name} pos {t.position} rot {t.eulerAngles} scale {t.localScale} local {t.localPosition} {(t.gameObject.activeSelf ? "active" : "inactive")}{extra}");
        // Prints depth-first, indenting two more spaces per level.
        foreach (Transform child in t) PrintObject(child, indent + "  ");
    }

    private static void PrintInventory(Player player)
    {
        InventoryGrid grid = InventoryGui.instance.m_playerGrid;
        // The grid and hotkey bar are refreshed first, so their amount texts match the current
        // inventory.
        grid.UpdateInventory(player.GetInventory(), player, null);
        UnityEngine.Object.FindObjectOfType<HotkeyBar>().Refresh(player);
        // Sorting by y * 100 + x lists items row by row, as long as a row has fewer than 100
        // columns. For example, slot (7,0) gives 7 and comes before (3,1), which gives 103.
        foreach (ItemDrop.ItemData i in player.GetInventory().GetAllItems().OrderBy(i => i.m_gridPos.y * 100 + i.m_gridPos.x))
        {
            InventoryGrid.Element element = grid.GetElements().Find(e => e.m_pos.x == i.m_gridPos.x && e.m_pos.y == i.m_gridPos.y);
            string amount = element != null && element.m_amount.text != "" ? $" amount text {element.m_amount.text} {element.m_amount.color}" : "";
            // Only items in row 0 are looked up on the hotkey bar, using their column as the index
            // into its elements.
            Text hotkey = i.m_gridPos.y == 0 ? UnityEngine.Object.FindObjectOfType<HotkeyBar>().GetElements()[i.m_gridPos.x].m_amount : null;
            if (hotkey != null && hotkey.text != "") amount += $" hotkey {hotkey.color}";
            Say($"{i.m_dropPrefab?.name} {i.m_stack}/{i.m_shared.m_maxStackSize} durability {i.m_durability:0.#}/{i.GetMaxDurability():0.#} quality {i.m_quality} slot {i.m_gridPos}{(i.m_equiped ? " equipped" : "")}{amount}");
        }
        Say($"Right hand {player.GetRightItem()?.m_dropPrefab?.name ?? "empty"}, left hand {player.GetLeftItem()?.m_dropPrefab?.name ?? "empty"}");
    }
}
