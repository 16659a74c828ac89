/*
 * Runs one round of the game page. Start builds the playfield and the HUD, hooks the field's
 * events and fires the first state-machine event. HandleUpdate then drives the field, score, coin
 * and pearl counters, flashes, hints and timers on every frame. Progress moves through a
 * StateMachine keyed by (event, state) pairs, and each Action handler sets the next state itself:
 * idle leads to boost selection or play, play to pause, tutorial or being swallowed, then to an
 * escape paid with pearls or a video, a fight, or the end and the game-over page. Gameplay figures
 * are written into the shared Stats singleton as field events arrive, and Destroy undoes Start.
 */
using System;
using System.Collections.Generic;
public class PageGame : Page {
    /// <summary>
    /// Plain int constants so they can be passed straight to StateMachine. nrOfStates is the count
    /// handed to its constructor, so a new state needs a value below it and the count raised to
    /// match.
    /// </summary>
    class GameStates {
        public const int Idle = 0;
        public const int Playing = 1;
        public const int Paused = 2;
        public const int Game_Over = 3;
        public const int In_Shark = 4;
        public const int Fighting = 5;
        public const int Done = 6;
        public const int Tutorial = 7;
        public const int Late_Tutorial = 8;
        public const int Select_Boosts = 9;
        public const int Shopping = 10;
        public const int Watch_Ad = 11;
        public const int Fade_Out = 12;        
        public const int nrOfStates = 13;
    }

    /// <summary>
    /// Event ids, kept like GameStates, with nrOfEvents as the count given to StateMachine. Done is
    /// reused in many states, and its effect depends on the state it arrives in (see the
    /// constructor's table).
    /// </summary>
    class GameEvents {
        public const int Done = 0;
        public const int Pause = 1;
        public const int Resume = 2;
        public const int Quit = 3;
        public const int Save = 4;
        public const int Save_Free = 5;
        public const int Cancel = 6;
        public const int Tutorial = 7;
        public const int Late_Tutorial = 8;
        public const int Game_Over = 9;
        public const int nrOfEvents = 10;
    }

    /// <summary>
    /// _escapeEnabled is decided once per swallowing in Action5 and decides whether HandleUpdate
    /// drains the escape timer at double speed with no button shown. _boostAvailable is set only in
    /// Start and sends Action1 into boost selection.
    /// </summary>
    private bool _escapeEnabled = false;
    private bool _boostAvailable = false;    

    private StateMachine _stateMachine;
    private Field _field;
    /// <summary>
    /// Whole meters, offsetX / METER. It changes only while the field is playing, and UpdateScore
    /// runs only when it changes.
    /// </summary>
    private uint _scoreDistance;
    /// <summary>
    /// _coinsCollected counts coin value that has finished its flight to the badge. _coinsDisplayed
    /// trails it and is stepped toward it every 0.1 s through _coinDisplayTimer, so the label
    /// counts up instead of jumping.
    /// </summary>
    private uint _coinsCollected;
    private uint _coinsDisplayed;
    private float _coinDisplayTimer;
    private FLabelShadow _labelScore;
    private string _distanceText;
    private SpeedMeter _speedMeter;
    private FButton _buttonPause;
    private FButton _buttonPlay;
    /// <summary>
    /// Time the head-start offer stays up. The first touch of the round forces it to zero.
    /// </summary>
    private TimedButton _buttonHeadStart;
    private float _buttonHeadStartTimer;
    private FSpacer _buttonEscapeContainer;
    private TimedButton _buttonEscape;
    private TimedButton _buttonEscapeVungle;
    private FButton _buttonSkip;
    /// <summary>
    /// Time left to decide while swallowed. When it runs out, HandleUpdate fires Done, which ends
    /// the round.
    /// </summary>
    private float _buttonEscapeTimer;
    private Progress _progressBar;
    /// <summary>
    /// Seconds until CheckProgressBar next looks for markers: 1 s after Start, then every 2 s.
    /// </summary>
    private float _checkProgressBarTimer;
    /// <summary>
    /// Score of the last global leaderboard marker placed. Zero means none yet, which lets the
    /// first one through.
    /// </summary>
    private long _lastGlobalScore;
    /// <summary>
    /// Counts down only in the active states. Reaching zero fires the Tutorial event once, since
    /// the timer then stays at or below zero.
    /// </summary>
    private float _tutorialTimer;
    private OnBoarder _onBoarder;
    /// <summary>
    /// These flags gate the per-frame checks that pop up the fly and float hints. Start sets them
    /// from the tutorial step and lifetime touch totals, and HandleUpdate clears them once enough
    /// touches happen in a round.
    /// </summary>
    private bool _checkForFlyOnBoarder = false;
    private bool _checkForFloatOnBoarder = false;
    private BoostSelector _boostSelector;
    /// <summary>
    /// One slot per active challenge index 0 to 2. A slot stays null when Challenges has no active
    /// challenge there, so every loop over the array checks for null.
    /// </summary>
    private ChallengeBadge[] _challengeBadges = new ChallengeBadge[3];
    private DailyChallengeMessage _dailyChallenge = null;
    /// <summary>
    /// The daily challenge is polled every 0.5 s while playing, until the remote time sync succeeds
    /// or fails or the player passes 125 m.
    /// </summary>
    private bool _checkForDailyChallengeStart = false;
    private float _checkForDailyChallengeTimer = 0.0f;
    
    private FSprite _coin;
    private FLabelShadow _labelCoins;    
    private FContainer _pearlContainer;        
    private FLabelShadow _labelPearls;        
    private FSprite _pearl;
    /// <summary>
    /// The pearl group slides in and out: _pearlDisplayProgress runs from 0 to 1 and maps x from
    /// _pearlDisplayX - 60 to _pearlDisplayX. _pearlDisplayTimer holds it out, and _pearlsDisplayed
    /// trails Stats.pearlsBalance, stepped every 0.1 s through _pearlCheckTimer.
    /// </summary>
    private float _pearlDisplayTimer;
    private float _pearlDisplayProgress;
    private float _pearlDisplayX;
    private uint _pearlsDisplayed;
    private float _pearlCheckTimer;
    
    /// <summary>
    /// Coins flying to the badge live in _coins. Finished ones move to _coinPool, and GetCoin
    /// reuses them, so a pickup does not allocate a new coin once the pool has some.
    /// </summary>
    private List<Coin> _coins = new List<Coin>();
    private List<Coin> _coinPool = new List<Coin>();

    /// <summary>
    /// Ink splats come from an ObjectPool whose factory builds a fresh Splat when the pool is
    /// empty. UpdateSplats returns faded splats with PutObject.
    /// </summary>
    private ObjectPool<Splat> _splats = new ObjectPool<Splat>(delegate() {
        return new Splat();
    });
    
    /// <summary>
    /// State of the full-screen flash. Each hit handler loads a preset into these fields.
    /// HandleUpdate advances _flashProgress from 0 to 1 at _flashSpeed per second and hides the
    /// sprite at 1. A new flash is ignored while one is running.
    /// </summary>
    private FSprite _flash;
    private bool _flashing;
    private float _flashProgress;
    private float _flashSpeed = 2;
    private bool _flashBlink;
    private float _flashBlinkTimer;
    private bool _flashOn;
    private float _flashAlpha = 0.5f;    
    private bool _flashDoCurve = false;
    
    private ThatsAllFolks _thatsAllFolks;
    /// <summary>
    /// True while the two tutorial atlases are loaded. Destroy and the tutorial resume actions
    /// check it, so each atlas is unloaded at most once.
    /// </summary>
    private bool _isTutorialAtlasLoaded = false;
    /// <summary>
    /// Set when the player has never visited hyperspace. The first hyperspace switch then shows
    /// tutorial step 5 and clears the flag.
    /// </summary>
    private bool _lateTutorialPossible = false;    
    /// <summary>
    /// Buoys added in Action1 for boost selection. Action11 fades them out and drops their button
    /// handlers.
    /// </summary>
    private List<BoostBuoy> _boostBuoys = new List<BoostBuoy>();
    
    /// <summary>
    /// Builds the (event, state) table. Each handler is registered for one event in one state and
    /// sets the next state itself. For example, Done in Idle runs Action1 (boost selection or
    /// play), Done in In_Shark runs Action8 (the round ends), and Done in Fighting runs Action7
    /// (back to play). The page begins in Idle, and Start fires Done to leave it.
    /// </summary>
    public PageGame() : base(PageTypes.GamePage) {
        _stateMachine = new StateMachine(GameStates.nrOfStates, GameEvents.nrOfEvents);
        _stateMachine.AddEventHandler(GameEvents.Done, GameStates.Idle, Action1);
        _stateMachine.AddEventHandler(GameEvents.Pause, GameStates.Playing, Action2);
        _stateMachine.AddEventHandler(GameEvents.Tutorial, GameStates.Playing, Action9);
        _stateMachine.AddEventHandler(GameEvents.Resume, GameStates.Paused, Action3);
        _stateMachine.AddEventHandler(GameEvents.Quit, GameStates.Paused, Action4);
        _stateMachine.AddEventHandler(GameEvents.Game_Over, GameStates.Playing, Action5);
        _stateMachine.AddEventHandler(GameEvents.Save, GameStates.In_Shark, Action6);
        _stateMachine.AddEventHandler(GameEvents.Done, GameStates.Fighting, Action7);
        _stateMachine.AddEventHandler(GameEvents.Done, GameStates.In_Shark, Action8);
        _stateMachine.AddEventHandler(GameEvents.Resume, GameStates.Tutorial, Action10);
        _stateMachine.AddEventHandler(GameEvents.Done, GameStates.Select_Boosts, Action11);
        _stateMachine.AddEventHandler(GameEvents.Done, GameStates.Shopping, Action12);
        _stateMachine.AddEventHandler(GameEvents.Done, GameStates.Done, Action13);
        _stateMachine.AddEventHandler(GameEvents.Late_Tutorial, GameStates.Playing, Action14);
        _stateMachine.AddEventHandler(GameEvents.Resume, GameStates.Late_Tutorial, Action15);
        _stateMachine.AddEventHandler(GameEvents.Save_Free, GameStates.In_Shark, Action16);
        _stateMachine.AddEventHandler(GameEvents.Done, GameStates.Watch_Ad, Action17);
        _stateMachine.AddEventHandler(GameEvents.Cancel, GameStates.Watch_Ad, Action18);
        _stateMachine.state = GameStates.Idle;
    }

