/// <summary>
/// Builds one panel of the game-over screen, chosen by the integer type given to the constructor.
/// Type 0 shows bubble-jump stats on two planks, type 1 shows water, air and space bars, types 2
/// and 3 show a three-row friends or global leaderboard excerpt, and type 4 shows a tip with a shop
/// button. Rank panels poll the score load state each frame until it reaches done or error, then
/// build their rows. Button handlers are attached on stage entry and detached on removal. Show
/// slides the planks in from off-screen, and Hide slides them out and removes the panel when the
/// bottom tween ends.
/// </summary>
public class GameOverSubPage : FishSpacer
{
		/// <summary>
		/// FillRank reads this to pick the friends scope (2) or the global scope (3).
		/// </summary>
		private int _subPagetype;
		// Data
		private FSpacer _top;
		private FSpacer _bottom;
		
		// Rank
		private bool _rankLoading;
		/// <summary>
		/// Holds either the loading or the error text; it is removed and nulled once the scores
		/// arrive.
		/// </summary>
		private FLabelShadow _labelLoading;
		/// <summary>
		/// Created only in FillRank, so it stays null until scores have loaded.
		/// </summary>
		private FButton _moreButton;
		
		// Tips
		private FButton _shopButton;

		/// <summary>
		/// Any type outside 0 to 4 builds no content. Only the rank types register Update, because
		/// they are the only ones that wait on data.
		/// </summary>
		public GameOverSubPage (int type, GameOverTips tip = GameOverTips.Remove_Ads) : base (FSpacerType.Vertical, false)
		{
				_subPagetype = type;
				switch (type) {
				case 0:
						CreateJumps ();
						break;
				case 1:
						CreateWaterAirSpace ();
						break;
				case 2:
						CreateRank ();
						ListenForUpdate(Update);
						break;
				case 3:
						CreateRank ();
						ListenForUpdate(Update);
						break;
				case 4:
						CreateTip(tip);
						break;
				}
		}
		
		/// <summary>
		/// The null checks are needed because each button exists only for some panel types, and the
		/// more button only after the scores load.
		/// </summary>
		public override void HandleAddedToStage ()
		{
				if (_moreButton != null) {
						_moreButton.SignalRelease += MoreButtonReleased;
				}
				if (_shopButton != null) {
						_shopButton.SignalRelease += ShopButtonReleased;
				}
				base.HandleAddedToStage ();
		}
				
		public override void HandleRemovedFromStage ()
		{
				if (_moreButton != null) {
						_moreButton.SignalRelease -= MoreButtonReleased;
				}
				if (_shopButton != null) {
						_shopButton.SignalRelease -= ShopButtonReleased;
				}
				base.HandleRemovedFromStage ();
		}
		
		public void Update ()
		{
				if (_rankLoading) {
						// HandleAddedToStage may already have run before FillRank made the more
						// button, so the handler is attached here.
						if (ScoresAndAchievementsManager.instance.scoreLoadState == ScoreLoadStates.Done) {
								_labelLoading.RemoveFromContainer ();
								_labelLoading = null;
								FillRank ();
								if (_moreButton != null) {
										_moreButton.SignalRelease += MoreButtonReleased;
								}
								
								_rankLoading = false;
						} else if (ScoresAndAchievementsManager.instance.scoreLoadState == ScoreLoadStates.Error) {
								// On error the label is kept and its text replaced, and polling
								// stops for good.
								_labelLoading.text = TextManager.GetInstance ().GetText ("GAME_OVER_LOAD_SCORES_ERROR");
								_rankLoading = false;
						}
				}
		}
		
		private void AttachTo (FNode element, FSpacer plank)
		{
				plank.AddStaticChild (element);
		}
		
