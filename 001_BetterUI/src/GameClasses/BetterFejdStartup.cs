/*
 * Harmony patches on the start menu rework it after the game builds it. When SetupGui finishes,
 * the version label gets an extra line, three icon link buttons are hung beneath it, and then at
 * most one blocking check runs. The checks go in a fixed order: a plugin with a given GUID is
 * loaded, then a Vulkan graphics device, then a game version different from the expected string.
 * The first match hides the menu list and shows an attention panel whose only button aborts. Each
 * Update overwrites the modded text with the access status from AlweStats.Main, and Awake turns
 * the crossplay toggle off.
 */
using AlweStats;
using BepInEx.Bootstrap;
using HarmonyLib;
using Jotunn.Managers;
using Jotunn.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace BetterUI.GameClasses;


public static class BetterFejdStartup
{
    /// <summary>
    /// Rich-text size of the extra line that the SetupGui postfix appends to the version label.
    /// </summary>
    private static readonly int fontSize = 8;
    /// <summary>
    /// Colour of that line, as an RGBA hex string that the rich-text color tag accepts.
    /// </summary>
    private static readonly string colorCode = "#ffff00ff";
    /// <summary>
    /// Width and height of each link button, applied through sizeDelta. The buttons sit 50 units
    /// apart (x = 0, 50, 100), so values above 50 make neighbours overlap; at 35 the gap between
    /// them is 15.
    /// </summary>
    public static float iconSize = 35f;

    /// <summary>
    /// Version.GetVersionString() must equal this string exactly. Any other value blocks the menu
    /// in the SetupGui postfix, and this string is quoted in the panel message.
    /// </summary>
    public static string version = "0.217.14";

    /// <summary>
    /// A postfix, so the game's SetupGui has already built the labels and the main menu that this
    /// code edits.
    /// </summary>
    [HarmonyPatch(typeof(FejdStartup), nameof(FejdStartup.SetupGui))]
    public static class FejdStartup_SetupGui_Postfix
    {
        public static void Postfix(FejdStartup __instance)
        {
            // Moves the label that the Update postfix rewrites every frame with the access status.
            __instance.m_moddedText.GetComponent<RectTransform>().anchoredPosition = new Vector2(-40, 168f);
                
            Helpers.Test();
            // Adds a second, smaller line to the existing label text with rich-text size and color
            // tags, so the game's own version string stays first.
            __instance.m_versionLabel.text = string.Format("{0}\n<size={1}><color={2}>Valheim Reworked Project UNLOCKED</color></size>", __instance.m_versionLabel.text, fontSize, colorCode);
            __instance.m_versionLabel.rectTransform.anchoredPosition = new Vector2(-40f, 70f);

            // Each call adds a child of the version label, so the three buttons follow wherever
            // the label is placed.
            DesignVKButton(__instance);
            DesignDiscordButton(__instance);
            DesignYoutubeButton(__instance);

            // This is an else-if chain, so only the first failing condition gets a panel. A player
            // with several problems sees them one at a time, in this order. PluginInfos is keyed
            // by plugin GUID.
            if (Chainloader.PluginInfos.ContainsKey("randyknapp.mods.epicloot"))
            {
                // DisableMenu hides the MenuList child of m_mainMenu, and the panel is then added
                // as a new child of the same m_mainMenu.
                DisableMenu(__instance);
                SetupAttentionPanel(__instance, "Замечен Epic Loot", "Удалите Epic Loot, чтобы продолжить играть со сборкой");
            }
            else if (SystemInfo.graphicsDeviceType == UnityEngine.Rendering.GraphicsDeviceType.Vulkan)
            {
                DisableMenu(__instance);
                SetupAttentionPanel(__instance, "Замечен Vulkan", "Отключите Vulkan, чтобы продолжить играть со сборкой");
            }
            else if (Version.GetVersionString() != version)
            {
                DisableMenu(__instance);
                SetupAttentionPanel(__instance, "Неподходящая версия игры", $"Скачайте версию игры {version}");
            }
        }
    }