    /// <summary>
    /// Sets up one round, and the order matters. The field must exist before the progress bar reads
    /// _field.shark and _field.section. The pause button must exist before its hit rect is widened.
    /// Stats must be reset before the Done event, so Action1 starts from a clean round.
    /// </summary>
    public override void Start() {
        Futile.atlasManager.LoadAtlas("Atlases/Background_Rest");
        Futile.atlasManager.LoadAtlas("Atlases/Background_Solid");
        
        // A player who has never reached hyperspace may still get the late tutorial, so the
        // tutorial atlases are loaded for that case as well.
        if (Stats.instance.hyperspaceVisitsTotal == 0 ) {
            _lateTutorialPossible = true;
        }
        if (Settings.instance.showTutorial == true || _lateTutorialPossible == true) {
            Futile.atlasManager.LoadAtlas("Atlases/Tutorial");
            Futile.atlasManager.LoadAtlas("Atlases/Tutorial2");
            _isTutorialAtlasLoaded = true;
        }
        _field = new Field();
        AddChild(_field);

        _field.CoinCollected += HandleCoinCollected;
        _field.PowerUpCollected += HandlePowerUpCollected;
        _field.GameOver += HandleGameOver;
        _field.NextSection += HandleNextSection;
        _field.OctopusHit += HandleOctopusHit;
        _field.FryHit += HandleFryHit;
        _field.JellyfishHit += HandleJellyfishHit;
        _field.BottleCollected += HandleBottleCollected;
        _field.SwitchHyperSpace += HandleSwitchHyperSpace;
        
        // Covers the whole screen and stays hidden until a hit handler starts a flash.
        _flash = new FSprite("Blank");        
        _flash.alpha = 0.75f; // 75%
        _flash.width = Futile.screen.width;
        _flash.height = Futile.screen.height;
        _flash.isVisible = false;
        _flashing = false;
        FishMain.stageGui.AddChild(_flash);

        // The distance label formats the localized DISTANCE string with the meters as its
        // argument. _distanceText is kept for UpdateScore to reuse.
        int distance = 0;
        _distanceText = TextManager.GetInstance().GetText("DISTANCE");
        _labelScore = new FLabelShadow("Font", string.Format(_distanceText, distance));
        _labelScore.anchorX = 0.0f;
        _labelScore.anchorY = 1.0f;
        _labelScore.x = -Futile.screen.halfWidth + Defines.GUI_SPACING;
        _labelScore.y = Futile.screen.halfHeight;
        FishMain.stageGui.AddChild(_labelScore);

        _speedMeter = new SpeedMeter();
        _speedMeter.x = _labelScore.x + Defines.GUI_SPACING;
        _speedMeter.x = -1000;
        _speedMeter.y = _labelScore.y - _speedMeter.height - _labelScore.height * 0.8f;
        FishMain.stageGui.AddChild(_speedMeter);
        
        // The coin badge sits below the distance label with the count label to its right. AddCoin
        // sends flying coins to the badge's centre.
        _coin = new FSprite("Coin_Badge");
        _coin.anchorX = 0.0f;
        _coin.anchorY = 0.0f;
        _coin.x = -Futile.screen.halfWidth + Defines.GUI_SPACING;
        _coin.y = _labelScore.y - _coin.height - _labelScore.height;
        FishMain.stageGui.AddChild(_coin);

        _labelCoins = new FLabelShadow("Font_Small", "x0");
        _labelCoins.anchorX = 0.0f;
        _labelCoins.anchorY = 0.0f;
        _labelCoins.x = _coin.x + _coin.width;
        _labelCoins.y = _coin.y;
        FishMain.stageGui.AddChild(_labelCoins);

        // The pearl icon and its count share one container, so the whole group slides horizontally
        // from _pearlDisplayX.
        _pearlContainer = new FContainer();
        _pearl = new FSprite("Pearl");
        _pearl.anchorX = 0.0f;
        _pearl.x = 0.0f;
        _pearlContainer.AddChild(_pearl);
        _labelPearls = new FLabelShadow("Font_Small", "x" + Stats.instance.pearlsBalance.ToString("#,##0"));
        _labelPearls.anchorX = 0.0f;
        _labelPearls.x = _pearl.width;
        _pearlContainer.AddChild(_labelPearls);
        FishMain.stageGui.AddChild(_pearlContainer);
        _pearlContainer.x = _coin.x - 2;
        _pearlContainer.y = _coin.y - _coin.height * 0.75f;

        // At tutorial step 4 the pearl group starts fully shown for 3 s. Otherwise it stays hidden
        // until pearls change or ShowGui runs.
        if (Stats.instance.currentTutorialStep == 4) {
            _pearlDisplayTimer = 3.0f;
            _pearlDisplayProgress = 1.0f;
        } else {
            _pearlDisplayTimer = 0.0f;
            _pearlDisplayProgress = 0.0f;
        }
        _pearlDisplayX = _pearlContainer.x;
        _pearlsDisplayed = Stats.instance.pearlsBalance;

        // The head-start offer appears only outside freemium builds, once tutorial step 4 is
        // reached, and when the coin balance is strictly above HEAD_START_PRICE.
        if (Defines.FREEMIUM == false && Stats.instance.coinsBalance > Defines.HEAD_START_PRICE && Stats.instance.currentTutorialStep == 4) {
            ShowButtonHeadStart();
        }
        // With any unlocked boost in a freemium build, the round opens with boost selection and
        // the pearl group is reset to hidden. ShowGui slides it in once selection ends.
        if (Defines.FREEMIUM && Boosts.instance.CountUnlockedBoosts() > 0) {
            _boostAvailable = true;
            _pearlDisplayTimer = 0.0f;
            _pearlDisplayProgress = 0.0f;
        }

        // With the tutorial on, the Tutorial event fires 0.3 s into play. Otherwise the swim hint
        // is shown, unless boost selection comes first.
        if (Settings.instance.showTutorial) {
            _tutorialTimer = 0.3f;
        } else {
            if (!_boostAvailable) {
                ShowOnBoarder(OnBoarderTypes.Message_Swim, 3.0f);
            }
        }
        if (Stats.instance.currentTutorialStep >= 1) {
            _checkForFlyOnBoarder = true;
        }
        if (Stats.instance.currentTutorialStep >= 2) {
            _checkForFloatOnBoarder = true;
        }

        // Polling starts only from DAILY_CHALLENGE_START_LEVEL. The remote time refresh is
        // requested here, so it may already be done when HandleUpdate first polls 0.5 s into play.
        if (Stats.instance.level >= Defines.DAILY_CHALLENGE_START_LEVEL) {
            _checkForDailyChallengeStart = true;
            _checkForDailyChallengeTimer = 0.5f;
            DailyChallenge.instance.RefreshRemoteTime();
        }
        
        // Hints stop for experienced players: 25 lifetime fly touches or 50 float touches switch
        // the checks off, whatever the tutorial step.
        _checkForFlyOnBoarder &= Stats.instance.touchesFlyTotal < 25;
        _checkForFloatOnBoarder &= Stats.instance.touchesFloatTotal < 50;

        // Challenge badges and the pause button share a horizontal spacer. It is anchored to the
        // top-right corner, inset by GUI_SPACING on both axes.
        FSpacer badgesAndPauseSpacer = new FSpacer(FSpacerType.Horizontal);
        badgesAndPauseSpacer.spacing = Defines.GUI_SPACING;

        for (int i = 0; i < _challengeBadges.Length; i++) {
            Challenge challenge = Challenges.instance.GetActiveChallenge(i);
            if (challenge != null) {
                _challengeBadges[i] = new ChallengeBadge(challenge, true);
                _challengeBadges[i].scale = 0.75f;
                badgesAndPauseSpacer.AddChild(_challengeBadges[i]);
            }
        }

        _buttonPause = new FButtonScale("Button_Pause", 10.0f);        
        badgesAndPauseSpacer.AddChild(_buttonPause);

        badgesAndPauseSpacer.UpdatePositions();
        badgesAndPauseSpacer.x = Futile.screen.halfWidth - badgesAndPauseSpacer.halfWidth - Defines.GUI_SPACING;
        badgesAndPauseSpacer.y = Futile.screen.halfHeight - badgesAndPauseSpacer.halfHeight - Defines.GUI_SPACING;
        FishMain.stageGui.AddChild(badgesAndPauseSpacer);

        // Widens the pause button's hit rect leftward by deltaW, so taps on the challenge badges
        // also pause. The left edge moves by deltaW and the width grows by the same amount, so the
        // right edge stays put. Example: a spacer 200 wide and a pause sprite 60 wide give deltaW
        // 170.
        float deltaW = badgesAndPauseSpacer.width - _buttonPause.sprite.width * 0.5f; // HACK
        _buttonPause.hitRect = new UnityEngine.Rect(_buttonPause.hitRect.x - deltaW, _buttonPause.hitRect.y, _buttonPause.hitRect.width + deltaW, _buttonPause.hitRect.height);

        _progressBar = new Progress();
        _progressBar.x = 0.0f;
        _progressBar.y = -Futile.screen.halfHeight + Defines.GUI_SPACING * 3.5f;
        FishMain.stageGui.AddChild(_progressBar);

        // First section marker. section is one past the field's current section index, and its
        // label meters are section * SECTION_SIZE / METER. HandleNextSection adds later markers
        // the same way.
        int section = (_field.section + 1);
        uint scoreMeters = (uint)(section * Defines.SECTION_SIZE / Defines.METER);
        _progressBar.AddMarker(ProgressMarkerTypes.Shark, _field.shark.fieldX, " ", null);
        _progressBar.AddMarker(ProgressMarkerTypes.Section_Even, section * Defines.SECTION_SIZE, string.Format(_distanceText, scoreMeters.ToString("#,##0")), null);
        _checkProgressBarTimer = 1.0f;

        // Subscribed here directly. StopListening and StartListening later remove it and add it
        // back around dialogs.
        _buttonPause.SignalRelease += HandlePauseButtonRelease;
        
        Stats.instance.ResetForNewGame();
        Stats.instance.gamesPlayed++;

        // Leaves Idle through Action1.
        _stateMachine.HandleEvent(GameEvents.Done);
        base.Start();
    }

    /// <summary>
    /// Unhooks what Start hooked, stops the button listeners, destroys the field and removes
    /// everything from the shared GUI stage, including any dialog still open. The background
    /// atlases are always unloaded. The tutorial atlases are unloaded only if still loaded, since
    /// Action10 or Action15 may have done it already.
    /// </summary>
    public override void Destroy() {
        _field.CoinCollected -= HandleCoinCollected;
        _field.PowerUpCollected -= HandlePowerUpCollected;
        _field.GameOver -= HandleGameOver;
        _field.NextSection -= HandleNextSection;
        _field.OctopusHit -= HandleOctopusHit;
        _field.FryHit -= HandleFryHit;
        _field.JellyfishHit -= HandleJellyfishHit;
        _field.BottleCollected -= HandleBottleCollected;

        StopListening();

        _field.Destroy();
        
        FishMain.stageGui.RemoveAllChildren();

        Futile.atlasManager.UnloadAtlas("Atlases/Background_Rest");
        Futile.atlasManager.UnloadAtlas("Atlases/Background_Solid");
        if (_isTutorialAtlasLoaded) {
            Futile.atlasManager.UnloadAtlas("Atlases/Tutorial");
            Futile.atlasManager.UnloadAtlas("Atlases/Tutorial2");
            _isTutorialAtlasLoaded = false;
        }
        base.Destroy();
    }

    /// <summary>
    /// Re-attaches the button handlers after a dialog closes. It must pair one to one with
    /// StopListening: C# events accept the same handler twice, so an extra call would make each
    /// press fire twice. Buttons that do not exist at that moment are skipped.
    /// </summary>
    private void StartListening() {
        _buttonPause.SignalRelease += HandlePauseButtonRelease;

        if (_buttonHeadStart != null) {
            _buttonHeadStart.SignalRelease += HandleHeadStartButtonRelease;
        }
        
        if (_buttonEscape != null) {
            _buttonEscape.SignalRelease += HandleEscapeButtonRelease;
        }
        if (_buttonEscapeVungle != null) {
            _buttonEscapeVungle.SignalRelease += HandleEscapeButtonRelease;
        }
        if (_buttonSkip != null) {
            _buttonSkip.SignalRelease += HandleSkipButtonRelease;
        }
    }

    /// <summary>
    /// Detaches the pause and offer buttons while a dialog is up, so presses behind it do nothing.
    /// Destroy also calls it.
    /// </summary>
    private void StopListening() {
        _buttonPause.SignalRelease -= HandlePauseButtonRelease;

        if (_buttonHeadStart != null) {
            _buttonHeadStart.SignalRelease -= HandleHeadStartButtonRelease;
        }

        if (_buttonEscape != null) {
            _buttonEscape.SignalRelease -= HandleEscapeButtonRelease;
        }
        if (_buttonEscapeVungle != null) {
            _buttonEscapeVungle.SignalRelease -= HandleEscapeButtonRelease;
        }        
        if (_buttonSkip != null) {
            _buttonSkip.SignalRelease -= HandleSkipButtonRelease;
        }
    }

    /// <summary>
    /// Runs on Done in Idle. With a boost available, it hides the HUD, puts the field into boost
    /// selection, lays out the buoys and waits in Select_Boosts for the play button. Otherwise
    /// boost selection ends at once and play starts.
    /// </summary>
    private void Action1() {
        if (_boostAvailable) {
            HideGui();
            _field.StartBoostSelect();
            // 6 boost buoys so far
            int nrOfBuoys = 6;
            float spacing = 65.0f;
            // Centres the buoys on the visible field: x0 = centre - (6 - 1) * 65 / 2 = centre -
            // 162.5. The six buoys therefore sit at centre -162.5, -97.5, -32.5, +32.5, +97.5 and
            // +162.5.
            float x0 = _field.visibleLeft + _field.visibleWidth * 0.5f - ((nrOfBuoys - 1) * spacing * 0.5f);
            _boostBuoys.Add(_field.AddBoostBuoy("extra_coins", x0 + spacing * 0));
            _boostBuoys.Add(_field.AddBoostBuoy("shark_time", x0 + spacing * 1));
            _boostBuoys.Add(_field.AddBoostBuoy("head_start", x0 + spacing * 2));
            _boostBuoys.Add(_field.AddBoostBuoy("turbo_power_ups", x0 + spacing * 3));
            _boostBuoys.Add(_field.AddBoostBuoy("shark_distance", x0 + spacing * 4));
            _boostBuoys.Add(_field.AddBoostBuoy("space_start", x0 + spacing * 5));

            // Buoys without a button get no handler. HandleBoostBuoyRelease reads the buoy back
            // from button.data.
            foreach (BoostBuoy buoy in _boostBuoys) {
                if (buoy.button != null) {
                    buoy.button.SignalRelease += HandleBoostBuoyRelease;
                }
            }

            ShowBoostSelector();
            ShowButtonPlay();
            Bank.instance.position = BankPositions.Lower_Right;
            Bank.instance.Show(false, 0.0f);

            _stateMachine.state = GameStates.Select_Boosts;
        } else {
            _field.EndBoostSelect(false);
            SoundPlayer.instance.PlayMusic("Game", Settings.instance.showTutorial ? 1.0f : 0.5f);
            _stateMachine.state = GameStates.Playing;
        }
    }

    /// <summary>
    /// Runs on Pause in Playing, fired by the pause button, the Escape key or the public Pause. It
    /// saves all three stores, detaches the button handlers and opens the pause dialog.
    /// HandlePauseDialogClosed then fires Resume or Quit.
    /// </summary>
    private void Action2() {
        Stats.instance.Save();
        Challenges.instance.Save();
        DailyChallenge.instance.Save();

        StopListening();

        Dialog dialog = new DialogPause();
        dialog.Show(DialogAnimations.GrowShrinkAlpha);
        dialog.DialogClosed += HandlePauseDialogClosed;
        FishMain.stageGui.AddChild(dialog);

        SoundPlayer.instance.Pause();
        _stateMachine.state = GameStates.Paused;
    }