		private void CreatePlanks ()
		{
				// Each plank is tilted by a random angle between -1 and 1. Top is added before
				// bottom so the vertical spacer stacks them in that order.
				_top = new FSpacer (FSpacerType.Horizontal, false);
				_top.AddChild (new FSprite ("Plank"));
				_top.rotation = NMRandom.Range (-1f, 1f);
				_top.UpdatePositions ();
				_bottom = new FSpacer (FSpacerType.Horizontal, false);
				_bottom.AddChild (new FSprite ("Plank"));
				_bottom.rotation = NMRandom.Range (-1f, 1f);
				_bottom.UpdatePositions ();
				AddChild (_top);
				AddChild (_bottom);
				UpdatePositions ();		
		}
		
		private void CreatePlanksBig (bool isRanking = true)
		{
				_bottom = new FSpacer (FSpacerType.Horizontal, false);
				// The big plank is used for rankings and the message plank for tips; both are
				// stretched 1.25 times horizontally.
				FSprite plank = new FSprite (isRanking ? "Plank_Big" : "Plank_Message");
				plank.scaleX = 1.25f;
				
				_bottom.AddChild (plank);
				_bottom.rotation = NMRandom.Range (-1f, 1f);
				_bottom.UpdatePositions ();
				
				AddChild (_bottom);
				UpdatePositions ();		
		}
		
		private void CreateJumps ()
		{
				CreatePlanks ();
				FLabelShadow label = new FLabelShadow ("Font_Small", string.Format (TextManager.GetInstance ().GetText ("GAME_OVER_BUBBLE_JUMPS"), Stats.instance.bubbleHopsGame));
				AttachTo (label, _top);
				
				label = new FLabelShadow ("Font_Small", string.Format (TextManager.GetInstance ().GetText ("GAME_OVER_JUMP_STREAK"), Stats.instance.bubbleHopsStreakGameRecord));
				AttachTo (label, _bottom);
		}
		
		private void CreateWaterAirSpace ()
		{
				CreatePlanks ();
				
				FLabelShadow label = new FLabelShadow ("Font_Small", TextManager.GetInstance ().GetText ("GAME_OVER_WATER_VS_AIR_VS_SPACE"));
				AttachTo (label, _top);
				
				FWipeSprite air = new FWipeSprite ("Progress_Air");
				AttachTo (air, _bottom);
				FWipeSprite space = new FWipeSprite ("Progress_Space");
				AttachTo (space, _bottom);
				FWipeSprite water = new FWipeSprite ("Progress_Water");
				AttachTo (water, _bottom);
				
				// Max with 1 avoids division by zero on a zero-distance run. For example, swimming
				// 300 out of 1000 gives 0.3.
				float waterAmount = (float)Stats.instance.distanceSwimGame / (float)System.Math.Max(Stats.instance.distanceGame, 1u);
				// Float plus hyperspace distance counts as space; for example, (200 + 100) / 1000
				// gives 0.3.
				float spaceAmount = (float)(Stats.instance.distanceFloatGame + Stats.instance.distanceHyperSpaceGame) / (float)System.Math.Max(Stats.instance.distanceGame, 1u);
				
				water.wipeLeftAmount = waterAmount;
				space.wipeRightAmount = spaceAmount;
		}
		
		private void TruncateLabelToWidth (FLabelShadow label, int width)
		{
				// Characters are cut from the end one at a time, with "..." added each time, until
				// the text fits. A 20-character text that is too wide tries 19 characters plus
				// "...", then 18 plus "...", and so on.
				if (label.textRect.width <= width) {
						return;
				}
				string storedText = label.text;
				int charactersRemoved = 1;
				while (label.textRect.width > width) {
						label.text = storedText.Substring (0, storedText.Length - charactersRemoved) + "...";
						charactersRemoved += 1;
				}
		}
		