    /// <summary>
    /// Builds a link button in two layers. The outer layer is an empty holder parented to the
    /// version label and offset 40 units below it. Inside it sits a stock UGUI button resized to
    /// iconSize and showing Main.VKSprite.
    /// </summary>
    public static void DesignVKButton(FejdStartup menu) {
        GameObject circlesPanel = new("vkButton");
        // Assigning transform.parent keeps the world position, so localPosition is reset to zero
        // right after; the holder then starts at the label's origin before the anchored offset is
        // applied.
        circlesPanel.transform.parent = menu.m_versionLabel.gameObject.transform;
        circlesPanel.transform.localPosition = Vector3.zero;
        circlesPanel.AddComponent<CanvasRenderer>();

        RectTransform circlesPanelTransform = circlesPanel.AddComponent<RectTransform>();
        circlesPanelTransform.anchoredPosition = new Vector2(0, -40f);

        // DefaultControls makes a Button with an Image and a child Text. The text is blanked so
        // only the sprite shows. The button is parented with worldPositionStays false so it keeps
        // its local layout inside the holder.
        GameObject vkButton = DefaultControls.CreateButton(new DefaultControls.Resources());
        vkButton.transform.SetParent(circlesPanel.transform, false);
        vkButton.GetComponentInChildren<Text>().text = "";

        vkButton.GetComponent<RectTransform>().sizeDelta = new Vector2(BetterFejdStartup.iconSize, BetterFejdStartup.iconSize);
        vkButton.GetComponent<Button>().image.sprite = Main.VKSprite;
        // With SpriteSwap, the highlighted sprite is the same as the normal one, so hovering swaps
        // to an identical image.
        vkButton.GetComponent<Button>().transition = Selectable.Transition.SpriteSwap;
        var vkSpriteState = new SpriteState
        {
            highlightedSprite = Main.VKSprite
        };
        vkButton.GetComponent<Button>().spriteState = vkSpriteState;
        // On click, the address is opened through Application.OpenURL.
        vkButton.GetComponent<Button>().onClick.AddListener(() =>
        {
            Application.OpenURL("https://github.com/example-user/example-modpack");
        });
    }

    /// <summary>
    /// Built the same way as DesignVKButton, with the holder offset 50 units to the right on the
    /// same row and Main.DiscordSprite as the sprite. Only the name, offset, sprite and target
    /// address differ.
    /// </summary>
    public static void DesignDiscordButton(FejdStartup menu)
    {
        GameObject circlesPanel = new("discordButton");
        circlesPanel.transform.parent = menu.m_versionLabel.gameObject.transform;

        circlesPanel.transform.localPosition = Vector3.zero;
        circlesPanel.AddComponent<CanvasRenderer>();
        RectTransform circlesPanelTransform = circlesPanel.AddComponent<RectTransform>();
        circlesPanelTransform.anchoredPosition = new Vector2(50f, -40f);


        GameObject discordButton = DefaultControls.CreateButton(new DefaultControls.Resources());
        discordButton.transform.SetParent(circlesPanel.transform, false);
        discordButton.GetComponentInChildren<Text>().text = "";

        discordButton.GetComponent<RectTransform>().sizeDelta = new Vector2(BetterFejdStartup.iconSize, BetterFejdStartup.iconSize);
        discordButton.GetComponent<Button>().image.sprite = Main.DiscordSprite;
        discordButton.GetComponent<Button>().transition = Selectable.Transition.SpriteSwap;
        var discordSpriteState = new SpriteState
        {
            highlightedSprite = Main.DiscordSprite
        };
        discordButton.GetComponent<Button>().spriteState = discordSpriteState;
        discordButton.GetComponent<Button>().onClick.AddListener(() =>
        {
            Application.OpenURL("https://modpack-site.example/");
        });
    }