    /// <summary>
    /// Resume from pause. If a daily challenge is synced and active and no message is on screen,
    /// its message is shown again. The message's Closed callback clears _dailyChallenge, so it can
    /// appear again later.
    /// </summary>
    private void Action3() {
        StartListening();
        if (Stats.instance.currentTutorialStep >= 4 && DailyChallenge.instance.syncState == DailyChallengeRemoteTimeState.Succes && DailyChallenge.instance.state == DailyChallengeState.Challenge_Active && _dailyChallenge == null) {
            _dailyChallenge = new DailyChallengeMessage();
            _dailyChallenge.Closed += DailyChallengeMessageClosed;
            _dailyChallenge.Show(0.0f, 2.5f);
            FishMain.stageGui.AddChild(_dailyChallenge);
        }
        SoundPlayer.instance.Resume();
        _stateMachine.state = GameStates.Playing;
    }

    /// <summary>
    /// Quit from pause: marks the round Done, zeroes this round's distance and the previous
    /// distance, saves and returns to the title page. Action13, which updates records and reports
    /// the score, does not run on this path.
    /// </summary>
    private void Action4() {
        _stateMachine.state = GameStates.Done;
        
        Stats.instance.distanceGame = 0;
        Stats.instance.previousDistance = 0;
        Stats.instance.Save();
        FishMain.instance.GoToPage(PageTypes.TitlePage);
    }

    /// <summary>
    /// Game_Over while Playing means the fry has been swallowed. Escape is offered only for the
    /// first three escapes of a round, and only to players who have ever collected a pearl or have
    /// the Escape1 challenge in progress. Without the offer, HandleUpdate drains ESCAPE_TIME at
    /// double speed and then fires Done.
    /// </summary>
    private void Action5() {
        int pearlPrice = CalcEscapePrice();
        if (Stats.instance.escapesUsedGame < 3) {            
            _escapeEnabled = (Stats.instance.pearlsTotal > 0 || Challenges.instance.GetInProgressChallenge("Escape1") != null);
        } else {            
            _escapeEnabled = false;
        }

        Go.to(_progressBar, 0.3f, new TweenConfig().floatProp("alpha", 0));
        if (_escapeEnabled) {
            ShowButtonEscape(pearlPrice);
        } else {
            _buttonEscapeTimer = Defines.ESCAPE_TIME;
        }
        SoundPlayer.instance.PauseMusic();        
        _stateMachine.state = GameStates.In_Shark;
    }

    /// <summary>
    /// Pearl escape. If the balance covers CalcEscapePrice, the pearls are spent, the escape
    /// counters rise (which raises the next price) and the shark lets go, moving to Fighting.
    /// Otherwise the bank opens in pearl-only mode and the round waits in Shopping. HandleUpdate
    /// fires Done when the bank closes, and Action12 retries the purchase.
    /// </summary>
    private void Action6() {
        uint pearlPrice = (uint)CalcEscapePrice();

        if (Stats.instance.pearlsBalance >= pearlPrice) {
            Stats.instance.pearlsBalance -= pearlPrice;
            Stats.instance.pearlsSpend += pearlPrice;
            Stats.instance.escapesUsedGame++;
            Stats.instance.escapesUsedTotal++;
            Stats.instance.Save();
            RemoveButtonEscape();
            _field.shark.EscapeUsed();            
            _stateMachine.state = GameStates.Fighting;
        } else {
            // open gem store
            Dialog dialog = Bank.instance.OpenBankDialog(TextManager.GetInstance().GetText("NOT_ENOUGH_PEARLS_TO_ESCAPE"), BankMode.Pearls_Only);
            dialog.DialogClosed += HandleBankDialogClosed;
            _stateMachine.state = GameStates.Shopping;            
        }
    }

    /// <summary>
    /// Done in Fighting, fired once the shark is knocked out. The field returns to normal play, and
    /// the music and the progress bar come back.
    /// </summary>
    private void Action7() {
        _field.EscapeUsed();
        SoundPlayer.instance.ResumeMusic();
        Go.to(_progressBar, 0.3f, new TweenConfig().floatProp("alpha", 1));
        UnityEngine.Debug.Log("GameStates.Playing " + _field.state + " " + _field.fry.state + " " + _field.shark.state);
        _stateMachine.state = GameStates.Playing;
    }

    /// <summary>
    /// Done in In_Shark, meaning no escape was taken or time ran out. HandleUpdate keeps this
    /// overlay on the shark and moves to the game-over page when the overlay finishes.
    /// </summary>
    private void Action8() {
        _thatsAllFolks = new ThatsAllFolks(UnityEngine.Color.black);        
        FishMain.stageGui.AddChild(_thatsAllFolks);
        _stateMachine.state = GameStates.Done;
    }

    /// <summary>
    /// Opens the tutorial dialog for the current tutorial step and pauses the sound. Closing it
    /// fires Resume, which Action10 handles.
    /// </summary>
    private void Action9() {
        StopListening();
        if (Settings.instance.showTutorial) {
            Dialog dialog = new DialogTutorial(Stats.instance.currentTutorialStep);
            dialog.Show(DialogAnimations.GrowShrinkAlpha);
            dialog.DialogClosed += HandleTutorialDialogClosed;
            FishMain.stageGui.AddChild(dialog);
        }
        SoundPlayer.instance.Pause();
        _stateMachine.state = GameStates.Tutorial;
    }

    /// <summary>
    /// Back from the tutorial. The swim hint is shown while the tutorial is unfinished (step below
    /// 4). The tutorial atlases are unloaded now, unless the late hyperspace tutorial may still
    /// need them.
    /// </summary>
    private void Action10() {        
        StartListening();
        if (Stats.instance.currentTutorialStep < 4) {
            ShowOnBoarder(OnBoarderTypes.Message_Swim, 3.0f);
        }
        SoundPlayer.instance.Resume();
        _stateMachine.state = GameStates.Playing;
        
        if (_isTutorialAtlasLoaded && _lateTutorialPossible == false) {
            Futile.atlasManager.UnloadAtlas("Atlases/Tutorial");
            Futile.atlasManager.UnloadAtlas("Atlases/Tutorial2");
            _isTutorialAtlasLoaded = false;
        }        
    }

    /// <summary>
    /// Play pressed during boost selection, after HandlePlayButtonRelease has paid. The buoys fade
    /// after 0.5 s and stop reacting. Defines.Setup() runs after the active boosts are settled,
    /// then the field leaves selection, the bank hides and the HUD fades back. With the tutorial
    /// on, the Tutorial event fires 1.75 s later.
    /// </summary>
    private void Action11() {
        foreach (BoostBuoy buoy in _boostBuoys) {
            if (buoy.button != null) {    
                Go.to(buoy, 0.3f, new TweenConfig().setDelay(0.5f).floatProp("alpha", 0));
                buoy.button.SignalRelease -= HandleBoostBuoyRelease;
            }
        }        

        Defines.Setup();

        _field.EndBoostSelect(true);
        
        Bank.instance.Hide(0.0f);
        ShowGui();
        if (Settings.instance.showTutorial) {
            _tutorialTimer = 1.75f;
        }
        SoundPlayer.instance.PlayMusic("Game", Settings.instance.showTutorial ? 2.0f : 0.5f);
        _stateMachine.state = GameStates.Playing;        
    }

    /// <summary>
    /// The bank closed after Action6 sent the player shopping. If the balance now covers the
    /// escape, it is bought with the same steps as Action6. Otherwise the round returns to
    /// In_Shark, and the countdown resumes from the time left when the bank opened, since Shopping
    /// does not drain it.
    /// </summary>
    private void Action12() {
        uint pearlPrice = (uint)CalcEscapePrice();

        if (Stats.instance.pearlsBalance >= pearlPrice) {
            Stats.instance.pearlsBalance -= pearlPrice;
            Stats.instance.pearlsSpend += pearlPrice;
            Stats.instance.escapesUsedGame++;
            Stats.instance.escapesUsedTotal++;
            Stats.instance.Save();
            RemoveButtonEscape();
            _field.shark.EscapeUsed();
            _stateMachine.state = GameStates.Fighting;
        } else {            
            _stateMachine.state = GameStates.In_Shark;
        }
    }
    
    /// <summary>
    /// Done in Done, fired once the overlay has finished. Records and the average are updated from
    /// this round's stats before saving, the distance goes to the leaderboard, and the state
    /// becomes Fade_Out, which HandleUpdate treats as inactive.
    /// </summary>
    private void Action13() {
        Stats.instance.UpdateRecords();
        Stats.instance.UpdateAverage();
        Stats.instance.Save();
        ScoresAndAchievementsManager.instance.ReportScore(_scoreDistance, Leaderboards.Best_Distance);
        Challenges.instance.Save();
        DailyChallenge.instance.Save();        
        _stateMachine.state = GameStates.Fade_Out;
    }

    /// <summary>
    /// Late tutorial on the first hyperspace switch. Dialog step 5 is shown and
    /// _lateTutorialPossible is cleared, so it appears only once and Action15 can unload the
    /// atlases.
    /// </summary>
    private void Action14() {
        StopListening();

        Dialog dialog = new DialogTutorial(5);
        dialog.Show(DialogAnimations.GrowShrinkAlpha);
        dialog.DialogClosed += HandleTutorialDialogClosed;
        FishMain.stageGui.AddChild(dialog);
        _lateTutorialPossible = false;

        SoundPlayer.instance.Pause();
        _stateMachine.state = GameStates.Late_Tutorial;
    }

    /// <summary>
    /// Back from the late tutorial, with the same steps as Action10.
    /// </summary>
    private void Action15() {
        StartListening();
        if (Stats.instance.currentTutorialStep < 4) {
            ShowOnBoarder(OnBoarderTypes.Message_Swim, 3.0f);
        }
        SoundPlayer.instance.Resume();
        _stateMachine.state = GameStates.Playing;

        if (_isTutorialAtlasLoaded && _lateTutorialPossible == false) {
            Futile.atlasManager.UnloadAtlas("Atlases/Tutorial");
            Futile.atlasManager.UnloadAtlas("Atlases/Tutorial2");
            _isTutorialAtlasLoaded = false;
        }
    }
    
    /// <summary>
    /// Free escape by video. Both branches move to Watch_Ad. If a video is available and today's
    /// count is under MAX_DAILY_VIDEO_ADS, a yes/no dialog offers it. Otherwise an OK dialog says
    /// there is no offer, and closing it fires Cancel.
    /// </summary>
    private void Action16() {
        if (VideoAdManager.instance.IsVideoAvailable() && Stats.instance.videoAdsWatchedToday < Defines.MAX_DAILY_VIDEO_ADS) {
            Dialog dialog = new DialogYesNo(
                TextManager.GetInstance().GetText("WATCH_A_VIDEO_HEADER"), 
                TextManager.GetInstance().GetText("WATCH_A_VIDEO_TEXT"),
                TextManager.GetInstance().GetText("OK"),
                TextManager.GetInstance().GetText("CANCEL")
            );
            dialog.Show(DialogAnimations.GrowShrinkAlpha);
            dialog.DialogClosed += HandleVideoAdDialogClosed;
            FishMain.stageGui.AddChild(dialog);
            _stateMachine.state = GameStates.Watch_Ad;
        } else {
            Dialog dialog = new DialogOk(
                TextManager.GetInstance().GetText("NO_FREE_OFFERS_HEADER"),
                TextManager.GetInstance().GetText("NO_FREE_OFFERS_TEXT")      
            );
            dialog.Show(DialogAnimations.GrowShrinkAlpha);
            dialog.DialogClosed += HandleNoFreeOffersDialogClosed;
            FishMain.stageGui.AddChild(dialog);
            _stateMachine.state = GameStates.Watch_Ad;
        }
    }

    /// <summary>
    /// Video watched. The escape is counted like a paid one, so the pearl price of a later escape
    /// rises too, but no pearls are taken.
    /// </summary>
    private void Action17() {
        Stats.instance.escapesUsedGame++; 
        Stats.instance.escapesUsedTotal++; 
        Stats.instance.Save();
        RemoveButtonEscape();
        _field.shark.EscapeUsed();
        _stateMachine.state = GameStates.Fighting;
    }

    /// <summary>
    /// Video declined or unavailable. Back to In_Shark with the escape buttons still up.
    /// </summary>
    private void Action18() {
        _stateMachine.state = GameStates.In_Shark;
    }

    /// <summary>
    /// Closed callback of the message. Clearing the field lets Action3, HandleBottleCollected and
    /// the start poll create a new one.
    /// </summary>
    public void DailyChallengeMessageClosed() {
        _dailyChallenge = null;
    }
    
    /// <summary>
    /// Takes the last pooled coin if there is one, else a new coin. Reset runs either way, so
    /// nothing from an earlier flight carries over.
    /// </summary>
    private Coin GetCoin() {
        Coin coin = null;
        if (_coinPool.Count > 0) {
            coin = _coinPool.GetLastObject();
            _coinPool.Remove(coin);
        } else {            
            coin = new Coin();
        }
        coin.Reset();
        return coin;
    }

