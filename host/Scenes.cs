// The game's scenes, built as Unity's scene files would build them: the real classes with their
// fields set, laid out in world units, with blank placeholder art named as the code reads it.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using dialogrequest;
using minigame;

/// <summary>
/// Builds only the Preloader's own object, at the origin, under a camera of orthographic size 40,
/// which is half the view's height in world units.
/// </summary>
public static class Scenes
{
    /// <summary>Level 0 by option: the Preloader.</summary>
    public static void Preloader()
    {
        MakeCamera(40f);
        Make("preloader", null, 0, 0).AddComponent<Preloader>();
    }

    /// <summary>Level 0 by default: the cross-promo ad screen.</summary>
    public static void CrossPromo(string serverUrl)
    {
        // Level 0 holds nothing but the camera, the ad object and the ad's four UI parts.
        MakeCamera(40f);
        CrossAppsAd ad = Make("cross_promo", null, 0, 0).AddComponent<CrossAppsAd>();
        Set(ad, "url", serverUrl + "apps.json");
        // UiButton leaves all three button objects inactive, so Game.Find cannot reach them for a
        // tap until CrossAppsAd activates them once the ad picture has arrived.
        var ui = new UIElements { okBotton = UiButton("ok"), cancelBotton = UiButton("cancel"), buttonImage = UiButton("ad_image") };
        // The ad image sits on the same object as the image button, so activating or tapping one
        // is doing so to the other.
        ui.adImage = ui.buttonImage.gameObject.AddComponent<Image>();
        ui.adImage.sprite = Blank("ad_placeholder");
        Set(ad, "uiElements", ui);
    }