    /// <summary>
    /// The third button of the row, at x = 100, using Main.YoutubeSprite and built the same way as
    /// the other two.
    /// </summary>
    public static void DesignYoutubeButton(FejdStartup menu)
    {
        GameObject circlesPanel = new("ytButton");
        circlesPanel.transform.parent = menu.m_versionLabel.gameObject.transform;

        circlesPanel.transform.localPosition = Vector3.zero;
        circlesPanel.AddComponent<CanvasRenderer>();
        RectTransform circlesPanelTransform = circlesPanel.AddComponent<RectTransform>();
        circlesPanelTransform.anchoredPosition = new Vector2(100f, -40f);

        GameObject ytButton = DefaultControls.CreateButton(new DefaultControls.Resources());
        ytButton.transform.SetParent(circlesPanel.transform, false);
        ytButton.GetComponentInChildren<Text>().text = "";

        ytButton.GetComponent<RectTransform>().sizeDelta = new Vector2(BetterFejdStartup.iconSize, BetterFejdStartup.iconSize);
        ytButton.GetComponent<Button>().image.sprite = Main.YoutubeSprite;
        ytButton.GetComponent<Button>().transition = Selectable.Transition.SpriteSwap;
        var ytSpriteState = new SpriteState
        {
            highlightedSprite = Main.YoutubeSprite
        };
        ytButton.GetComponent<Button>().spriteState = ytSpriteState;
        ytButton.GetComponent<Button>().onClick.AddListener(() =>
        {
            Application.OpenURL("https://www.youtube.com/channel/EXAMPLE_CHANNEL_ID");
        });
    }

    /// <summary>
    /// Adds a 180 by 45 Jotunn button to the world list panel, anchored at its top-left corner. The
    /// map address is built inside the click handler, so it uses whatever seed name menu.m_world
    /// holds at click time, not when the button is made.
    /// </summary>
    public static void SetupShowMapButton(FejdStartup menu)
    {
        GameObject button = GUIManager.Instance.CreateButton("Открыть карту",
            menu.m_worldListPanel.transform,
            new Vector2(0f, 1f),
            new Vector2(0f, 1f),
            new Vector2(135f, -500f),
            180f,
            45f);
        button.name = "Open map";

        button.GetComponent<Button>().onClick.AddListener(() =>
        {
            Application.OpenURL("https://valheim-map.world/?seed=" + menu.m_world.m_seedName + "&offset=0%2C0&zoom=0.600&view=0&ver=0.212.7");
        });
    }