    /// <summary>
    /// The price is 1 for the first escape, then 2 to the power of escapes used, minus
    /// ESCAPE_DISCOUNT, and never below 1. With none used: 1, one used: 2, two used: 4. If
    /// ESCAPE_DISCOUNT were 1, these would become 1, 1 and 3. Action5 allows at most three escapes
    /// per round, so the power never exceeds 4.
    /// </summary>
    private int CalcEscapePrice() {
        int price = 1;
        if (Stats.instance.escapesUsedGame > 0) {
            price = (int)Math.Pow(2, Stats.instance.escapesUsedGame);    
        }
        price -= Defines.ESCAPE_DISCOUNT;         
        price = Math.Max(1, price);
        return price; 
    }

    /// <summary>
    /// Spawns a coin that flies from a field position to the coin badge. coinValue is capped at 3
    /// and picks the sprite, while fakeValue keeps the full amount that UpdateCoins adds to the
    /// counter when the coin lands. Example: value 5 gives coinValue 3 and sprite Collect_Coin_2,
    /// and adds 5 on arrival. The initial velocity has length force and points from the spawn point
    /// toward (sourceX, sourceY).
    /// </summary>
    private Coin AddCoin(float fieldX, float fieldY, float sourceX, float sourceY, float force, uint value) {
        Coin coin = GetCoin();
        coin.coinValue = Math.Min(3, value);
        coin.fakeValue = value;
        switch (coin.coinValue) {
            case 2:
            coin.SetElementByName("Collect_Coin_1");
            break;
            
            case 3:
            coin.SetElementByName("Collect_Coin_2");            
            break;

            default:
            coin.SetElementByName("Collect_Coin_0");
            break;
        }

        // The coin lives on the GUI stage, so its start position is converted from field space to
        // screen space.
        coin.x = calcScreenX(fieldX);
        coin.y = calcScreenY(fieldY);
        coin.destX = _coin.x + _coin.width * 0.5f;
        coin.destY = _coin.y + _coin.height * 0.5f;
        coin.scale = _field.scale;
        coin.scaleDest = _coin.scale;

        UnityEngine.Vector2 velocity = new UnityEngine.Vector2(sourceX - fieldX, sourceY - fieldY);
        velocity = velocity.normalized;
        velocity *= force;
        coin.velocity = velocity;

        coin.speed = NMRandom.Range(0.9f, 1.1f);
        coin.state = CoinStates.CoinState_Collecting;
        _coins.Add(coin);
        FishMain.stageGui.AddChild(coin);

        return coin;
    }

    /// <summary>
    /// Walks the list backwards, so removing a finished coin does not skip the next one. A finished
    /// coin returns to the pool, leaves the stage and starts its trail's removal before dropping
    /// it. Only then is its fakeValue added to _coinsCollected, so the counter grows when coins
    /// land, not when they are picked up.
    /// </summary>
    private void UpdateCoins(float time) {
        for (int i = _coins.Count - 1; i >= 0; i--) {
            Coin coin = _coins[i];
            coin.Update(time, 0, 0);
            if (coin.trail != null) {
                coin.trail.AddPoint(coin.x, coin.y);
            }

            if (coin.obsolete) {
                _coinPool.Add(coin);
                _coins.Remove(coin);
                coin.RemoveFromContainer();
                if (coin.trail != null) {
                    coin.trail.StartRemove();
                    coin.trail = null;
                }
                _coinsCollected += coin.fakeValue;
            }
        }
    }

    /// <summary>
    /// The newest three splats fade at normal speed and older ones at four times speed. While the
    /// fry is eaten, all of them fade at four times speed, since &amp;&amp; binds tighter than ||
    /// and the eaten test stands alone. Example: with 5 splats, indices 0 and 1 are fast. Fully
    /// faded splats go back to the pool.
    /// </summary>
    private void UpdateSplats(float time) {
        int splatCount = _splats.objects.Count;
        for (int i = splatCount - 1; i >= 0; i--) {
            Splat splat = _splats.objects[i];
            if (splatCount > 2 && i < splatCount - 3 || _field.fry.state == FishStates.Eaten) {
                splat.Update(time * 4);
            } else {
                splat.Update(time);    
            }            
            if (splat.alpha <= 0) {
                splat.RemoveFromContainer();
                _splats.PutObject(splat);
            }
        }
    }

    /// <summary>
    /// Runs when the whole-meter distance changes. The gain since the last call, diff, is credited
    /// to exactly one movement mode, chosen in this order: water time, then air time, then space
    /// time, else hyperspace. That mode's streak grows, the others reset, and game and all-time
    /// streak records rise when beaten. Example: 3 m gained in the air add 3 to the fly and
    /// not-swim streaks and zero the swim streak. Nothing runs unless the distance grew, so the
    /// unsigned subtraction cannot wrap.
    /// </summary>
    private void UpdateScore() {
        _labelScore.text = string.Format(_distanceText, _scoreDistance.ToString("#,##0"));
        uint prevDist = Stats.instance.distanceGame;
        Stats.instance.distanceGame = _scoreDistance;

        if (Stats.instance.distanceGame > prevDist) {            
            uint diff = Stats.instance.distanceGame - prevDist;

            if (_field.fry.waterTime > 0) {
                Stats.instance.distanceSwimGame += diff;

                Stats.instance.distanceSwimStreak += diff;
                Stats.instance.distanceFlyStreak = 0;
                Stats.instance.distanceFloatStreak = 0;
                Stats.instance.distanceHyperSpaceStreak = 0;                
                Stats.instance.distanceNotSwimStreak = 0;
                if (Stats.instance.distanceSwimStreak > Stats.instance.distanceSwimStreakGameRecord) {
                    Stats.instance.distanceSwimStreakGameRecord = Stats.instance.distanceSwimStreak;
                }

                if (Stats.instance.distanceSwimStreak > Stats.instance.distanceSwimStreakRecord) {
                    Stats.instance.distanceSwimStreakRecord = Stats.instance.distanceSwimStreak;
                }
                // The shadow and the turbo and nitro swim streaks are tracked only in this
                // swimming branch.
                if (_field.fishShadowAlpha > 0.0f) {                    
                    Stats.instance.distanceShadowCastStreak += diff;
                    Stats.instance.distanceShadowCastTotal += diff;
                } else {                    
                    Stats.instance.distanceShadowCastStreak = 0;
                }
                if (_field.fry.isTurboActive && !_field.fry.isNitroActive) {
                    Stats.instance.distanceTurboSwimStreak += diff;
                } else {
                    Stats.instance.distanceTurboSwimStreak = 0;
                }
                if (_field.fry.isNitroActive) {
                    Stats.instance.distanceNitroSwimStreak += diff;
                } else {
                    Stats.instance.distanceNitroSwimStreak = 0;
                }

                Stats.instance.distanceSwimTotal += diff;
            } else if (_field.fry.airTime > 0) {
                Stats.instance.distanceFlyGame += diff;

                Stats.instance.distanceSwimStreak = 0;
                Stats.instance.distanceFlyStreak += diff;
                Stats.instance.distanceFloatStreak = 0;
                Stats.instance.distanceHyperSpaceStreak = 0;
                Stats.instance.distanceNotSwimStreak += diff;
                Stats.instance.distanceTurboSwimStreak = 0;
                Stats.instance.distanceNitroSwimStreak = 0;
                if (Stats.instance.distanceFlyStreak > Stats.instance.distanceFlyStreakGameRecord) {
                    Stats.instance.distanceFlyStreakGameRecord = Stats.instance.distanceFlyStreak;
                }
                if (Stats.instance.distanceNotSwimStreak > Stats.instance.distanceNotSwimStreakGameRecord) {
                    Stats.instance.distanceNotSwimStreakGameRecord = Stats.instance.distanceNotSwimStreak;
                }
                

                if (Stats.instance.distanceFlyStreak > Stats.instance.distanceFlyStreakRecord) {
                    Stats.instance.distanceFlyStreakRecord = Stats.instance.distanceFlyStreak;
                }
                if (Stats.instance.distanceNotSwimStreak > Stats.instance.distanceNotSwimStreakRecord) {
                    Stats.instance.distanceNotSwimStreakRecord = Stats.instance.distanceNotSwimStreak;
                }
                Stats.instance.distanceFlyTotal += diff;
            } else if (_field.fry.spaceTime > 0) {
                Stats.instance.distanceFloatGame += diff;

                Stats.instance.distanceSwimStreak = 0;
                Stats.instance.distanceFlyStreak = 0;
                Stats.instance.distanceFloatStreak += diff;
                Stats.instance.distanceHyperSpaceStreak = 0;
                Stats.instance.distanceNotSwimStreak += diff;
                
                if (Stats.instance.distanceFloatStreak > Stats.instance.distanceFloatStreakGameRecord) {
                    Stats.instance.distanceFloatStreakGameRecord = Stats.instance.distanceFloatStreak;
                }
                if (Stats.instance.distanceNotSwimStreak > Stats.instance.distanceNotSwimStreakGameRecord) {
                    Stats.instance.distanceNotSwimStreakGameRecord = Stats.instance.distanceNotSwimStreak;
                }

                if (Stats.instance.distanceFloatStreak > Stats.instance.distanceFloatStreakRecord) {
                    Stats.instance.distanceFloatStreakRecord = Stats.instance.distanceFloatStreak;
                }
                if (Stats.instance.distanceNotSwimStreak > Stats.instance.distanceNotSwimStreakRecord) {
                    Stats.instance.distanceNotSwimStreakRecord = Stats.instance.distanceNotSwimStreak;
                }
                
                Stats.instance.distanceFloatTotal += diff; 
            } else {                
                Stats.instance.distanceHyperSpaceGame += diff;

                Stats.instance.distanceSwimStreak = 0;
                Stats.instance.distanceFlyStreak = 0;                
                Stats.instance.distanceFloatStreak = 0;
                Stats.instance.distanceHyperSpaceStreak += diff;
                Stats.instance.distanceNotSwimStreak += diff;

                if (Stats.instance.distanceHyperSpaceStreak > Stats.instance.distanceHyperSpaceStreakGameRecord) {
                    Stats.instance.distanceHyperSpaceStreakGameRecord = Stats.instance.distanceHyperSpaceStreak;
                }

                if (Stats.instance.distanceNotSwimStreak > Stats.instance.distanceNotSwimStreakGameRecord) {
                    Stats.instance.distanceNotSwimStreakGameRecord = Stats.instance.distanceNotSwimStreak;
                }

                if (Stats.instance.distanceHyperSpaceStreak > Stats.instance.distanceHyperSpaceStreakRecord) {
                    Stats.instance.distanceHyperSpaceStreakRecord = Stats.instance.distanceHyperSpaceStreak;
                }

                if (Stats.instance.distanceNotSwimStreak > Stats.instance.distanceNotSwimStreakRecord) {
                    Stats.instance.distanceNotSwimStreakRecord = Stats.instance.distanceNotSwimStreak;
                }

                Stats.instance.distanceHyperSpaceTotal += diff;
            }
            // The shield, turbo and nitro streaks count whatever the movement mode. Turbo counts
            // only while nitro is off, so the two never grow together.
            if (_field.fry.shieldTime > 0) {
                Stats.instance.distanceShieldStreak += diff;
            } else {
                Stats.instance.distanceShieldStreak = 0;
            }
            if (_field.fry.isTurboActive && !_field.fry.isNitroActive) {
                Stats.instance.distanceTurboStreak += diff;
                Stats.instance.distanceTurboTotal += diff;
            } else {
                Stats.instance.distanceTurboStreak = 0;
            }
            if (_field.fry.isNitroActive) {
                Stats.instance.distanceNitroStreak += diff;
                Stats.instance.distanceNitroTotal += diff;
            } else {
                Stats.instance.distanceNitroStreak = 0;
            }
        }
    }

    /// <summary>
    /// Field to GUI coordinates: subtract the scroll offset, multiply by the field scale, then add
    /// the field's screen position. Example: offsetX 1000, scale 0.5, field x -200 and fieldX 1400
    /// give (1400 - 1000) * 0.5 - 200 = 0.
    /// </summary>
    private float calcScreenX(float fieldX) {
        return (fieldX - _field.offsetX) * _field.scale + _field.x;
    }

    private float calcScreenY(float fieldY) {
        return (fieldY - _field.offsetY) * _field.scale + _field.y;
    }