    /// <summary>Level 1: the slot game with every part its code reaches.</summary>
    public static void Slots(string serverUrl)
    {
        // UiController.updateCamera fits the size to the screen: 40 units above and below the centre.
        MakeCamera(40f * Screen.width / Screen.height);
        var data = Make("game_data", null, 0, 0).AddComponent<GeneralData>();
        // Eleven 16 by 16 pixel sprites named sprites_0 to sprites_10; the win sounds loaded below
        // use the same eleven names, index for index.
        data.reelSprites = Enumerable.Range(0, 11).Select(i => Blank("sprites_" + i, 16, 16)).ToArray();
        GameObject symbol = Make("symbol", null, 0, 0);
        symbol.AddComponent<SpriteRenderer>();
        symbol.AddComponent<Symbol>();
        symbol.AddComponent<Animator>();
        // The pooled template stays inactive, so Game.Find, which needs activeInHierarchy, never
        // returns it and it never shows itself.
        symbol.SetActive(false);

        GameObject game = Make("game", null, 0, 0);
        // The request's serverUrl points at the same apps.json as the cross-promo screen.
        SlotsServerRequest request = game.AddComponent<SlotsServerRequest>();
        Set(request, "serverUrl", serverUrl + "apps.json");
        UiController controller = game.AddComponent<UiController>();
        var wheels = new Wheel[5];
        for (int i = 0; i < wheels.Length; i++)
        {
            // Five reels side by side at x = -32, -16, 0, 16 and 32, all at y = 4; Game.Screen
            // reads slots 4, 6 and 8 of each Wheel as its visible column.
            controller.reelObjects[i] = Make("reel_" + i, null, -32 + 16 * i, 4);
            wheels[i] = controller.reelObjects[i].AddComponent<Wheel>();
            wheels[i].reelNumber = i;
            wheels[i].generalData = data;
            // Each reel gets its own pooler, all cloning the one inactive symbol template.
            Set(controller.reelObjects[i].AddComponent<NewObjectPoolerScript>(), "pooledObject", symbol);
        }

        HUDElements hud = controller.hudElements = new HUDElements();
        // This overload also returns the two state sprites, the normal one and the one named with
        // _pressed.
        hud.menuButton = Button("leader", null, -62, 34, out hud.menuButtonStates);
        hud.audioButton = Button("audio", null, 62, 34);
        // The sound button is the same object as the HUD's audio button, not a second one.
        controller.soundButton = hud.audioButton.gameObject;
        hud.audioOnSprite = Blank("audio_on");
        hud.audioOffSprite = Blank("audio_off");
        // The five game buttons are children of this object at y = -32, so their x offsets of -40
        // to 40 in steps of 20 are relative to it.
        controller.GameButtons = Make("buttons", null, 0, -32);
        hud.payTableButton = Button("paytable", controller.GameButtons, -40, 0, out hud.payTableButtonStates);
        hud.linesButton = Button("no_lines", controller.GameButtons, -20, 0, out hud.linesButtonStates);
        hud.betButton = Button("betone", controller.GameButtons, 0, 0, out hud.betButtonStates);
        hud.betMaxButton = Button("betmax", controller.GameButtons, 20, 0, out hud.betMaxButtonStates);
        hud.spinButton = Button("spin", controller.GameButtons, 40, 0, out hud.spinButtonStates);
        // back_to_game has only its state sprites and no object of its own.
        hud.backToGameButtonStates = States("back_to_game");
        GameObject bonus = Button("bonus", null, -64, 0, 4, 30).gameObject;
        // The bonus collider is 30 units tall, and the 16 by 300 pixel bar at 10 pixels per unit
        // is 1.6 by 30 units, so the bar fills it; its localScale.y starts at 1, which Game.Screen
        // takes as not yet set.
        hud.bonusLine = Renderer("bonus_line", bonus, 0, 0, Blank("bonus_line", 16, 300, 10));

        controller.creditTextMesh = Text("credits", null, -50, -22);
        controller.linesTextMesh = Text("lines_count", null, -30, -22);
        controller.betTextMesh = Text("bet", null, -10, -22);
        controller.totalBetTextMesh = Text("total_bet", null, 10, -22);
        controller.paidTextMesh = Text("paid", null, 40, -22);
        controller.freeSpinsTextMesh = Text("free_spins", null, 0, -30);
        controller.freeSpinsWinningsMesh = Text("free_spins_win", null, 0, -36);
        // Bet, total bet and line count start at 1 and paid at 0; the credit and free-spin texts
        // are left empty.
        controller.betTextMesh.text = controller.totalBetTextMesh.text = controller.linesTextMesh.text = "1";
        controller.paidTextMesh.text = "0";

        // The pay table starts inactive at x = 150 and z = -2; Game.Screen lists it under dialogs
        // by its name once it is active.
        controller.paytableObject = Renderer("paytable_screen", null, 150, 0, Blank("paytable_screen"), -2).gameObject;
        controller.paytableObject.SetActive(false);
        GameObject lines = Make("lines", null, 0, 0, -1);
        ShowPayLines payLines = lines.AddComponent<ShowPayLines>();
        payLines.wheels = wheels;
        // Twenty line markers, line_1 to line_20, at x = -42 going down from y = 21 to y = -17 in
        // steps of 2.
        payLines.lineNumbers = Enumerable.Range(1, 20).Select(i => Renderer("line_" + i, lines, -42, 23 - 2 * i, Blank("line_" + i)).gameObject).ToArray();
        controller.linesObject = lines;
        controller.coinParticles = Particles("coins");
        controller.bonusCompleteParticles = Particles("bonus_particles");
        controller.ambienceAudioSource = Make("ambience", null, 0, 0).AddComponent<AudioSource>();
        // Each clip is loaded from the GeneralData.SOUND_SYMBOLS folder under the same sprites_i
        // name as the reel sprite of that index.
        controller.winAudioClips = Enumerable.Range(0, 11).Select(i => Resources.Load<AudioClip>(GeneralData.SOUND_SYMBOLS + "/sprites_" + i)).ToArray();

        // The order matters: Menu reads controller.messageDialog and MiniGame takes the exit
        // dialog's object, so both must be assigned before those calls.
        controller.messageDialog = MessageDialog();
        controller.exitDialogComponent = ExitDialog(controller);
        controller.menuDialogRequest = Menu(controller, request);
        controller.miniGameObject = MiniGame(controller, controller.exitDialogComponent.gameObject);
    }

    static MessageDialog MessageDialog()
    {
        // Dialogs are stacked by z in front of the game: message at -9, exit at -8, fades at -7,
        // menu at -6, minigame at -5, with the camera at -10 in front of all.
        GameObject message = Make("message", null, 0, 0, -9);
        MessageDialog dialog = message.AddComponent<MessageDialog>();
        Set(dialog, "renderer", message.AddComponent<SpriteRenderer>());
        Set(dialog, "dialogErrorTexture", Blank("dialog_no_internet"));
        Set(dialog, "dialogNoCreditsTexture", Blank("dialog_no_credits"));
        Set(dialog, "dialogEarningsTexture", Blank("dialog_earnings"));
        Set(dialog, "fadingObject", Fade("message_fade"));
        // The title is a child, so it is hidden and shown with the dialog, unlike the fade, which
        // is its own root object.
        Set(dialog, "titleMesh", Text("message_title", message, 0, 5));
        message.SetActive(false);
        return dialog;
    }

