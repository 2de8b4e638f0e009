/*
 * Registers three scene builders with EngineHost by name. When one is called, it creates that
 * scene's GameObject tree and component wiring in code. Small helpers each create a named child
 * under a parent, add one component and set its fields, so every builder reads as a layout. Pages
 * under a Canvas carry an Animator and a heading Title, and each UiController's sFirstPanel names
 * the page to start on. Row, seat, coin and crown templates are made under an inactive "Prefabs"
 * root, so they stay out of the shown tree while copies can still be made from them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the game's three scenes from its components, wired as the scenes would wire them. The art
/// is blank; prefabs wait under an inactive holder.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Each builder is passed as a delegate under its scene name, not called here.
    /// </summary>
    public static void Register()
    {
        EngineHost.AddScene("MainMenu", BuildMainMenu);
        EngineHost.AddScene("GameSelection", BuildGameSelection);
        EngineHost.AddScene("GamePlay", BuildGamePlay);
    }

    /// <summary>
    /// A null parent leaves the object at the root, where Player's Find and Show reach it through
    /// EngineHost.Roots. Passing bActive false hides the object and all its children.
    /// </summary>
    static GameObject Go(string sName, GameObject parent, bool bActive = true)
    {
        GameObject go = new GameObject(sName);
        if (parent != null) go.transform.SetParent(parent.transform);
        go.SetActive(bActive);
        return go;
    }

    /// <summary>
    /// A TextFontController is added only when a type other than NONE is given. The default empty
    /// text is left out by Player's show.
    /// </summary>
    static Text Txt(string sName, GameObject parent, string sText = "", TextFontController.TextType eType = TextFontController.TextType.NONE)
    {
        Text txt = Go(sName, parent).AddComponent<Text>();
        txt.text = sText;
        if (eType != TextFontController.TextType.NONE) txt.gameObject.AddComponent<TextFontController>().eType = eType;
        return txt;
    }

    /// <summary>
    /// bActive lets images such as crowns and selection marks start hidden.
    /// </summary>
    static Image Img(string sName, GameObject parent, bool bActive = true)
    {
        return Go(sName, parent, bActive).AddComponent<Image>();
    }

    static InputField Field(string sName, GameObject parent)
    {
        return Go(sName, parent).AddComponent<InputField>();
    }

    /// <summary>
    /// Every page carries an Animator and a Title text repeating its name. For example,
    /// "LoginScreen" gets a child Title reading "LoginScreen", so show lists each page with its own
    /// heading.
    /// </summary>
    static GameObject Page(string sName, GameObject parent, bool bActive)
    {
        GameObject go = Go(sName, parent, bActive);
        go.AddComponent<Animator>();
        Txt("Title", go, sName, TextFontController.TextType.HEADING);
        return go;
    }

    /// <summary>
    /// Every clip is 0.5 s long and is added under its own name. Called with no names, it gives an
    /// Animation with no clips.
    /// </summary>
    static Animation Anim(GameObject go, params string[] arrClips)
    {
        Animation anim = go.AddComponent<Animation>();
        foreach (string sClip in arrClips) anim.AddClip(new AnimationClip(sClip, 0.5f), sClip);
        return anim;
    }

    /// <summary>
    /// The clip has the given length in seconds and is only assigned here, not played.
    /// </summary>
    static AudioSource Sound(GameObject go, string sClip, float fLength)
    {
        AudioSource source = go.AddComponent<AudioSource>();
        source.clip = new AudioClip(sClip, fLength);
        return source;
    }

    /// <summary>
    /// A "Content" child is made and becomes the list's content, so rows copied from goRow are
    /// placed under it.
    /// </summary>
    static DynamicScrollView List(string sName, GameObject parent, GameObject goRow)
    {
        DynamicScrollView list = Go(sName, parent).AddComponent<DynamicScrollView>();
        list.content = Go("Content", list.gameObject).transform;
        list.goItemPrefab = goRow;
        return list;
    }

    static void BuildMainMenu()
    {
        // The popup root holds three hidden popups: an alert with a warning image, a text and a
        // hidden retry button; a quit question; and a money-received message.
        PopupCanvas popup = Go("PopupCanvas", null).AddComponent<PopupCanvas>();
        popup.popUpCanvas = Go("AlertPopup", popup.gameObject, false);
        popup.imgWarning = Img("Warning", popup.popUpCanvas).gameObject;
        popup.txtPopUp = Txt("AlertText", popup.popUpCanvas, "", TextFontController.TextType.BODY);
        popup.retryButton = Go("RetryButton", popup.popUpCanvas, false);
        popup.retryButton.AddComponent<Button>();
        popup.quitPopupCanvas = Go("QuitPopup", popup.gameObject, false);
        Txt("QuitText", popup.quitPopupCanvas, "Do you want to quit?", TextFontController.TextType.BODY);
        popup.moneyRecivedPopupCanvas = Go("MoneyReceivedPopup", popup.gameObject, false);
        popup.txtMoneyReceivedPopUp = Txt("MoneyReceivedText", popup.moneyRecivedPopupCanvas);

        // The loading panel starts hidden, with an empty text for its message.
        LoadingCanvas loading = Go("LoadingCanvas", null).AddComponent<LoadingCanvas>();
        loading.goLoadingPanel = Go("LoadingPanel", loading.gameObject, false);
        loading.txtLoading = Txt("LoadingText", loading.goLoadingPanel);

        GameObject goAudio = Go("AudioManager", null);
        AudioManager audio = goAudio.AddComponent<AudioManager>();
        // This lookup runs before Sound adds another AudioSource to the same object, so it cannot
        // pick up the tap sound's source. The music clip is 120 s long and loops.
        audio.bgAudio = goAudio.GetComponent<AudioSource>();
        audio.bgAudio.clip = new AudioClip("Music", 120f);
        audio.bgAudio.loop = true;
        audio.bttnAudioSource = Sound(goAudio, "Tap", 0.2f);

        // LoginScreen is the only page built active and is also named as the first panel. The
        // login page holds Login, Validate and the email and password fields.
        UiController ui = Go("Canvas", null).AddComponent<UiController>();
        ui.sFirstPanel = "LoginScreen";
        Page("SplashScreen", ui.gameObject, false);
        GameObject goLogin = Page("LoginScreen", ui.gameObject, true);
        Login login = goLogin.AddComponent<Login>();
        goLogin.AddComponent<Validate>();
        login.ifEmailField = Field("EmailField", goLogin);
        login.ifPasswordField = Field("PasswordField", goLogin);
        Page("SignUpScreen", ui.gameObject, false);
        Page("ForgotPassword", ui.gameObject, false);
        // The OTP page's field is wired to OTPVarification on the same page.
        GameObject goOTP = Page("OTPVerificationScreen", ui.gameObject, false);
        goOTP.AddComponent<OTPVarification>().ifOTPField = Field("OTPField", goOTP);
    }

    static void BuildGameSelection()
    {
        // The row templates are active themselves and hidden only by this inactive parent. Copies
        // that DynamicScrollView places under an active Content therefore show.
        GameObject goPrefabs = Go("Prefabs", null, false);
        GameObject goNotificationRow = Go("NotificationRow", goPrefabs);
        NotificationDetails notification = goNotificationRow.AddComponent<NotificationDetails>();
        notification.txtId = Txt("Id", goNotificationRow);
        notification.txtDetails = Txt("Details", goNotificationRow, "", TextFontController.TextType.SMALL_TEXT);
        GameObject goRankRow = Go("LeaderboardRow", goPrefabs);
        Img("Background", goRankRow);
        LeaderboardDetails rank = goRankRow.AddComponent<LeaderboardDetails>();
        rank.txtRank = Txt("Rank", goRankRow);
        rank.txtName = Txt("Name", goRankRow);
        rank.txtCoin = Txt("Coin", goRankRow);
        // The leaderboard row holds a Background image, three texts and a Picture image.
        rank.image = Img("Picture", goRankRow);

        UiController ui = Go("Canvas", null).AddComponent<UiController>();
        ui.sFirstPanel = "GameSelectionPanel";
        GameObject goHub = Page("GameSelectionPanel", ui.gameObject, true);
        GameSelectionPanel hub = goHub.AddComponent<GameSelectionPanel>();
        hub.goGameHolder = Go("GameHolder", goHub);
        hub.imgSoundImage = Img("SoundImage", goHub);
        hub.imgUserImage = Img("UserImage", goHub);
        hub.txtName = Txt("NameText", goHub, "", TextFontController.TextType.BODY);
        hub.txtCoinText = Txt("CoinText", goHub, "", TextFontController.TextType.BODY);
        hub.txtLevelNumber = Txt("LevelText", goHub, "", TextFontController.TextType.SMALL_TEXT);
        hub.imgXPLevelfillbar = Img("XPFill", goHub);
        // The unread count text sits inside an UnreadBadge object, and the hub holds only the
        // text.
        hub.txtUnreadNotificationCount = Txt("UnreadCount", Go("UnreadBadge", goHub));
        hub.goInviteButton = Go("InviteButton", goHub);
        hub.goLoginWithFacebookButton = Go("FacebookButton", goHub);
        hub.goVersionNotMatchPanel = Go("VersionPanel", goHub, false);
        Txt("VersionText", hub.goVersionNotMatchPanel, "A new version is available");
        hub.goChangeImagePanel = Go("ChangeImagePanel", goHub, false);
        // Three avatars are built, each with sId "1" to "3" and type "avatar". Each gets a blank
        // 64×64 texture named "avatar" plus its number, and a selection mark that starts hidden.
        for (int i = 1; i <= 3; i++)
        {
            GameObject goAvatar = Go("Avatar" + i, hub.goChangeImagePanel);
            Avtar avatar = goAvatar.AddComponent<Avtar>();
            avatar.sId = i.ToString();
            avatar.sType = "avatar";
            avatar.imgAvtarImage = Img("AvatarImage", goAvatar);
            avatar.imgAvtarImage.sprite = Sprite.Create(new Texture2D(64, 64) { name = "avatar" + i }, new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));
            avatar.goSelectedImage = Img("Selected", goAvatar, false).gameObject;
        }
        hub.goNotificationPanel = Go("NotificationPanel", goHub, false);
        // The notification panel starts hidden, with open and close clips and a list built from
        // the notification row template.
        Anim(hub.goNotificationPanel, "NotificationOpenAnimation", "NotificationCloseAnimation");
        hub.goNotificationPanel.AddComponent<NotificationPanel>().notificationScrollView = List("NotificationList", hub.goNotificationPanel, goNotificationRow);

        GameObject goRedeem = Page("RedeemPanel", ui.gameObject, false);
        RedeemPanel redeem = goRedeem.AddComponent<RedeemPanel>();
        redeem.ifRedeemAmount = Field("RedeemAmount", goRedeem);
        redeem.txtName = Txt("Name", goRedeem);
        redeem.txtPlayerId = Txt("PlayerId", goRedeem);
        redeem.txtMobileNumber = Txt("MobileNumber", goRedeem);
        redeem.mobileBankingProvider = Go("ProviderDropdown", goRedeem).AddComponent<Dropdown>();
        // The option order fixes the indexes. For example, Player's "type ProviderDropdown
        // CashWallet" matches index 1 and sets the value to 1 without typing.
        redeem.mobileBankingProvider.options = new List<Dropdown.OptionData> { new Dropdown.OptionData("MobilePay"), new Dropdown.OptionData("CashWallet"), new Dropdown.OptionData("QuickPay") };
        redeem.ifDetails = Field("Details", goRedeem);
        // The mobile-number update panel starts hidden inside the redeem page.
        redeem.goUpdateMobilenumberPanel = Go("UpdateMobileNumberPanel", goRedeem, false);
        Page("SettingPanel", ui.gameObject, false);
        GameObject goRanking = Page("RankingPanel", ui.gameObject, false);
        // The ranking list copies the leaderboard row template.
        goRanking.AddComponent<RankingPanel>().leaderBoardDetailsScrollView = List("RankingList", goRanking, goRankRow);
        GameObject goGift = Page("SendGiftPanel", ui.gameObject, false);
        SendGiftPanel gift = goGift.AddComponent<SendGiftPanel>();
        gift.ifPlayerId = Field("GiftPlayerId", goGift);
        gift.ifAmount = Field("GiftAmount", goGift);
        // The add-coin page is built hidden like the other pages after the first.
        Page("AddCoinPanel", ui.gameObject, false).AddComponent<AddCoinPanel>();
    }

    /// <summary>
    /// The game-play panel starts active, as laid out, so that GamePlay wakes with the scene and
    /// handles the socket's events from the start; UiController then shows the first page alone.
    /// </summary>
    static void BuildGamePlay()
    {
        // The Server that the game-play panel subscribes to is looked up on this object further
        // down, after SocketController has been added.
        GameObject goSocket = Go("SocketController", null);
        goSocket.AddComponent<SocketController>();

        GameObject goPrefabs = Go("Prefabs", null, false);
        GameObject[] arrSeats = new GameObject[2];
        // Two seat templates, "UserSeat" and "UserSeatLeft", share one layout: name, status,
        // picture, and a crown that starts hidden.
        for (int i = 0; i < 2; i++)
        {
            arrSeats[i] = Go(i == 0 ? "UserSeat" : "UserSeatLeft", goPrefabs);
            User seat = arrSeats[i].AddComponent<User>();
            seat.txtName = Txt("Name", arrSeats[i]);
            seat.txtStatus = Txt("Status", arrSeats[i]);
            seat.imgUserImage = Img("Picture", arrSeats[i]);
            seat.goCrown = Img("Crown", arrSeats[i], false).gameObject;
        }
        // The coin, winner particle and crown templates wait under the same inactive root as the
        // seats.
        GameObject goCoin = Img("Coin", goPrefabs).gameObject;
        GameObject goParticle = Go("WinnerParticle", goPrefabs);
        GameObject goCrownPrefab = Img("Crown", goPrefabs).gameObject;

        UiController ui = Go("Canvas", null).AddComponent<UiController>();
        ui.sFirstPanel = "BetAmountSelectionPanel";
        GameObject goBet = Page("BetAmountSelectionPanel", ui.gameObject, true);
        BetAmountSelectionPanel bet = goBet.AddComponent<BetAmountSelectionPanel>();
        bet.listAmountText = new List<Text>();
        // Four empty amount texts, Amount0 to Amount3, are built on the bet page.
        for (int i = 0; i < 4; i++) bet.listAmountText.Add(Txt("Amount" + i, goBet, "", TextFontController.TextType.BODY));

        GameObject goPlay = Go("GamePlayPanel", ui.gameObject);
        bet.goGamePlayPanel = goPlay;
        GameManager manager = goPlay.AddComponent<GameManager>();
        GamePlay play = goPlay.AddComponent<GamePlay>();
        // play.server must be set here, before the panel wakes, because GamePlay.Awake subscribes
        // to its events.
        play.server = goSocket.GetComponent<Server>();
        play.txtCoin = Txt("CoinText", goPlay, "", TextFontController.TextType.BODY);
        play.ifUserInputTxt = Field("UserNumber", goPlay);
        play.goMainUserCrown = Img("MainUserCrown", goPlay, false).gameObject;

        manager.goGameTable = Go("GameTable", goPlay);
        manager.goUserContainer = Go("UserContainer", manager.goGameTable);
        manager.arrUserPrefab = arrSeats;
        // All four arrays hold four entries, indexed the same way. For example, index 0 sits at
        // (-300, 150), its crown ends at (-300, 250), 100 above the seat, and its coin ends at
        // (-250, 150), 50 toward the centre. The winning effect positions use a much smaller
        // scale: (-3, 1.5, 0).
        manager.arrUserPos = new[] { new Vector2(-300, 150), new Vector2(300, 150), new Vector2(-300, -150), new Vector2(300, -150) };
        manager.arrUserCrownEndPos = new[] { new Vector2(-300, 250), new Vector2(300, 250), new Vector2(-300, -50), new Vector2(300, -50) };
        manager.arrUserCoinEndPos = new[] { new Vector2(-250, 150), new Vector2(250, 150), new Vector2(-250, -150), new Vector2(250, -150) };
        manager.arrUserWinningEffectPos = new[] { new Vector3(-3, 1.5f, 0), new Vector3(3, 1.5f, 0), new Vector3(-3, -1.5f, 0), new Vector3(3, -1.5f, 0) };
        manager.goCoinPrefab = goCoin;
        manager.goWinnerParticlePrefab = goParticle;
        manager.crownPrefab = goCrownPrefab;
        manager.txtBetAmount = Txt("PotText", manager.goGameTable);
        manager.txtWinningNumber = Txt("WinningNumber", manager.goGameTable);
        // The spin number starts as "???".
        manager.goSpinNumber = Txt("SpinNumber", manager.goGameTable, "???").gameObject;
        manager.goSpinPanel = Go("SpinPanel", manager.goGameTable);
        // The clip lengths are in seconds: warning 6, timer 60, spin 1, winning 2.
        manager.warningClip = new AudioClip("Warning", 6f);
        manager.timerClip = new AudioClip("Timer", 60f);
        manager.spinClip = new AudioClip("Spin", 1f);
        manager.winningClip = new AudioClip("Winning", 2f);
        manager.goTypingTimer = Timer("TypingTimer", manager.goGameTable);
        manager.typingButton = Go("TypingButton", manager.goGameTable).AddComponent<Button>();

        // The waiting panel starts hidden and has its own Animator, text and timer.
        manager.goWaitingPanel = Go("WaitingPanel", goPlay, false);
        manager.goWaitingPanel.AddComponent<Animator>();
        Txt("WaitingText", manager.goWaitingPanel, "Waiting for opponents", TextFontController.TextType.BODY);
        manager.goWaitingForOpponentTimer = Timer("WaitingTimer", manager.goWaitingPanel);

        manager.goTypingPanel = Go("TypingPanel", goPlay, false);
        GameObject goPad = Go("NumPad", manager.goTypingPanel);
        // The number pad gets its own 0.1 s key sound.
        goPad.AddComponent<NumPadScript>().numpadAudioSource = Sound(goPad, "Key", 0.1f);

        manager.goWinningPopup = Go("WinningPopup", goPlay, false);
        // This Animation gets no clips. The popup's open and close clips are kept in
        // manager.winningPopUpAnimationClip instead. The three digit texts start as "X".
        Anim(manager.goWinningPopup);
        manager.winningPopUpAnimationClip = new[] { new AnimationClip("WinningPopupOpen", 0.5f), new AnimationClip("WinningPopupClose", 0.5f) };
        manager.txtWinningPopupHeading = Txt("WinningHeading", manager.goWinningPopup, "", TextFontController.TextType.HEADING);
        manager.txtDigitsOfWinningNo = new Text[3];
        for (int i = 0; i < 3; i++) manager.txtDigitsOfWinningNo[i] = Txt("Digit" + i, manager.goWinningPopup, "X");
        manager.winningPopupAudioSource = Go("WinningAudio", goPlay).AddComponent<AudioSource>();

        manager.goRematchPopup = Go("RematchPopup", goPlay, false);
        manager.goRematchPopup.AddComponent<Animator>();
        manager.goRematchPopup.AddComponent<RematchPanel>();
        manager.txtRematchText = Txt("RematchText", manager.goRematchPopup, "", TextFontController.TextType.BODY);
        TimerScript rematchTimer = Go("RematchTimer", manager.goRematchPopup).AddComponent<TimerScript>();
        // The rematch countdown stops at 10. Its minute and second fields both point at the same
        // Text.
        rematchTimer.iStopTime = 10;
        rematchTimer.stMM = rematchTimer.stSS = Txt("RematchCountdown", rematchTimer.gameObject);

        // The rule panel is built active, with its open and close clips and the rules text.
        manager.goGameRulePanel = Go("GameRulePanel", goPlay);
        Anim(manager.goGameRulePanel, "GameRuleOpenAnimation", "GameRuleCloseAnimation");
        Txt("GameRules", manager.goGameRulePanel, "Type a three-digit number; the drawn number's holders share 80 % of the pot.");

        GameObject goAddCoin = Page("AddCoinPanel", ui.gameObject, false);
        // This scene's add-coin page uses AddCoinPanelGamePlay rather than AddCoinPanel.
        goAddCoin.AddComponent<AddCoinPanelGamePlay>();
    }

    /// <summary>
    /// The timer object starts hidden, with its own text and AudioSource. Its default colour is
    /// white and its warning colour red, which show prints as "red" on the text.
    /// </summary>
    static GameObject Timer(string sName, GameObject parent)
    {
        Timer1 timer = Go(sName, parent, false).AddComponent<Timer1>();
        timer.timerText = Txt("TimerText", timer.gameObject);
        timer.timerAudioSource = timer.gameObject.AddComponent<AudioSource>();
        timer.cDefaultCol = Color.white;
        timer.cWarningColor = Color.red;
        return timer.gameObject;
    }
}