		/// <summary>
		/// Builds a vertical column of labels as wide as its widest label, or at least minWidth
		/// wide. The row at highLightLine gets the header colour, and -1 highlights no row. Labels
		/// are then pushed to the left or right edge of the column.
		/// </summary>
		private FSpacer CreateStringList (string[] strings, bool alignLeft, int highLightLine, int minWidth = 0, int maxWidth = 9999)
		{
				FSpacer list = new FSpacer (FSpacerType.Vertical, false);
				
				int numLabels = strings.Length;
				FLabelShadow[] labels = new FLabelShadow[numLabels];
				for (int i=0; i<numLabels; i++) {
						labels [i] = new FLabelShadow ("Font_Small", strings [i]);
						TruncateLabelToWidth (labels [i], maxWidth);
						list.AddChild (labels [i]);
						if (labels [i].textRect.width > list.width) {
								list.width = labels [i].textRect.width;
						}
						if (i == highLightLine) {
								labels [i].textColor = Defines.HEADER_TEXT_COLOR;
						} else {
								labels [i].textColor = Defines.TEXT_COLOR;
						}
				}
				list.UpdatePositions ();
				if (list.width < minWidth) {
						list.width = minWidth;
				}
				
				if (alignLeft) {
						for (int i=0; i<numLabels; i++) {
								// Left edge alignment: with a column width of 100 and a label
								// width of 40, x = -50 + 20 = -30, so the label starts at -50.
								// Right alignment below gives 30.
								labels [i].x = -list.width * 0.5f + labels [i].textRect.width * 0.5f;
						}
				} else {
						for (int i=0; i<numLabels; i++) {
								labels [i].x = list.width * 0.5f - labels [i].textRect.width * 0.5f;
						}
				}
				return list;
		}
		
		private void FillRank ()
		{
				FSpacer player = new FSpacer (FSpacerType.Horizontal, false);
				player.spacing = Defines.GUI_SPACING;
				// This is the width left for the names column. Later steps subtract the rotated
				// header and the rank and score column widths.
				float space_left = _bottom.width - Defines.GUI_SPACING * 10;
				
				FLabel label = new FLabel ("Font_Small", _subPagetype == 2 ? TextManager.GetInstance ().GetText ("FRIENDS") : TextManager.GetInstance ().GetText ("GLOBAL"));
				label.color = Defines.HEADER_TEXT_COLOR;
				label.alpha = 0.5f;
				// Rotating by -86 stands the header almost upright along the plank's left edge.
				label.rotation = -86;
				label.x = -_bottom.width * 0.5f + label.textRect.height * 0.5f + Defines.GUI_SPACING + 2;
				label.y = 10;
				_bottom.AddStaticChild (label);
				space_left -= label.textRect.height;
				
				int maxScores = 3;
				string[] entries = new string[maxScores];
				Score[] scores = new Score[maxScores];
				LeaderboardPlayerScopes scope;
				if (_subPagetype == 2) {
						scope = LeaderboardPlayerScopes.Friends;
				} else {
						scope = LeaderboardPlayerScopes.Global;
				}
		
				// Starts the window one row above the player's rank, so the player lands in the
				// middle row. For rank 5 this gives 3, which shows ranks 4, 5 and 6.
				int playerRank = ScoresAndAchievementsManager.instance.GetRank (Leaderboards.Best_Distance, scope) - 2;
				// At or past the lowest rank the window moves up one more row. For rank 20 of 20
				// this gives 17, which shows ranks 18, 19 and 20.
				if (playerRank + 2 >= ScoresAndAchievementsManager.instance.GetLowestRank (Leaderboards.Best_Distance, scope)) {
						playerRank = playerRank - 1;
				}
				// At the top of the board, rank 1 gives -1, which is clamped to 0 and shows ranks
				// 1, 2 and 3.
				playerRank = System.Math.Max (0, playerRank);
					
				int highlight = -1;
				for (int i=0; i<maxScores; i++) {
						scores [i] = ScoresAndAchievementsManager.instance.GetScore (Leaderboards.Best_Distance, scope, i+playerRank);
						if (scores [i] != null) {
								// Only the local player's row is highlighted; if no row matches,
								// highlight stays -1.
								if (scores [i].playerId.Equals (ScoresAndAchievementsManager.instance.localPlayerId)) {
										highlight = i;
								}
								ScoresAndAchievementsManager.instance.LoadPlayerData (scores [i].playerId);
						}
				}
				
				for (int i=0; i<maxScores; i++) {
						// Rank numbers are shown even when the score slot for that row is null.
						entries [i] =  string.Empty + (playerRank + i + 1) + ".";
				}
				FSpacer rank = CreateStringList (entries, false, highlight, 0, 9999);
				space_left -= rank.width;
				
				FSpacer scoresList = new FSpacer (FSpacerType.Vertical, false);
				scoresList.spacing = 2;
				for (int i=0; i<maxScores; i++) {
						// Missing scores become a single space so the rows stay aligned. For
						// example, 12345 is shown as " 12,345m" (the separator depends on the
						// current culture).
						entries [i] =  scores [i] != null ? (" " + scores [i].score.ToString ("#,##0") + "m") : " ";
				}
				FSpacer scoresText = CreateStringList (entries, false, highlight, 0, 9999);
				space_left -= scoresText.width;
				
				for (int i=0; i<maxScores; i++) {
						entries [i] =  scores [i] != null ? ("" + scores [i].alias) : " ";
				}
				// Names are left-aligned, at least 70 wide, and truncated to the width still left
				// after the other columns.
				FSpacer names = CreateStringList (entries, true, highlight, 70, (int)space_left);
				
				player.AddChild (rank);
				player.AddChild (scoresList);
				player.AddChild (names);
				player.AddChild (scoresText);
				player.UpdatePositions ();
				// The row is shifted right by half the header's height to clear the rotated label.
				player.x = label.textRect.height * 0.5f;
				player.y = 10;
				
				_moreButton = new FButtonScale ("Button_Blue_Small", 10);
				_moreButton.scale = 0.8f;
				// Places the button at the plank's bottom-right corner.
				_moreButton.x = _bottom.width * 0.5f - _moreButton.sprite.width * 0.5f - Defines.GUI_SPACING - 1.0f;
				_moreButton.y = -_bottom.height * 0.5f + 4;
				_moreButton.AddLabel ("Font_Small", TextManager.GetInstance ().GetText ("GAME_OVER_MORE"), Defines.HEADER_TEXT_COLOR);
				player.AddStaticChild (_moreButton);
				
				AttachTo (player, _bottom);
		}
		