    /// <summary>
    /// A target earns a marker only when it lies 25 to 100 m ahead of the current distance. Example
    /// at 300 m: 350 is in range, but 320 (20 ahead) and 450 (150 ahead) are not. Zero or negative
    /// means there is no such target, so nothing is shown.
    /// </summary>
    private bool IsRecordInRange(float distance) {
        if (distance <= 0.0f) {
            return false;
        }
        float meters = _field.offsetX / Defines.METER;
        if (distance - meters < 25.0f) {
            return false;
        }
        if (distance - meters > 100.0f) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Runs every 2 s. Each marker kind is added only when that kind is absent from the bar, so new
    /// ones wait until the old ones are gone. The record group can add several at once (best,
    /// today's best, previous round and average, each only if in range), and each one also places a
    /// score marker in the field.
    /// </summary>
    private void CheckProgressBar() {
        if (!_progressBar.HasMarkerOfType(ProgressMarkerTypes.Record)) {
            if (IsRecordInRange(Stats.instance.distanceRecord)) {
                _progressBar.AddMarker(ProgressMarkerTypes.Record, Stats.instance.distanceRecord * Defines.METER, TextManager.GetInstance().GetText("NEW_RECORD"), null);
                _field.AddScoreMarker(Stats.instance.distanceRecord * Defines.METER);
            }
            if (IsRecordInRange(Stats.instance.distanceDailyRecord)) {
                _progressBar.AddMarker(ProgressMarkerTypes.Record, Stats.instance.distanceDailyRecord * Defines.METER, TextManager.GetInstance().GetText("TODAYS_RECORD"), null);
                _field.AddScoreMarker(Stats.instance.distanceDailyRecord * Defines.METER);
            }
            if (IsRecordInRange(Stats.instance.previousDistance)) {
                _progressBar.AddMarker(ProgressMarkerTypes.Record, Stats.instance.previousDistance * Defines.METER, TextManager.GetInstance().GetText("PREVIOUS_SCORE"), null);
                _field.AddScoreMarker(Stats.instance.previousDistance * Defines.METER);
            }
            if (IsRecordInRange((uint)Stats.instance.distanceAverage)) {
                _progressBar.AddMarker(ProgressMarkerTypes.Record, (uint)(Stats.instance.distanceAverage * Defines.METER), TextManager.GetInstance().GetText("AVERAGE_SCORE"), null);
                _field.AddScoreMarker((uint)(Stats.instance.distanceAverage * Defines.METER));
            }
        }
        // Looks for leaderboard scores 25 to 125 m ahead. Friends' scores are always shown. Global
        // scores are shown only for the first one or when more than 200 beyond the last global
        // shown: after 500, a score of 650 is skipped and 750 is shown.
        if (!_progressBar.HasMarkerOfType(ProgressMarkerTypes.Score)) {
            int min = (int)_scoreDistance + 25;
            int max = min + 100;
            Score score = ScoresAndAchievementsManager.instance.GetScoreInRange(Leaderboards.Best_Distance, min, max);
            if (score != null) {
                if (score.scope == LeaderboardPlayerScopes.Friends) {
                    _progressBar.AddMarker(ProgressMarkerTypes.Score, score.score * Defines.METER, score.alias + ", #" + score.rank + " " + TextManager.GetInstance().GetText("FRIENDS"), score.playerId);
                } else {
                    // Bias it so that it shows up every 200 ahead of the player
                    if (_lastGlobalScore == 0 || score.score - _lastGlobalScore > 200) {
                        _progressBar.AddMarker(ProgressMarkerTypes.Score, score.score * Defines.METER, score.alias + ", #" + score.rank + " " + TextManager.GetInstance().GetText("GLOBAL"), score.playerId);
                        _lastGlobalScore = score.score;
                    }
                }
            }
        }
        // A bottle marker is added at the bottle's field x whenever the field has a bottle and the
        // bar has no bottle marker.
        if (!_progressBar.HasMarkerOfType(ProgressMarkerTypes.Bottle)) {
            if (_field.bottle != null) {
                _progressBar.AddMarker(ProgressMarkerTypes.Bottle, _field.bottle.fieldX, " ", null);    
            }
        }
        _checkProgressBarTimer = 2.0f;
    }

    /// <summary>
    /// Blanks the HUD instantly for boost selection. ShowGui fades it back.
    /// </summary>
    private void HideGui() {
        _labelScore.alpha = 0.0f;
        _labelCoins.alpha = 0.0f;
        _coin.alpha = 0.0f;
        _labelPearls.alpha = 0.0f;
        _pearl.alpha = 0.0f;        
        for (int i = 0; i < _challengeBadges.Length; i++) {
            if (_challengeBadges[i] != null) {
                _challengeBadges[i].alpha = 0.0f;
            }
        }
        _buttonPause.alpha = 0.0f;
    }

    /// <summary>
    /// Fades each HUD element back over 0.3 s after a 1 s delay, and slides the pearl group in for
    /// 3 s.
    /// </summary>
    private void ShowGui() {
        Go.to(_labelScore, 0.3f, new TweenConfig().setDelay(1.0f).floatProp("alpha", 1));
        Go.to(_labelCoins, 0.3f, new TweenConfig().setDelay(1.0f).floatProp("alpha", 1));
        Go.to(_coin, 0.3f, new TweenConfig().setDelay(1.0f).floatProp("alpha", 1));
        Go.to(_labelPearls, 0.3f, new TweenConfig().setDelay(1.0f).floatProp("alpha", 1));
        Go.to(_pearl, 0.3f, new TweenConfig().setDelay(1.0f).floatProp("alpha", 1));
        for (int i = 0; i < _challengeBadges.Length; i++) {
            if (_challengeBadges[i] != null) {
                Go.to(_challengeBadges[i], 0.3f, new TweenConfig().setDelay(1.0f).floatProp("alpha", 1));
            }
        }
        Go.to(_buttonPause, 0.3f, new TweenConfig().setDelay(1.0f).floatProp("alpha", 1));

        _pearlDisplayTimer = 3.0f;
        _pearlDisplayProgress = 1.0f;
    }

    /// <summary>
    /// Fills active boost slots, in boost index order, with unlocked boosts that still have a free
    /// amount. It stops at three active boosts and skips those already active. The selector
    /// refreshes and a sound plays only if something was added.
    /// </summary>
    private void AutoSelectBoosts() {
        bool updated = false;
        for (int i = 0; i < Boosts.instance.GetBoostCount(); i++) {
            Boost boost = Boosts.instance.GetBoost(i);
            if (boost != null && boost.unlocked && boost.freeAvailableAmount > 0 && Settings.instance.activeBoosts.Count < 3 && !Settings.instance.activeBoosts.Contains(boost.boostId)) {
                Settings.instance.activeBoosts.Add(boost.boostId);
                updated = true;
            }
        }
        if (updated) {
            _boostSelector.UpdateSlots();
            SoundPlayer.instance.PlaySound("Button");
        }
    }

    private void ShowBoostSelector() {
        _boostSelector = new BoostSelector();

        _boostSelector.y = Futile.screen.halfHeight * 0.55f;
        FishMain.stageGui.AddChild(_boostSelector);
    }

    /// <summary>
    /// Fades the selector and shrinks it to half scale after 0.25 s, and the tween removes it when
    /// done. The field is cleared at once, so later code sees no selector.
    /// </summary>
    private void RemoveBoostSelector() {
        TweenConfig config = new TweenConfig()
            .setDelay(0.25f)
            .floatProp("alpha", 0)           
            .floatProp("scale", 0.5f, false)            
            .setEaseType(EaseType.BackIn)
            .removeWhenComplete();

        Go.to(_boostSelector, 0.3f, config);
        _boostSelector = null;
    }

    /// <summary>
    /// Only one hint at a time, so a second request is dropped. Players whose best is under 350 get
    /// the swim demo instead of the swim message, after 0.1 s. The hint is given the fry and fades
    /// in after the delay.
    /// </summary>
    private void ShowOnBoarder(OnBoarderTypes type, float delay = 3.0f) {
        if (_onBoarder != null) {
            return;
        }

        OnBoarderTypes realType = type;
        if (Stats.instance.distanceRecord < 350 && type == OnBoarderTypes.Message_Swim) {
            realType = OnBoarderTypes.Demo_Swim;
            delay = 0.1f;
        }

        _onBoarder = new OnBoarder(realType);

        _onBoarder.fry = _field.fry;
        _onBoarder.alpha = 0.0f;
        _onBoarder.y = Futile.screen.halfHeight * 0.6f;
        Go.to(_onBoarder, 0.3f, new TweenConfig().setDelay(delay).floatProp("alpha", 1));
        FishMain.stageGui.AddChild(_onBoarder);
    }

    /// <summary>
    /// Requires a hint to be present. A visible hint shrinks away after 0.5 s and removes itself
    /// when the tween ends, while one that is still invisible is removed at once. The field is
    /// cleared in both cases, so ShowOnBoarder can add a new hint straight away.
    /// </summary>
    private void RemoveOnBoarder() {
        if (_onBoarder.alpha > 0.0f) {
            TweenConfig config = new TweenConfig()
               .setDelay(0.5f)
               .floatProp("scale", 0.0f, false)
               .setEaseType(EaseType.BackIn)
               .removeWhenComplete();
            Go.to(_onBoarder, 0.3f, config);
            _onBoarder = null;
        } else {
            _onBoarder.RemoveFromContainer();
            _onBoarder = null;
        }
    }

    /// <summary>
    /// Starts just below the bottom edge and, after 0.5 s, slides up with a back-out ease to rest
    /// GUI_SPACING * 2 above it.
    /// </summary>
    private void ShowButtonPlay() {
        _buttonPlay = new FButtonScale("Button_Green", 10.0f);
        _buttonPlay.AddLabel("Font", TextManager.GetInstance().GetText("GAME_BUTTON_START"), Defines.BUTTON_TEXT_COLOR);
        _buttonPlay.y = -Futile.screen.halfHeight - _buttonPlay.sprite.element.sourceSize.y;
        _buttonPlay.SignalRelease += HandlePlayButtonRelease;
        FishMain.stageGui.AddChild(_buttonPlay);
        Go.to(_buttonPlay, 1.0f, new TweenConfig().setDelay(0.5f).floatProp("y", -Futile.screen.halfHeight + _buttonPlay.sprite.element.sourceSize.y * 0.5f + Defines.GUI_SPACING * 2, false).setEaseType(EaseType.BackOut));
    }

    /// <summary>
    /// Unhooks first, so a press during the exit tween does nothing. The tween removes the button.
    /// </summary>
    private void RemoveButtonPlay() {
        _buttonPlay.SignalRelease -= HandlePlayButtonRelease;
        TweenConfig config = new TweenConfig()
            .floatProp("y", -Futile.screen.halfHeight - _buttonPlay.sprite.element.sourceSize.y, false)
            .setEaseType(EaseType.BackIn)
            .removeWhenComplete();
        Go.to(_buttonPlay, 0.5f, config);
        _buttonPlay = null;
    }

    /// <summary>
    /// Placed at 0.7 scale below the screen and slid up. The countdown starts at HEAD_START_TIME,
    /// and HandleUpdate removes the offer when it ends or at the first touch.
    /// </summary>
    private void ShowButtonHeadStart() {        
        _buttonHeadStart = new TimedButton(TextManager.GetInstance().GetText("GAME_BUTTON_HEAD_START"), "Button_Timed_Badge_Head_Start", "Coin_0", Defines.HEAD_START_PRICE, Defines.HEAD_START_TIME);        
        _buttonHeadStart.scale = 0.7f;
        _buttonHeadStart.y = -Futile.screen.halfHeight - _buttonHeadStart.sprite.element.sourceSize.y;
        FishMain.stageGui.AddChild(_buttonHeadStart);
        _buttonHeadStart.SignalRelease += HandleHeadStartButtonRelease;
        _buttonHeadStartTimer = Defines.HEAD_START_TIME;

        Go.to(_buttonHeadStart, 0.5f, new TweenConfig().setDelay(0.5f).floatProp("y", -Futile.screen.halfHeight + _buttonHeadStart.sprite.element.sourceSize.y * 0.5f + Defines.GUI_SPACING * 2, false).setEaseType(EaseType.BackOut));
    }

    /// <summary>
    /// Zeroes the countdown, unhooks the handler and slides the button down. The tween removes it,
    /// and the field is cleared so HandleUpdate stops updating it.
    /// </summary>
    private void RemoveButtonHeadStart() {
        _buttonHeadStart.SignalRelease -= HandleHeadStartButtonRelease;
        _buttonHeadStartTimer = 0.0f;
        TweenConfig config = new TweenConfig()
            .floatProp("y", -Futile.screen.halfHeight - _buttonHeadStart.sprite.element.sourceSize.y, false)
            .setEaseType(EaseType.BackIn)
            .removeWhenComplete();
        Go.to(_buttonHeadStart, 0.5f, config);
        _buttonHeadStart = null;
    }
    
    /// <summary>
    /// Builds the escape row for a swallowed fry: a pearl button showing the price, plus a video
    /// button only when the price is 1 and video ads are enabled. The video button is only greyed
    /// when no video can play; pressing it still leads to Action16, which shows the no-offer
    /// dialog. The row slides up after 0.5 s, and the skip label sits at the right edge at the same
    /// height and fades to 0.7 alpha after 1 s.
    /// </summary>
    private void ShowButtonEscape(int price) {
        float buttonY;
        _buttonEscapeContainer = new FSpacer(FSpacerType.Horizontal);
        _buttonEscapeContainer.spacing = Defines.GUI_SPACING;
        _buttonEscape = new TimedButton(TextManager.GetInstance().GetText("GAME_BUTTON_ESCAPE"), "Button_Timed_Badge_Escape", "Pearl", price, Defines.ESCAPE_TIME);        
        _buttonEscape.scale = 0.7f;
        _buttonEscapeContainer.AddChild(_buttonEscape);
        _buttonEscape.SignalRelease += HandleEscapeButtonRelease;
        _buttonEscapeTimer = Defines.ESCAPE_TIME;
        if (price == 1) {            
            if (VideoAdManager.instance.vungleEnabled) {
                _buttonEscapeVungle = new TimedButton(TextManager.GetInstance().GetText("GAME_BUTTON_ESCAPE"), "Button_Timed_Badge_Escape_Video", string.Empty, 0, Defines.ESCAPE_TIME);
                _buttonEscapeVungle.scale = 0.7f;
                _buttonEscapeContainer.AddChild(_buttonEscapeVungle);
                if (VideoAdManager.instance.IsVideoAvailable() == false || Stats.instance.videoAdsWatchedToday >= Defines.MAX_DAILY_VIDEO_ADS) {
                    _buttonEscapeVungle.SetProgressColor(UnityEngine.Color.grey);
                }
                _buttonEscapeVungle.SignalRelease += HandleEscapeButtonRelease;
            }
        }
        _buttonEscapeContainer.UpdatePositions();

        _buttonEscapeContainer.y = -Futile.screen.halfHeight - _buttonEscape.sprite.element.sourceSize.y;
        FishMain.stageGui.AddChild(_buttonEscapeContainer);
        
        buttonY = -Futile.screen.halfHeight + _buttonEscape.sprite.element.sourceSize.y * 0.5f + Defines.GUI_SPACING * 2;        
        Go.to(_buttonEscapeContainer, 0.5f, new TweenConfig().setDelay(0.5f).floatProp("y", buttonY, false).setEaseType(EaseType.BackOut));

        _buttonSkip = new FButton("Empty");
        _buttonSkip.AddLabel("Font", TextManager.GetInstance().GetText("GAME_BUTTON_SKIP"), Defines.HEADER_TEXT_COLOR);
        // The skip button's sprite is Empty, so its hit area is the label's text rect.
        _buttonSkip.hitRect = _buttonSkip.label.textRect;
        _buttonSkip.x = Futile.screen.halfWidth - _buttonSkip.hitRect.width * 0.5f - Defines.GUI_SPACING * 3;
        _buttonSkip.y = buttonY;
        _buttonSkip.label.scale = 0.7f;
        FishMain.stageGui.AddChild(_buttonSkip);
        _buttonSkip.SignalRelease += HandleSkipButtonRelease;
        _buttonSkip.alpha = 0.0f;
        Go.to(_buttonSkip, 0.25f, new TweenConfig().setDelay(1.0f).floatProp("alpha", 0.7f));
    }

    /// <summary>
    /// Unhooks both escape buttons and zeroes the timer at once, so HandleUpdate fires no further
    /// Done. It then slides the row off, and EscapeButtonRemoved frees it when the tween ends. The
    /// skip button fades and removes itself. Requires the escape and skip buttons to exist.
    /// </summary>
    private void RemoveButtonEscape() {
        _buttonEscape.SignalRelease -= HandleEscapeButtonRelease;
        if (_buttonEscapeVungle != null) {
            _buttonEscapeVungle.SignalRelease -= HandleEscapeButtonRelease;
        }
        _buttonEscapeTimer = 0.0f;
        
        TweenConfig config = new TweenConfig()
            .floatProp("y", -Futile.screen.halfHeight - _buttonEscape.sprite.element.sourceSize.y, false)
            .setEaseType(EaseType.BackIn)
            .onComplete(EscapeButtonRemoved);

        Go.to(_buttonEscapeContainer, 0.5f, config);

        _buttonSkip.SignalRelease -= HandleSkipButtonRelease;
        
        config = new TweenConfig()            
            .floatProp("alpha", 0, false)
            .removeWhenComplete();

        Go.to(_buttonSkip, 0.25f, config);
    }

    /// <summary>
    /// Per-frame driver. The Escape key is handled first, then the field. During boost selection
    /// only the field updates. In Playing, In_Shark, Fighting and Done, the progress bar, speed
    /// meter, badges, score, coins, splats, challenges, progress-bar check and tutorial timer run
    /// as well. After that, in any state, come the flash, the end-of-fight and end-of-round checks,
    /// head-start and hint handling, the swallowed countdown, leaving the shop, the pearl counter
    /// and daily challenge polling.
    /// </summary>
    public override void HandleUpdate() {
        // Escape key: closes the bank during boost selection or shopping, pauses while playing,
        // and otherwise does nothing.
        if (UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.Escape)) {
            switch (_stateMachine.state) {
                case GameStates.Select_Boosts:
                case GameStates.Shopping:
                    if (Bank.instance.isBankOpen) {
                        UnityEngine.Debug.Log("BANK - Closing Bank");
                        Bank.instance.HideDialogs();
                    }
                    break;                
                case GameStates.Playing:
                    _stateMachine.HandleEvent(GameEvents.Pause);                    
                    break;
                default:
                    break;
            }            
        }
        if (_stateMachine.state == GameStates.Select_Boosts) {
            _field.Update(FishMain.time);
        } else if (_stateMachine.state == GameStates.Playing || _stateMachine.state == GameStates.In_Shark || _stateMachine.state == GameStates.Fighting || _stateMachine.state == GameStates.Done) {
            _field.Update(FishMain.time);            
            // The progress bar gets the fry position, the shark position behind it and the right
            // edge of the view.
            _progressBar.Update(_field.fry.fieldX, _field.fry.fieldX - _field.shark.distance, _field.fry.fieldX + _field.visibleWidth);            
            _speedMeter.Update(FishMain.time, _field.fry);

            for (int i = 0; i < _challengeBadges.Length; i++) {
                if (_challengeBadges[i] != null) {
                    _challengeBadges[i].Update(FishMain.time);
                }
            }

            // The distance freezes once the round is Done or the field stops playing, so the
            // records use the last distance reached in play.
            uint prevScoreDistance = _scoreDistance;
            if (_field.state == FieldStates.Playing && _stateMachine.state != GameStates.Done) {                
                _scoreDistance = (uint) (_field.offsetX / Defines.METER);
            }
            if (_scoreDistance != prevScoreDistance) {
                UpdateScore();
            }
            UpdateCoins(FishMain.time);
            UpdateSplats(FishMain.time);
            Challenges.instance.UpdateChallenges();

            _coinDisplayTimer -= FishMain.time;

            // Steps the coin label 5 at a time while 10 or more behind, else by 1, one step every
            // 0.1 s with a sound. Example: 23 collected and 0 shown gives 5, 10, 15, then 16 to 23
            // one at a time, 11 steps in about 1.1 s.
            if (_coinsCollected > _coinsDisplayed && _coinDisplayTimer <= 0.0f) {
                if (_coinsCollected - _coinsDisplayed >= 10) {
                    _coinsDisplayed += 5;
                } else {
                    _coinsDisplayed++;
                }

                _labelCoins.text = "x" + _coinsDisplayed.ToString("#,##0");
                _coinDisplayTimer = 0.1f;                                                                                

                SoundPlayer.instance.PlaySound("Coin_Collect");
            }
            _checkProgressBarTimer -= FishMain.time;

            // CheckProgressBar sets the timer back to 2 s itself.
            if (_checkProgressBarTimer < 0.0f) {
                CheckProgressBar();
            }
            if (_tutorialTimer > 0.0f) {
                _tutorialTimer -= FishMain.time;
                if (_tutorialTimer <= 0.0f) {
                    _stateMachine.HandleEvent(GameEvents.Tutorial);
                }
            }
        }
        // Blinking alternates white and black every 0.05 s. Progress is clamped at 1. Curved
        // flashes use C_curve times the peak alpha, while the straight one starts fully opaque and
        // fades as 1 - EaseInCubic(progress) * peak. Each lasts 1 / speed: about 0.67 s for
        // hyperspace, 0.08 s for a fry hit and 0.4 s for a jellyfish.
        if (_flashing) {
            if (_flashBlink) {
                _flashBlinkTimer -= FishMain.time;
                if (_flashBlinkTimer <= 0) {
                    _flashBlinkTimer = 0.05f;
                    _flashOn = !_flashOn;
                    if (_flashOn) {
                        _flash.color = UnityEngine.Color.white;
                    } else {
                        _flash.color = UnityEngine.Color.black;
                    }
                }
            }
            
            _flashProgress += FishMain.time * _flashSpeed;
            _flashProgress = UnityEngine.Mathf.Clamp01(_flashProgress);
            
            if (_flashDoCurve) {
                _flash.alpha = NMMath.C_curve(_flashProgress) * _flashAlpha;
            } else {                
                _flash.alpha = 1.0f - NMMath.EaseInCubic(_flashProgress) * _flashAlpha;
            }
            if (_flashProgress >= 1.0f) {
                _flashing = false;
                _flash.isVisible = false;
            }
        }

        // A knocked-out shark ends the fight: Done in Fighting runs Action7.
        if (_stateMachine.state == GameStates.Fighting && _field.shark.state == SharkStates.Knocked_Out) {
            _stateMachine.HandleEvent(GameEvents.Done);
        }

        // Only the path through Action8 has an overlay. It follows the shark at shark.fieldX plus
        // a quarter of its width. Once it finishes, the game-over page is requested, and Done
        // moves this page to Fade_Out through Action13, so this block stops running.
        if (_stateMachine.state == GameStates.Done) {
            if (_thatsAllFolks != null) {
                _thatsAllFolks.x = calcScreenX(_field.shark.fieldX + _field.shark.width * 0.25f);
                _thatsAllFolks.y = _field.shark.y;
                _thatsAllFolks.Update(FishMain.time);
          
                if (_thatsAllFolks.JustEnteredRestState()) {                   
                    _field.shark.Wink();
                }
                if (_thatsAllFolks.done) {
                    SoundPlayer.instance.StopMusic();
                    FishMain.instance.GoToPage(PageTypes.GameOverPage);
                    _stateMachine.HandleEvent(GameEvents.Done);
                }
            }
        }
        
        // The offer counts down only while playing. The first touch zeroes the timer and the
        // subtraction that follows takes it below zero, so the button leaves that same frame.
        if (_buttonHeadStart != null) {
            if (_stateMachine.state == GameStates.Playing) {
                _buttonHeadStart.Update(FishMain.time);                
                if (_buttonHeadStartTimer > 0.0f) {
                    if (Stats.instance.touchesGame > 0) {
                        _buttonHeadStartTimer = 0.0f;
                    }

                    _buttonHeadStartTimer -= FishMain.time;
                    if (_buttonHeadStartTimer <= 0.0f) {
                        RemoveButtonHeadStart();
                    }
                }
            }
        }

        // Each check re-tests _onBoarder, because the check before may have removed it. The swim
        // demo goes after more than 3 on/off cycles or past the first section. The swim message
        // goes after any touch once it has faded or cycled more than 3 times. The fly message goes
        // once the player touches in flight, swims or floats. The float message goes after two
        // float touches, any flying, or one touch once it has faded.
        if (_onBoarder != null) {
            if (_stateMachine.state == GameStates.Playing) {
                if (_onBoarder.onboarderType == OnBoarderTypes.Demo_Swim) {
                    if (_onBoarder.onOffsDone > 3 || _field.fry.fieldX > Defines.SECTION_SIZE) {
                        RemoveOnBoarder();
                    }
                }
                if (_onBoarder != null) {
                    if (_onBoarder.onboarderType == OnBoarderTypes.Message_Swim) {
                        if (Stats.instance.touchesGame > 0 && (_onBoarder.alpha <= 0.0f || _onBoarder.onOffsDone > 3)) {
                            RemoveOnBoarder();
                        }
                    }
                }
                if (_onBoarder != null) {
                    if (_onBoarder.onboarderType == OnBoarderTypes.Message_Fly) {
                        if ((Stats.instance.touchesFlyStreak > 0 || Stats.instance.distanceSwimStreak > 0 || Stats.instance.distanceFloatStreak > 0)) {
                            RemoveOnBoarder();
                        }
                    }
                }
                if (_onBoarder != null) {
                    if (_onBoarder.onboarderType == OnBoarderTypes.Message_Float) {
                        if ((Stats.instance.touchesFloatStreak > 0 && _onBoarder.alpha <= 0.0f) || (Stats.instance.touchesFloatStreak >= 2 || Stats.instance.distanceFlyStreak > 0)) {
                            RemoveOnBoarder();
                        }
                    }
                }
            }
        }

        // Shown with no delay when no hint is up: after more than one jump, on the first hop of a
        // bubble-hop streak, before any touch in this flight, and while the fry is rising. Once 10
        // fly touches have happened this round, the check switches off.
        if (_checkForFlyOnBoarder) {
            if (_onBoarder == null
                && Stats.instance.jumpsGame > 1
                && Stats.instance.distanceFlyStreak >= 0 // this always should happen
                && Stats.instance.bubbleHopsStreak == 1 // only one per hop...
                && Stats.instance.touchesFlyStreak == 0) {
                if (_field.fry.dir.y > 0.0f) {
                    if (Stats.instance.touchesFlyGame < 10) {
                        ShowOnBoarder(OnBoarderTypes.Message_Fly, 0);
                    } else {
                        _checkForFlyOnBoarder = false;
                    }
                }
            }
        }

        // Shown after 0.65 s on the first meter of a float streak, if there were fewer than two
        // float touches in it. It needs some swimming this round and fewer than 10 float touches,
        // otherwise the check switches off.
        if (_checkForFloatOnBoarder) {
            if (_onBoarder == null && Stats.instance.distanceFloatStreak == 1 && Stats.instance.touchesFloatStreak < 2) {
                if (Stats.instance.touchesFloatGame < 10 && Stats.instance.distanceSwimGame > 0.0f) {
                    ShowOnBoarder(OnBoarderTypes.Message_Float, 0.65f);
                } else {
                    _checkForFloatOnBoarder = false;
                }
            }
        }        

        // Without an escape offer, the timer drains at double speed, so ESCAPE_TIME lasts half as
        // long before Done ends the round. With the offer, the buttons update and the timer runs
        // at normal speed, and on expiry Done fires before the buttons are removed.
        if (_stateMachine.state == GameStates.In_Shark) { // functionality is always "on" to add tension
            if (!_escapeEnabled) {
                _buttonEscapeTimer -= FishMain.time * 2.0f;
                if (_buttonEscapeTimer <= 0.0f) {
                    _stateMachine.HandleEvent(GameEvents.Done);
                }                
            }
            if (_buttonEscape != null) {
                _buttonEscape.Update(FishMain.time);
                if (_buttonEscapeVungle != null) {
                    _buttonEscapeVungle.Update(FishMain.time);
                }
                if (_buttonEscapeTimer > 0.0f) {
                    _buttonEscapeTimer -= FishMain.time;
                    if (_buttonEscapeTimer <= 0.0f) {
                        _stateMachine.HandleEvent(GameEvents.Done);
                        RemoveButtonEscape();
                    }
                }
            }
        }
        
        // Shopping ends only when the bank is closed and no store purchase is in progress. Done
        // then runs Action12.
        if (_stateMachine.state == GameStates.Shopping) {
            if (!Bank.instance.isBankOpen && StoreManager.instance.storeBuyState != StoreBuyStates.Buying) {
                _stateMachine.HandleEvent(GameEvents.Done);
            }
        }

        // A balance change keeps the pearl group out for 3 s, but the count only steps while the
        // group is fully in: up by 5 while 10 or more behind, else up or down by 1, every 0.1 s.
        // Example: spending 4 pearls on an escape counts down in 4 steps 0.1 s apart.
        _pearlCheckTimer -= FishMain.time;
        if (_pearlCheckTimer <= 0.0f && Stats.instance.pearlsBalance != _pearlsDisplayed) {
            _pearlDisplayTimer = 3.0f;
            _pearlCheckTimer = 0.1f;
            if (_pearlDisplayProgress >= 1.0f) {                
                if (_pearlsDisplayed < Stats.instance.pearlsBalance) {
                    if (Stats.instance.pearlsBalance - _pearlsDisplayed >= 10) {
                        _pearlsDisplayed += 5;
                    } else {
                        _pearlsDisplayed++;
                    }
                } else {
                    _pearlsDisplayed--;
                }
                _labelPearls.text = "x" + _pearlsDisplayed.ToString("#,##0");
                SoundPlayer.instance.PlaySound("Coin_Collect");
            }
        }

        // Holds the pearl group out throughout the step 4 tutorial dialog and while an escape is
        // on offer.
        if (_stateMachine.state == GameStates.Tutorial && Stats.instance.currentTutorialStep == 4 || _stateMachine.state == GameStates.In_Shark && _escapeEnabled) {
            _pearlDisplayTimer = 3.0f;
        }
        // Progress moves at 2 per second, so sliding in or out takes 0.5 s.
        if (_pearlDisplayTimer > 0.0f) {
            _pearlDisplayProgress += FishMain.time * 2.0f;            
            _pearlDisplayTimer -= FishMain.time;
        } else {
            _pearlDisplayProgress -= FishMain.time * 2.0f;
        }
        _pearlDisplayProgress = UnityEngine.Mathf.Clamp01(_pearlDisplayProgress);
        _pearlContainer.x = NMMath.Lerp_clamp_ease(_pearlDisplayX - 60, _pearlDisplayX, _pearlDisplayProgress, EaseMethods.easeMethodOutBack); 

        // Polls only while playing and after the tutorial timer has run out. Idle and Loading keep
        // polling, Error stops it, and Success stops it, shows the message if a challenge is
        // active and starts the challenge in the field.
        if (_checkForDailyChallengeStart && _stateMachine.state == GameStates.Playing && _tutorialTimer <= 0.0f) {
            _checkForDailyChallengeTimer -= FishMain.time;
            if (_checkForDailyChallengeTimer < 0.0f) {
                
                switch (DailyChallenge.instance.syncState) {
                    case DailyChallengeRemoteTimeState.Idle:
                    break;
                    case DailyChallengeRemoteTimeState.Loading:
                    break;

                    case DailyChallengeRemoteTimeState.Succes:                                    
                    _checkForDailyChallengeStart = false;

                    if (DailyChallenge.instance.state == DailyChallengeState.Challenge_Active) {
                        _dailyChallenge = new DailyChallengeMessage();
                        _dailyChallenge.Closed += DailyChallengeMessageClosed;
                        _dailyChallenge.Show(1.5f, 5f);                        
                        FishMain.stageGui.AddChild(_dailyChallenge);
                    }
                    _field.StartDailyChallenge();
                    break;

                    case DailyChallengeRemoteTimeState.Error:
                    _checkForDailyChallengeStart = false;
                    break;
                }

                // Polling gives up once this round passes 125 m, whatever the sync state,
                // otherwise it retries in 0.5 s.
                if (Stats.instance.distanceGame > 125.0f) {
                    _checkForDailyChallengeStart = false;
                } else {
                    _checkForDailyChallengeTimer = 0.5f;
                }
            }
        }
    }