    /// <summary>
    /// Builds a fixed 750 by 300 wood panel centred on the main menu, with a header, a body and an
    /// exit button. The topic, the body and the button label all go through Localization.Localize
    /// before display.
    /// </summary>
    public static void SetupAttentionPanel(FejdStartup menu, string topic, string body)
    {
        GameObject panel = GUIManager.Instance.CreateWoodpanel(
            parent: menu.m_mainMenu.transform,
            anchorMin: new Vector2(0.5f, 0.5f),
            anchorMax: new Vector2(0.5f, 0.5f),
            position: new Vector2(0f, 0f),
            width: 750f,
            height: 300f,
            draggable: false);
        panel.name = "AttentionPanel";

        GameObject topText = GUIManager.Instance.CreateText(
            text: Localization.instance.Localize(topic),
            parent: panel.transform,
            anchorMin: new Vector2(0f, 1f),
            anchorMax: new Vector2(1f, 1f),
            position: new Vector2(0f, 0f),
            
            font: GUIManager.Instance.AveriaSerifBold,
            fontSize: 32,
            color: GUIManager.Instance.ValheimOrange,

            outline: true,
            outlineColor: Color.black,

            width: 750f,
            height: 50f,
            addContentSizeFitter: false);
        topText.name = "HeaderText";
        topText.GetComponent<Text>().alignment = TextAnchor.MiddleCenter;
        // With the x anchors at 0 and 1 as passed above, sizeDelta.x is added to the panel width:
        // 750 + 250 makes the header 1000 wide, centred over the panel. The top-centre pivot makes
        // y = -25 the distance from the panel top to the header top, so the header spans -25 to
        // -75.
        topText.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 1f);
        topText.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -25f);
        topText.GetComponent<RectTransform>().sizeDelta = new Vector2(250f, 50f);

        GameObject bodyText = GUIManager.Instance.CreateText(
            text: Localization.instance.Localize(body),
            parent: panel.transform,
            anchorMin: new Vector2(0f, 1f),
            anchorMax: new Vector2(1f, 1f),
            position: new Vector2(0f, 0f),

            font: GUIManager.Instance.AveriaSerifBold,
            fontSize: 20,
            color: GUIManager.Instance.ValheimOrange,

            outline: true,
            outlineColor: Color.black,

            width: 750f,
            height: 100f,
            addContentSizeFitter: false);
        bodyText.name = "BodyText";
        bodyText.GetComponent<Text>().alignment = TextAnchor.MiddleCenter;
        // On the same stretched anchors, a sizeDelta.x of 100 makes the body 850 wide and 100
        // tall. y = -130 places it below the header.
        bodyText.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -130f);
        bodyText.GetComponent<RectTransform>().sizeDelta = new Vector2(100f, 100f);

        GameObject exitButton = GUIManager.Instance.CreateButton(
            text: Localization.instance.Localize("Выйти из игры"),
            parent: panel.transform,
            anchorMin: new Vector2(1f, 0f),
            anchorMax: new Vector2(1f, 0f),
            position: new Vector2(-30f, 30f),
            width: 150f,
            height: 50f);
        exitButton.name = "ExitButton";
        // The bottom-right pivot, together with the (1,0) anchors and the (-30, 30) position,
        // leaves a 30-unit margin from the panel's right and bottom edges.
        exitButton.GetComponent<RectTransform>().pivot = new Vector2(1f, 0f);
        exitButton.GetComponent<Button>().onClick.AddListener(() =>
        {
            // The button calls the start menu's OnAbort handler directly; the panel offers no
            // other action.
            menu.OnAbort();
        });
    }

    /// <summary>
    /// Hides only the child named MenuList of m_mainMenu; other children stay active. Find returns
    /// null when no child has that name, and the next line would then throw.
    /// </summary>
    public static void DisableMenu(FejdStartup menu)
    {
        Transform menuList = menu.m_mainMenu.transform.Find("MenuList");
        menuList.gameObject.SetActive(false);
    }

    /// <summary>
    /// Picks the Russian noun form for a count. The first form is for 1, 21, 31 and so on. The
    /// second is for 2–4, 22–24 and so on. The third covers everything else, including 0 and 11–19.
    /// </summary>
    public static string Generate(int number, string nominativ, string genetiv, string plural)
    {
        string[] cases = { nominativ, genetiv, plural };
        int[] SclOnes = { 2, 0, 1, 1, 1, 2 };
        // The 5–19 test on number % 100 runs first, so 11–14 take the third form whatever their
        // last digit. Trace 23: 23 % 100 = 23 fails the test, 23 % 10 = 3, and SclOnes[3] = 1
        // gives genetiv. Trace 112: 112 % 100 = 12 passes, so plural. Last digits 5–9 all map to
        // index 5. number must not be negative, since a negative remainder would index below zero
        // and throw.
        return cases[number % 100 > 4 && number % 100 < 20 ? 2 : SclOnes[(number % 10 < 5) ? number % 10 : 5]];
    }

    [HarmonyPatch(typeof(FejdStartup), "Update")]
    static class FejdStartup_Update_Postfix
    {
        public static void Postfix(FejdStartup __instance)
        {
            // Runs every frame after the game's Update. The label therefore always shows the
            // current isAllowed state and replaces any text written to m_moddedText earlier in
            // that frame.
            if (AlweStats.Main.isAllowed == false)
            {
                __instance.m_moddedText.GetComponent<Text>().text = "Нет доступа к сборке!";
            }
            else
            {
                __instance.m_moddedText.GetComponent<Text>().text = string.Format("Доступ к сборке есть ещё <color=yellow>БЕСРОЧНО</color>", AlweStats.Main.daysRemaining, Generate(AlweStats.Main.daysRemaining, "день", "дня", "дней"));

            }
        }
    }
    
    [HarmonyPatch(typeof(FejdStartup), nameof(FejdStartup.Awake))]
    public static class FejdStartup_Awake_Postfix
    {
        /// <summary>
        /// Sets the crossplay server toggle off once, when the menu wakes. Later changes by the
        /// player are not reverted, because nothing else here touches the toggle.
        /// </summary>
        public static void Postfix(FejdStartup __instance)
        {
            __instance.SetToggleState(__instance.m_crossplayServerToggle, false);
        }
    }

}