		private void CreateRank ()
		{
				CreatePlanksBig (true);
				
				// There are three cases: build the rows now, show the error text, or show the
				// loading text and let Update poll.
				if (ScoresAndAchievementsManager.instance.scoreLoadState == ScoreLoadStates.Done) {
						FillRank ();
						_rankLoading = false;
				} else if (ScoresAndAchievementsManager.instance.scoreLoadState == ScoreLoadStates.Error) {
						_labelLoading = new FLabelShadow ("Font_Small", TextManager.GetInstance ().GetText ("GAME_OVER_LOAD_SCORES_ERROR"));
						AttachTo (_labelLoading, _bottom);
						_rankLoading = false;
				} else {
						_labelLoading = new FLabelShadow ("Font_Small", TextManager.GetInstance ().GetText ("LOADING"));
						AttachTo (_labelLoading, _bottom);
						_rankLoading = true;
				}
				if (_labelLoading != null) {
						// The placeholder uses the same y offset of 10 as the rank row it stands
						// in for.
						_labelLoading.y = 10;
				}
		}
		
		private void CreateTip (GameOverTips tip)
		{
				CreatePlanksBig (false);
				
				FSpacer message = new FSpacer (FSpacerType.Horizontal, false);
				message.spacing = Defines.GUI_SPACING;
				
				MessageCrab player = new MessageCrab ();
				message.AddChild (player);
				
				string speech = string.Empty;
				string button = string.Empty;
				bool hasButton = false;
				// Any tip not listed here leaves the speech empty and adds no button.
				switch (tip) {
				case GameOverTips.Remove_Ads:
						speech = TextManager.GetInstance ().GetText ("TIP_REMOVE_ADS");
						button = TextManager.GetInstance ().GetText ("SHOP");
						hasButton = true;
						break;
				case GameOverTips.Double_Clams:
						speech = TextManager.GetInstance ().GetText ("TIP_DOUBLE_CLAMS");
						button = TextManager.GetInstance ().GetText ("SHOP");
						hasButton = true;
						break;
				}
				
				// The balloon takes the plank width minus the crab and two spacings.
				SpeechBalloon voice = new SpeechBalloon (speech, _bottom.width - player.width - Defines.GUI_SPACING * 2);
				message.AddChild (voice);
				message.UpdatePositions ();
				
				if (hasButton) {
						_shopButton = Effects.CreateSmallButton ("Button_Blue_Small", button);
						_shopButton.x = _bottom.width * 0.5f - _shopButton.sprite.width * 0.5f - Defines.GUI_SPACING * 1.0f;
						_shopButton.y = -_bottom.height * 0.5f + _shopButton.sprite.height * 0.5f + Defines.GUI_SPACING * 1.5f;
						message.AddStaticChild (_shopButton);
						
						// Lifts the balloon so its bottom sits half a spacing above the top of the
						// button.
						voice.y = _shopButton.y + _shopButton.sprite.height * 0.5f + voice.height * 0.5f + Defines.GUI_SPACING * 0.5f;
				}
				
				AttachTo (message, _bottom);
		}
		