    /// <summary>
    /// Launches the flying coin from the pickup toward the fry and credits Stats at once. With the
    /// coin doubler, the credited value and the flying coin's fakeValue double together, so the HUD
    /// counter matches Stats. Coins taken while the magnet or ufo timer runs also count toward
    /// those totals.
    /// </summary>
    private void HandleCoinCollected(Coin coin) {
        Coin retCoin = AddCoin(coin.fieldX, coin.fieldY, _field.fry.fieldX, _field.fry.fieldY, NMRandom.Range(60f, 70f), coin.coinValue);        
        uint totalValue = coin.coinValue;
        if (Settings.instance.coinDoublerEnabled) {
            totalValue *= 2;
            retCoin.fakeValue = totalValue;
        }        
        Stats.instance.coinsGame += totalValue;
        Stats.instance.coinsTotal += totalValue;
        Stats.instance.coinsBalance += totalValue;
        if (_field.fry.magnaticTime > 0.0f) {
            Stats.instance.coinsMagnetGame += totalValue;
            Stats.instance.coinsMagnetTotal += totalValue;
        }
        if (_field.fry.ufoTime > 0.0f) {
            Stats.instance.coinsHyperSpaceGame += totalValue;
            Stats.instance.coinsHyperSpaceTotal += totalValue;
        }
    }