    static ExitDialog ExitDialog(UiController controller)
    {
        GameObject exit = Make("exit", null, 0, 0, -8);
        ExitDialog dialog = exit.AddComponent<ExitDialog>();
        // The popup and the star row are both children of the exit object, so hiding exit hides
        // both.
        GameObject popup = Make("exit_popup", exit, 0, 0), stars = Make("stars", exit, 0, 0);
        Set(dialog, "exitPopUp", popup);
        Set(dialog, "starsGameObject", stars);
        Set(dialog, "exitGameObject", Button("close", popup, -15, -5).gameObject);
        // cancelGamebject is the field's name as the class spells it; Set needs the exact
        // spelling.
        Set(dialog, "cancelGamebject", Button("cancel", popup, 0, -5).gameObject);
        Set(dialog, "rateGameObject", Button("rate", popup, 15, -5).gameObject);
        Set(dialog, "exitSprite", States("close"));
        Set(dialog, "cancelSprite", States("cancel"));
        Set(dialog, "rateSprite", States("rate"));
        // Five stars named star_1 to star_5 at x = -20, -10, 0, 10 and 20, each with an 8 by 8
        // collider.
        dialog.starButtons = Enumerable.Range(1, 5).Select(i => Button("star_" + i, stars, -30 + 10 * i, 0, 8, 8).gameObject).ToArray();
        Set(dialog, "controller", controller);
        Set(dialog, "fadeBgComponent", Fade("exit_fade"));
        stars.SetActive(false);
        exit.SetActive(false);
        return dialog;
    }

    /// <summary>The menu dialog: bonus, more credits, leaderboard and the promoted apps in sets of 8.</summary>
    static GameObject Menu(UiController controller, SlotsServerRequest request)
    {
        GameObject menu = Make("menu", null, 0, 0, -6);
        AppsDialogRequest apps = menu.AddComponent<AppsDialogRequest>();
        // hudElements is a private field whose type is not named here, so an instance of it is
        // made from the field's own type and filled by name.
        object hud = Activator.CreateInstance(typeof(AppsDialogRequest).GetField("hudElements", BindingFlags.Instance | BindingFlags.NonPublic).FieldType);
        Set(hud, "leaderBoardButton", Button("leaderboard", menu, -40, 28, out Sprite[] leaderBoardStates));
        Set(hud, "moreCreditsButton", Button("more_credits", menu, 0, 28, out Sprite[] moreCreditsStates));
        Set(hud, "collectBonus", Button("collect_bonus", menu, 40, 28, out Sprite[] collectBonusStates));
        Set(hud, "leftArrow", Button("left_arrow", menu, -60, 0, out Sprite[] leftArrowStates));
        Set(hud, "rightArrow", Button("right_arrow", menu, 60, 0, out Sprite[] rightArrowStates));
        Set(hud, "leaderBoardStates", leaderBoardStates);
        // moreCredtisStates is spelled as the field is declared.
        Set(hud, "moreCredtisStates", moreCreditsStates);
        Set(hud, "collectBonusStates", collectBonusStates);
        Set(hud, "leftArrowStates", leftArrowStates);
        Set(hud, "rightArrowStates", rightArrowStates);
        Set(hud, "creditsText", Text("menu_credits", menu, 0, 36));
        Set(hud, "bonusText", Text("menu_bonus", menu, 40, 22));
        foreach (string arrow in new[] { "leftArrow", "rightArrow" })
            ((SpriteRenderer)hud.GetType().GetField(arrow).GetValue(hud)).gameObject.SetActive(false);
        Set(apps, "hudElements", hud);

        // The icon scroller is where Game's swipe command starts its drag; it looks it up by the
        // name scroller.
        IconScroller scroller = Make("scroller", menu, 0, 0).AddComponent<IconScroller>();
        Set(scroller, "dialogRequest", apps);
        // The icon set is a root object rather than a child of the menu, and it starts inactive
        // with all of its slots.
        GameObject iconSet = Make("icon_set", null, 0, 0);
        Set(iconSet.AddComponent<IconSet>(), "anim", iconSet.AddComponent<Animator>());
        for (int i = 0; i < 8; i++)
        {
            // Eight slots in a four by two grid: x = -27, -9, 9 and 27, y = 8 for slots 0 to 3 and
            // y = -10 for slots 4 to 7.
            GameObject slot = Make("slot_" + i, iconSet, -27 + 18 * (i % 4), 8 - 18 * (i / 4));
            slot.AddComponent<SpriteRenderer>();
            // A 2 by 2 collider under a scale of 5 covers 10 by 10 world units.
            slot.AddComponent<BoxCollider2D>().size = new Vector2(2, 2);
            slot.transform.localScale = new Vector3(5, 5, 1);
            slot.SetActive(false);
        }
        iconSet.SetActive(false);
        Set(apps, "iconContainer", iconSet);
        Set(apps, "iconScroller", scroller);
        Set(apps, "messageDialog", controller.messageDialog);
        Set(apps, "request", request);
        Set(apps, "uiController", controller);
        menu.SetActive(false);
        return menu;
    }