		public void Show (float delay, bool fromRight = true)
		{
				// Planks start one screen width off to the chosen side and slide back to x = 0
				// over 0.5 s after the delay. The woosh sound uses the same delay.
				if (fromRight) {
						if (_top != null) {
								_top.x = Futile.screen.width;
						}
						_bottom.x = Futile.screen.width;
				} else {
						if (_top != null) {
								_top.x = -Futile.screen.width;
						}
						_bottom.x = -Futile.screen.width;
				}
				float destX = 0;
				if (_top != null) {
						Go.to (_top, 0.5f, new TweenConfig ().setDelay (delay).floatProp ("x", destX).setEaseType (EaseType.BackOut));
				}
				Go.to (_bottom, 0.5f, new TweenConfig ().setDelay (delay).floatProp ("x", destX).setEaseType (EaseType.BackOut));
				
				SoundPlayer.instance.PlaySoundDelayed ("Woosh_Air", delay);
		}
		
		public void Hide (bool toLeft = true)
		{
				if (toLeft) {
						if (_top != null) {
								Go.to (_top, 0.5f, new TweenConfig ().floatProp ("x", -Futile.screen.width).setEaseType (EaseType.BackOut));
						}
						// Only the bottom tween removes the panel, because _bottom exists on every
						// built panel while _top may be null. Both tweens last 0.5 s.
						Go.to (_bottom, 0.5f, new TweenConfig ().floatProp ("x", -Futile.screen.width).setEaseType (EaseType.BackOut).onComplete (OnHideComplete));
				} else {
						if (_top != null) {
								Go.to (_top, 0.5f, new TweenConfig ().floatProp ("x", Futile.screen.width).setEaseType (EaseType.BackOut));
						}
						Go.to (_bottom, 0.5f, new TweenConfig ().floatProp ("x", Futile.screen.width).setEaseType (EaseType.BackOut).onComplete (OnHideComplete));
				}
		}
		
		private void OnHideComplete (AbstractTween tween)
		{
				RemoveFromContainer ();
		}
		
		private void MoreButtonReleased (FButton button)
		{
				// The friends and global panels both open the same leaderboard, with no scope
				// passed.
				ScoresAndAchievementsManager.instance.ShowLeaderboard (Leaderboards.Best_Distance);
		}
		
		private void ShopButtonReleased (FButton button)
		{
				Bank.instance.OpenBankDialog (string.Empty, BankMode.Full);
		}
		
		public int subPagetype {
				get {
						return _subPagetype;
				}
		}
}