    /// <summary>
    /// Runs only after a successful remote time sync. A message still closing is detached and
    /// forgotten, so its Closed callback cannot clear the new message created next. The bottle's
    /// screen position includes its water height and container offset. The message animates the
    /// bottle from there with a velocity toward the fry, and the daily challenge records the bottle
    /// index.
    /// </summary>
    private void HandleBottleCollected(Bottle bottle) {
        if (DailyChallenge.instance.syncState == DailyChallengeRemoteTimeState.Succes) {           
            if (_dailyChallenge != null && _dailyChallenge.state == DailyChallengeMessageState.Closing) { // wait for closing message to finish
              _dailyChallenge.Closed -= DailyChallengeMessageClosed;
              _dailyChallenge = null;
            }

            if (_dailyChallenge == null) {                
                _dailyChallenge = new DailyChallengeMessage();
                _dailyChallenge.Closed += DailyChallengeMessageClosed;  
                _dailyChallenge.Show(0.0f, 2.5f);
                FishMain.stageGui.AddChild(_dailyChallenge);
            }   

            float screenX = calcScreenX(bottle.fieldX);
            float screenY = calcScreenY(bottle.fieldY + bottle.waterHeight + bottle.bottleContainerOffsetY);
            float scale = _field.scale;

            float rotation = bottle.rotation;

            UnityEngine.Vector2 velocity = new UnityEngine.Vector2(_field.fry.fieldX - bottle.fieldX, _field.fry.fieldY - bottle.fieldY);
            velocity = velocity.normalized;
            velocity *= NMRandom.Range(60f, 70f);            
            _dailyChallenge.CollectBottle(bottle.idx, screenX, screenY, scale, rotation, velocity);
            DailyChallenge.instance.BottleFound(bottle.idx);
        }
    }

    /// <summary>
    /// Shuffles values in place with n random swaps. It then places one coin per value evenly on a
    /// circle with a radius of half the power-up width, starting from a random angle, and each coin
    /// starts toward the power-up centre at speed 140 to 150. Example: 10 values are spaced 36
    /// degrees apart. Returns the total value.
    /// </summary>
    private uint SpawnBonusCoins(PowerUp powerUp, uint[] values) {
        uint coins = 0;

        int n = values.Length;
        for (int i = 0; i < n; i++) {
            int a = NMRandom.Int(n);            
            int b = NMRandom.Int(n);
            uint tmp = values[a];
            values[a] = values[b];
            values[b] = tmp;
        }
        
        float ang = NMRandom.Float(UnityEngine.Mathf.PI * 2);
        for (int i = 0; i < values.Length; i++) {
            coins += values[i];

            float angle = ang + (UnityEngine.Mathf.PI * 2) / values.Length * i;
            float x = powerUp.fieldX + UnityEngine.Mathf.Cos(angle) * powerUp.width * 0.5f;
            float y = powerUp.fieldY + UnityEngine.Mathf.Sin(angle) * powerUp.width * 0.5f;
            AddCoin(x, y, powerUp.fieldX, powerUp.fieldY, NMRandom.Range(140f, 150f), values[i]);
        }
        return coins;        
    }

    /// <summary>
    /// A coin power-up spawns the value set for the coin_bonus shop level. Levels 0 to 5 give 10,
    /// 12, 14, 16, 18 and 20 coins worth 20, 30, 40, 50, 75 and 100, and a higher level spawns
    /// none. The total is credited to Stats now, and the HUD counter catches up as the coins land.
    /// </summary>
    private void HandlePowerUpCollected(PowerUp powerUp) {
        Stats.instance.powerUpCollectedGame++;
        Stats.instance.powerUpCollectedTotal++;       
        
        if (powerUp.type == PowerUpTypes.Coins) {

            uint[] values = { 1, 2, 3, 2, 2, 1, 2, 2, 3, 2 };                        
            
            uint[] values0 = { 2, 3, 1, 4, 1, 3, 3, 3, 1, 4, 2, 3 };
            uint[] values1 = { 1, 5, 2, 5, 2, 4, 1, 4, 2, 4, 1, 4, 2, 3 };
            uint[] values2 = { 2, 4, 4, 3, 1, 5, 3, 1, 5, 2, 5, 3, 2, 4, 2, 4 };
            uint[] values3 = { 5, 6, 1, 4, 2, 8, 2, 5, 5, 5, 1, 2, 8, 5, 1, 4, 7, 4 };
            uint[] values4 = { 5, 5, 5, 1, 8, 3, 8, 5, 1, 5, 9, 5, 5, 2, 8, 5, 5, 5, 5, 5 };            

            uint coinsSpawned = 0;

            int upgradeLevel = ShopData.instance.GetShopItem("coin_bonus").ownCount;
            switch (upgradeLevel) {
                case 0:                                        
                    coinsSpawned = SpawnBonusCoins(powerUp, values);
                    break;

                case 1:                    
                    coinsSpawned = SpawnBonusCoins(powerUp, values0);
                    break;

                case 2:                    
                    coinsSpawned = SpawnBonusCoins(powerUp, values1);
                    break;

                case 3:                    
                    coinsSpawned = SpawnBonusCoins(powerUp, values2);
                    break;

                case 4:                    
                    coinsSpawned = SpawnBonusCoins(powerUp, values3);
                    break;

                case 5:                    
                    coinsSpawned = SpawnBonusCoins(powerUp, values4);    
                    break;                
            }
            Stats.instance.coinsGame += coinsSpawned;
            Stats.instance.coinsTotal += coinsSpawned;
            Stats.instance.coinsBalance += coinsSpawned;
            if (_field.fry.fieldY > Defines.SKY_HEIGHT) {
                Stats.instance.powerUpCoinsSpaceCollectedGame++;
                Stats.instance.powerUpCoinsSpaceCollectedTotal++;
            }
        } else if (powerUp.type == PowerUpTypes.Pearl) {
            Stats.instance.pearlsBalance++;
            Stats.instance.pearlsGame++;
            Stats.instance.pearlsTotal++;
            if (_field.fry.fieldY > Defines.SKY_HEIGHT) {
                Stats.instance.pearlsSpaceTotal++;
            }
        } else if (powerUp.type == PowerUpTypes.Boost) {
            Stats.instance.powerUpBoostCollectedGame++;
            Stats.instance.powerUpBoostCollectedTotal++;
        }
        // Any power-up turns on turbo (power 0) or nitro (power 1) while the turbo_power_ups boost
        // is active, unless that mode is already on.
        Boost boost = Boosts.instance.GetBoost("turbo_power_ups");
        if (boost != null && boost.active) {
            if (boost.power == 0 && !_field.fry.isTurboActive) {
                _field.fry.TurnTurboOn();
            } else if (boost.power == 1 && !_field.fry.isNitroActive) {
                _field.fry.TurnNitroOn();
            }
        }
    }    