    /// <summary>The mini-game with its five games: gift, envelopes, wheel, double-or-half, scratch card.</summary>
    static GameObject MiniGame(UiController controller, GameObject exit)
    {
        // The mini-game root sits at y = 100 and starts inactive along with each of its five game
        // roots.
        GameObject mini = Make("minigame", null, 0, 100, -5);
        MiniGameObjects games = mini.AddComponent<MiniGameObjects>();
        Set(games, "anim", mini.AddComponent<Animator>());
        Set(games, "uiController", controller);
        Set(games, "exitGameObject", exit);
        var hud = new minigame.HUDElements
        {
            bgRenderer = Renderer("minigame_bg", mini, 0, 0, null, 1),
            bgSprites = Enumerable.Range(1, 5).Select(i => Blank("minigame_bg_" + i)).ToArray(),
            rateThisApp = Enumerable.Range(1, 5).Select(i => Blank("rate_app_" + i)).ToArray(),
            rateThisAppClicked = Enumerable.Range(1, 5).Select(i => Blank("rate_app_pressed_" + i)).ToArray(),
        };
        games.rateObject = Button("rate_app", mini, 30, -30).gameObject;
        hud.rateUsRenderer = games.rateObject.GetComponent<SpriteRenderer>();
        games.noThanksObject = Button("no_thanks", mini, -30, -30).gameObject;
        Set(games, "hudElements", hud);
        games.instructionTextMesh = Text("instructions", mini, 0, 30);
        games.objectAmountText = Text("amount", mini, 0, 0, -1).gameObject;
        games.objectAmountText.SetActive(false);

        games.giftsGameObject = Make("gifts", mini, 0, 0);
        // Six gifts in a three by two grid: x = -20, 0 and 20, y = 8 and -8.
        games.giftObjects = Enumerable.Range(1, 6).Select(i => Button("gift_" + i, games.giftsGameObject, -20 + 20 * ((i - 1) % 3), 8 - 16 * ((i - 1) / 3), 10, 10).gameObject).ToArray();
        games.letterGameObject = Make("envelopes", mini, 0, 0);
        // Nine envelopes in a three by three grid: x = -20, 0 and 20, y = 14, 0 and -14.
        games.letterObjects = Enumerable.Range(1, 9).Select(i => Button("envelope_" + i, games.letterGameObject, -20 + 20 * ((i - 1) % 3), 14 - 14 * ((i - 1) / 3), 10, 10).gameObject).ToArray();
        games.wheelGameObject = Make("wheel_game", mini, 0, 0);
        games.wheelObject = Button("wheel", games.wheelGameObject, 0, 0, 40, 40).gameObject;
        games.halfGameObject = Make("half_game", mini, 0, 0);
        games.halfWheelObject = Button("half_wheel", games.halfGameObject, 0, 8, 40, 16).gameObject;
        games.handObject = Button("hand", games.halfGameObject, 0, -6, 6, 8).gameObject;
        games.arrowObject = Renderer("arrow", games.halfGameObject, 0, 18, Blank("arrow")).gameObject;
        games.starObject = Button("scratch_card", mini, 0, 0, 24, 24).gameObject;
        // 240 pixels at 10 pixels per unit make the card 24 units wide, the same as its 24 by 24
        // collider.
        games.starObject.GetComponent<SpriteRenderer>().sprite = Blank("scratch_card", 240, 240, 10);
        // The nine amounts are children of the card, so they move and hide with it; they form a
        // grid at offsets -8, 0 and 8, one unit in front of it.
        games.scratchAmounts = Enumerable.Range(1, 9).Select(i => Text("scratch_amount_" + i, games.starObject, -8 + 8 * ((i - 1) % 3), 8 - 8 * ((i - 1) / 3), -1).gameObject).ToArray();
        foreach (GameObject root in new[] { games.giftsGameObject, games.letterGameObject, games.wheelGameObject, games.halfGameObject, games.starObject, mini })
            root.SetActive(false);
        return mini;
    }