    /// <summary>
    /// A game over reported outside Playing is dropped, so Action5 runs only from play.
    /// </summary>
    private void HandleGameOver() {
        if (_stateMachine.state == GameStates.Playing) {            
            _stateMachine.HandleEvent(GameEvents.Game_Over);
        }
    }

    /// <summary>
    /// Missing button data (a close without a button) counts as resume. Any other button data
    /// quits.
    /// </summary>
    private void HandlePauseDialogClosed(Dialog dialog) {
        dialog.DialogClosed -= HandlePauseDialogClosed;
        dialog.RemoveFromContainer();

        if (dialog.lastPressedButtonData == null || dialog.lastPressedButtonData.Equals("resume")) {
            _stateMachine.HandleEvent(GameEvents.Resume);
        } else {
            _stateMachine.HandleEvent(GameEvents.Quit);
        }
    }

    /// <summary>
    /// Only removes the dialog. HandleUpdate notices the closed bank and leaves Shopping.
    /// </summary>
    private void HandleBankDialogClosed(Dialog dialog) {
        dialog.DialogClosed -= HandleBankDialogClosed;
        dialog.RemoveFromContainer();        
    }

    /// <summary>
    /// Yes pauses the sound and plays the ad, and AdEnded then fires Done. Anything else fires
    /// Cancel, back to In_Shark.
    /// </summary>
    private void HandleVideoAdDialogClosed(Dialog dialog) {
        dialog.DialogClosed -= HandleVideoAdDialogClosed;
        dialog.RemoveFromContainer();
        if (dialog.lastPressedButtonData.Equals("Yes")) {            
            SoundPlayer.instance.Pause();
            VideoAdManager.instance.SignalAdEnded += AdEnded;
            VideoAdManager.instance.DisplayVideoAd(false);
        } else {
            _stateMachine.HandleEvent(GameEvents.Cancel);
        }

        
    }

    private void HandleNoFreeOffersDialogClosed(Dialog dialog) {
        dialog.DialogClosed -= HandleNoFreeOffersDialogClosed;
        dialog.RemoveFromContainer();
        _stateMachine.HandleEvent(GameEvents.Cancel);
    }

    /// <summary>
    /// Counts toward the daily cap, thanks the player and resumes the sound. It unhooks itself, so
    /// the next ad does not call it twice, and fires Done for Action17.
    /// </summary>
    private void AdEnded(bool completed) {
        Stats.instance.videoAdsWatchedToday++;
        Stats.instance.Save();
        MessageBar.instance.AddMessageToQueue(
            TextManager.GetInstance().GetText("THANKS_FOR_WATCHING_HEADER"),
            TextManager.GetInstance().GetText("THANKS_FOR_WATCHING_TEXT"),
            "Button_Timed_Badge_Escape_Video",
            0.7f, 
            3.0f
        );
        SoundPlayer.instance.Resume();
        VideoAdManager.instance.SignalAdEnded -= AdEnded;
        _stateMachine.HandleEvent(GameEvents.Done);
    }

    /// <summary>
    /// Resume is handled by Action10 or Action15, depending on which tutorial state is active.
    /// </summary>
    private void HandleTutorialDialogClosed(Dialog dialog) {
        dialog.DialogClosed -= HandleTutorialDialogClosed;
        dialog.RemoveFromContainer();
        _stateMachine.HandleEvent(GameEvents.Resume);
    }

    /// <summary>
    /// Adds the next section's marker, alternating even and odd types. Example: field section 3
    /// gives section 4, a Section_Even marker at 4 * SECTION_SIZE. The buoy passed is counted as
    /// water below 0, air below SKY_HEIGHT, else space, and also as in-belly while the fry is
    /// eaten.
    /// </summary>
    private void HandleNextSection() {        
        int section = (_field.section + 1);
        uint scoreMeters = (uint)(section * Defines.SECTION_SIZE / Defines.METER);
        _progressBar.AddMarker(section % 2 == 0 ? ProgressMarkerTypes.Section_Even : ProgressMarkerTypes.Section_Odd, section * Defines.SECTION_SIZE, scoreMeters.ToString("#,##0") + "m", null);
        
        if (_field.fry.fieldY < 0.0f) {            
            Stats.instance.bouysPassedWaterGame++;
            Stats.instance.bouysPassedWaterTotal++;
        } else if (_field.fry.fieldY < Defines.SKY_HEIGHT) {
            Stats.instance.bouysPassedAirGame++;
            Stats.instance.bouysPassedAirTotal++;
        } else {
            Stats.instance.bouysPassedSpaceGame++;
            Stats.instance.bouysPassedSpaceTotal++;
        }
        if (_field.fry.state == FishStates.Eaten) {
            Stats.instance.bouysPassedInBellyTotal++;
        }
    }    

    /// <summary>
    /// Works only while playing. Three pooled splats start at the octopus on screen and head to
    /// random spots within 80 vertically: the first near the same x, the second 30 to 80 to the
    /// right, the third 30 to 80 to the left.
    /// </summary>
    private void HandleOctopusHit(Octopus octopus) {
        if (_stateMachine.state != GameStates.Playing) {
            return;
        }
        // spawn ink "splat" sprites
        for (int i = 0; i < 3; i++) {
            Splat splat = _splats.GetObject();
            splat.Reset();
            splat.baseX = calcScreenX(octopus.fieldX);
            splat.baseY = calcScreenY(octopus.fieldY);
            switch (i) {
                case 0:
                    splat.destX = splat.baseX + NMRandom.Range(-10, 10);
                    splat.destY = splat.baseY + NMRandom.Range(-80, 80);
                    break;

                case 1:
                    splat.destX = splat.baseX + NMRandom.Range(30, 80);
                    splat.destY = splat.baseY + NMRandom.Range(-80, 80);
                    break;

                case 2:
                    splat.destX = splat.baseX + NMRandom.Range(-80, -30);
                    splat.destY = splat.baseY + NMRandom.Range(-80, 80);
                    break;
            }
            FishMain.stageGui.AddChild(splat);
        }
        Stats.instance.squidsScaredGame++;
        Stats.instance.squidsScaredTotal++;
    }

    /// <summary>
    /// The first hyperspace switch raises Late_Tutorial if the atlases are loaded (that event is
    /// registered only for Playing). A full-white flash then fades over about 0.67 s, unless a
    /// flash is already running.
    /// </summary>
    private void HandleSwitchHyperSpace() {
        if (_lateTutorialPossible && _isTutorialAtlasLoaded) {
            _stateMachine.HandleEvent(GameEvents.Late_Tutorial);
        }

        if (!_flashing) {
            _flash.isVisible = true;
            _flashing = true;
            _flashProgress = 0.0f;
            _flashSpeed = 1.5f;
            _flashBlink = false;
            _flashBlinkTimer = 0.05f;
            _flashOn = true;
            _flashAlpha = 1.0f;
            _flashDoCurve = false;
            _flash.color = UnityEngine.Color.white;
        }
    }

    /// <summary>
    /// A short, curved white flash at half strength, lasting 1/12 s.
    /// </summary>
    private void HandleFryHit() {
        if (!_flashing) {
            _flash.isVisible = true;
            _flashing = true;
            _flashProgress = 0.0f;
            _flashSpeed = 12.0f;
            _flashBlink = false;
            _flashBlinkTimer = 0.0f;
            _flashOn = true;
            _flashAlpha = 0.5f;
            _flashDoCurve = true;
            _flash.color = UnityEngine.Color.white;
        }
    }

    /// <summary>
    /// A curved flash at half strength, blinking white and black every 0.05 s for 0.4 s.
    /// </summary>
    private void HandleJellyfishHit() {
        if (!_flashing) {
            _flash.isVisible = true;
            _flashing = true;
            _flashProgress = 0.0f;
            _flashSpeed = 2.5f;
            _flashBlink = true;
            _flashBlinkTimer = 0.05f;
            _flashOn = true;
            _flashAlpha = 0.5f;
            _flashDoCurve = true;
            _flash.color = UnityEngine.Color.white;
        }
    }

    /// <summary>
    /// Public entry for pausing from outside. It sends the same Pause event, which is registered
    /// only for Playing.
    /// </summary>
    public void Pause() {
        _stateMachine.HandleEvent(GameEvents.Pause);
    }

    private void HandlePauseButtonRelease(FButton button) {
        _stateMachine.HandleEvent(GameEvents.Pause);
    }
    
    /// <summary>
    /// Pays for the selected boosts only if the coin balance covers them, then removes the play
    /// button and selector and fires Done for Action11. Otherwise it opens the bank and stays in
    /// selection.
    /// </summary>
    private void HandlePlayButtonRelease(FButton button) {
        if (_boostSelector.CalcTotalPriceOfSelectedBoosts() <= Stats.instance.coinsBalance) {
            _boostSelector.PayForSelectedBoosts();
            RemoveButtonPlay();
            RemoveBoostSelector();
            _stateMachine.HandleEvent(GameEvents.Done);
        } else {
            Bank.instance.OpenBankDialog(TextManager.GetInstance().GetText("NOT_ENOUGH_CLAMS_FOR_BOOSTS"), BankMode.Clams_Plus_Doubler);
        }
    }

    /// <summary>
    /// Subtracts at most the current balance, so the unsigned balance cannot wrap below zero, while
    /// coinsSpend still grows by the full price. Saved at once.
    /// </summary>
    private void HandleHeadStartButtonRelease(FButton button) {
        _field.fry.Boost(Defines.HEAD_START_DISTANCE, true);
        Stats.instance.coinsBalance -= Math.Min((uint)Defines.HEAD_START_PRICE, Stats.instance.coinsBalance);
        Stats.instance.coinsBalance = Math.Max(0, Stats.instance.coinsBalance);
        Stats.instance.coinsSpend += (uint)Defines.HEAD_START_PRICE;
        Stats.instance.Save();
        RemoveButtonHeadStart();
    }

    /// <summary>
    /// The pearl button fires Save (Action6), and the video button fires Save_Free (Action16).
    /// </summary>
    private void HandleEscapeButtonRelease(FButton button) {        
        if (button == _buttonEscape) {
            _stateMachine.HandleEvent(GameEvents.Save);            
        } else {
            _stateMachine.HandleEvent(GameEvents.Save_Free);            
        }        
    }

    /// <summary>
    /// Done in In_Shark ends the round through Action8 before the buttons leave.
    /// </summary>
    private void HandleSkipButtonRelease(FButton button) {
        SoundPlayer.instance.PlaySound("Button");

        _stateMachine.HandleEvent(GameEvents.Done);
        RemoveButtonEscape();
    }

    /// <summary>
    /// Tween-complete callback. The escape buttons are nulled only here, so they still exist during
    /// the 0.5 s exit. _buttonSkip is only dropped, since its own tween removes it.
    /// </summary>
    private void EscapeButtonRemoved(AbstractTween tween) {
        if (_buttonEscape != null) {
            _buttonEscape.RemoveFromContainer();
            _buttonEscape = null;
        }
        if (_buttonEscapeVungle != null) {
            _buttonEscapeVungle.RemoveFromContainer();
            _buttonEscapeVungle = null;
        }
        _buttonEscapeContainer.RemoveFromContainer();
        _buttonSkip = null;
    }

    /// <summary>
    /// Toggles the buoy's boost in Settings.activeBoosts, capped at three. A locked boost or a full
    /// list is explained through MessageBar only when no message is open or queued, so repeated
    /// taps do not stack messages. The selector refreshes on every tap.
    /// </summary>
    private void HandleBoostBuoyRelease(FButton button) {
        if (button.data != null) {
            BoostBuoy buoy = button.data as BoostBuoy;
            if (!buoy.boost.unlocked) {
                SoundPlayer.instance.PlaySound("Button");

                if (MessageBar.instance.IsMessageOpen() == false && MessageBar.instance.GetQueueLength() <= 0) {
                    MessageBar.instance.AddMessageToQueue(
                        TextManager.GetInstance().GetText("BOOST_LOCKED"), 
                        String.Format(TextManager.GetInstance().GetText("BOOST_REACH_LEVEL"), buoy.boost.unlocksAtLevel[0] + 1), 
                        "Boost_Badge_Empty", 0.7f, 3.0f);                                                                                 
                }            
            } else {
                if (Settings.instance.activeBoosts.Contains(buoy.boost.boostId)) {
                    SoundPlayer.instance.PlaySound("Button", 1.3f, 1.0f);
                    Settings.instance.activeBoosts.Remove(buoy.boost.boostId);
                } else {
                    SoundPlayer.instance.PlaySound("Button");
                    if (Settings.instance.activeBoosts.Count < 3) {
                        Settings.instance.activeBoosts.Add(buoy.boost.boostId);
                    } else {
                        if (MessageBar.instance.IsMessageOpen() == false && MessageBar.instance.GetQueueLength() <= 0) {
                            MessageBar.instance.AddMessageToQueue(TextManager.GetInstance().GetText("BOOSTS_FULL"), TextManager.GetInstance().GetText("BOOST_ONLY_THREE"), "Boost_Badge_Empty", 0.7f, 3.0f);                                                                                 
                        }            
                    }
                }
            }
        }
        _boostSelector.UpdateSlots();
    }
}