    static void MakeCamera(float orthographicSize)
    {
        // At z = -10 the camera is in front of every object built here, the nearest of which is
        // the message dialog at -9.
        Camera camera = Make("Main Camera", null, 0, 0, -10).AddComponent<Camera>();
        camera.orthographicSize = orthographicSize;
    }

    static GameObject Make(string name, GameObject parent, float x, float y, float z = 0)
    {
        var go = new GameObject(name);
        // The parent is set before the position, so x, y and z are local to the parent, or world
        // coordinates when the parent is null.
        go.transform.parent = parent == null ? null : parent.transform;
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    /// <summary>A blank placeholder sprite: a transparent texture of the given size.</summary>
    static Sprite Blank(string name, int width = 64, int height = 64, float pixelsPerUnit = 10)
    {
        // Size in world units is pixels divided by pixelsPerUnit: the default 64 pixels at 10 give
        // 6.4 units.
        Sprite sprite = Sprite.Create(new Texture2D(width, height), new Rect(0, 0, width, height), new Vector2(.5f, .5f), pixelsPerUnit);
        // The name is what Game.Screen prints for reel symbols, and what Game.Named shows beside
        // the object's name when the two differ.
        sprite.name = name;
        return sprite;
    }

    /// <summary>
    /// Index 0 is the normal sprite and index 1 the _pressed one.
    /// </summary>
    static Sprite[] States(string name) { return new[] { Blank(name), Blank(name + "_pressed") }; }

    static SpriteRenderer Renderer(string name, GameObject parent, float x, float y, Sprite sprite, float z = 0)
    {
        SpriteRenderer renderer = Make(name, parent, x, y, z).AddComponent<SpriteRenderer>();
        renderer.sprite = sprite;
        return renderer;
    }

    /// <summary>A sprite with a box collider, which the game's hit tests find by its name.</summary>
    static SpriteRenderer Button(string name, GameObject parent, float x, float y, float width = 12, float height = 6)
    {
        SpriteRenderer renderer = Renderer(name, parent, x, y, Blank(name));
        // The collider size is in local units and does not depend on the sprite; the default is 12
        // by 6.
        renderer.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
        return renderer;
    }

    static SpriteRenderer Button(string name, GameObject parent, float x, float y, out Sprite[] states)
    {
        states = States(name);
        // This overload always uses the default 12 by 6 collider.
        return Button(name, parent, x, y);
    }

    static Button UiButton(string name)
    {
        // UI objects need a RectTransform; the object is made inactive before the Button is added.
        var go = new GameObject(name, typeof(RectTransform));
        go.SetActive(false);
        return go.AddComponent<Button>();
    }

    static TextMesh Text(string name, GameObject parent, float x, float y, float z = 0)
    {
        return Make(name, parent, x, y, z).AddComponent<TextMesh>();
    }

    static FadeEffect Fade(string name)
    {
        // Every fade is its own root object at z = -7 and starts hidden.
        FadeEffect fade = Renderer(name, null, 0, 0, Blank(name), -7).gameObject.AddComponent<FadeEffect>();
        fade.gameObject.SetActive(false);
        return fade;
    }

    static ParticleSystem Particles(string name)
    {
        // Particle systems start on inactive root objects at z = -3.
        ParticleSystem particles = Make(name, null, 0, 0, -3).AddComponent<ParticleSystem>();
        particles.gameObject.SetActive(false);
        return particles;
    }

    /// <summary>Sets a field as a scene file does, the private [SerializeField] ones too.</summary>
    static void Set(object target, string field, object value)
    {
        // GetField returns null when no field has that name in the target's own type, and SetValue
        // on that null throws a NullReferenceException.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }
}
